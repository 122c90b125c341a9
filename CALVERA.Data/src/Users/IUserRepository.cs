using System.Collections.Generic;
using CALVERA.Model.Users;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Users
{
    /// <summary>
    /// This the contract for the User repository.
    /// This inherits a basic set of IGenericRepository methods - List, Get, Save, and Delete.
    /// 
    /// This is extended with User specific contracts made public below.
    /// </summary>
    public interface IUserRepository : IGenericRepository<User>
    {
        /// <summary>
        /// Looks up a user by login name rather than by unique id.
        /// </summary>
        User GetUserByLoginName(string loginName);
    }
}
