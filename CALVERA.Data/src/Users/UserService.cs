/*
 * Exposes users as static methods over one repository from RepositoryFactory. Every save enforces
 * two rules: login names are unique, and at least one admin remains. Login checking and duplicate
 * checks scan the full user list.
 */
using CALVERA.Errors;
using CALVERA.Model.Users;
using CALVERA.Repo;
using System;
using System.Collections.Generic;
using System.Linq;
namespace CALVERA.Data.Users
{
    public static class UserService
    {
        private static IUserRepository _repository;
        static UserService()
        {
            _repository = RepositoryFactory.GetRepository<IUserRepository, User>(true);
        }

        public static IList<User> ListAllUser()
        {
            return _repository.List();
        }


        public static User GetUserById(string id, bool ignoreCache)
        {
            return _repository.GetById(id, ignoreCache);
        }

        public static User GetUserByLoginName(string loginName)
        {
            return _repository.GetUserByLoginName(loginName);
        }

        public static void SaveUser(User user)
        {
            if (_repository.List()
                .SingleOrDefault(f => f.UniqueId != user.UniqueId && f.LoginName == user.LoginName) != null)
            {
                throw new LocalizableException(ELocalizableError.LoginNameAreadyExists);
            }

            // A non-admin save fails when no other user is an admin. Examples are demoting the
            // only admin, or saving a first user as a non-admin while the store is empty, where
            // the count is 0.
            if (!user.IsAdmin && _repository.List().Count(f => f.UniqueId != user.UniqueId && f.IsAdmin) == 0)
            {
                throw new LocalizableException(ELocalizableError.CannotSaveLastAdmin);
            }

            _repository.Persist(user);
        }

        /// <summary>
        /// Returns the freshly read and re-saved user. It returns the argument instead when the
        /// user no longer exists or when saving throws, for example under the last-admin rule.
        /// </summary>
        public static User ReloadUser(User user)
        {
            try
            {
                var actualUser = GetUserById(user.UniqueId, true);
                if (actualUser == null)
                {
                    return user;
                }
                SaveUser(actualUser);
                return actualUser;
            }
            catch
            {
            }
            return user;
        }

        public static void DeleteUser(User user)
        {
            // Deletion requires at least one other admin, whether or not the user being deleted is
            // an admin, and reuses CannotSaveLastAdmin. With admin A and user B, deleting B is
            // allowed but deleting A is refused.
            if (_repository.List().Count(f => f.UniqueId != user.UniqueId && f.IsAdmin) == 0)
            {
                throw new LocalizableException(ELocalizableError.CannotSaveLastAdmin);
            }

            try
            {
                _repository.Delete(user);
            }
            catch
            {
                throw;
            }
        }

        public static User CheckUserLogin(string loginName, string password)
        {
            // Matches login name and password by exact string equality; returns null when no user
            // matches, and throws if two users match.
            return ListAllUser().SingleOrDefault(f => f.LoginName == loginName && f.Password == password);
        }
    }
}
