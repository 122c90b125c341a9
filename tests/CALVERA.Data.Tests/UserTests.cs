/*
 * Exercises UserService's saving, lookup, login check, reload and delete, plus the rule that keeps
 * the last admin. The service hands out cached instances, so the tests compare with Same where
 * identity matters. One test points the Compact connection string at a database with no Users
 * table, to show a failing delete propagates; it restores the string in finally.
 */
using System.Data.SqlServerCe;
using CALVERA.Config;
using CALVERA.Data.Users;
using CALVERA.Errors;
using CALVERA.Model.Users;
using Xunit;

namespace CALVERA.Data.Tests
{
    public class UserTests : DatabaseTest
    {
        [Fact]
        public void SavedUserIsFoundLogsInReloadsAndIsDeleted()
        {
            User user = SaveAdmin(null);

            Assert.Contains(user, UserService.ListAllUser());
            Assert.Equal(user.LoginName, UserService.GetUserById(user.UniqueId, true).LoginName);
            Assert.Same(user, UserService.GetUserByLoginName(user.LoginName));
            // CheckUserLogin returns the cached user for SaveAdmin's password "secret", and null
            // for any other password.
            Assert.Same(user, UserService.CheckUserLogin(user.LoginName, "secret"));
            Assert.Null(UserService.CheckUserLogin(user.LoginName, "wrong"));

            // ReloadUser returns a new object and puts it in the cache: a lookup by id with false
            // now returns the reloaded instance.
            User reloaded = UserService.ReloadUser(user);
            Assert.NotSame(user, reloaded);
            Assert.Same(reloaded, UserService.GetUserById(user.UniqueId, false));

            UserService.DeleteUser(reloaded);
            Assert.Null(UserService.GetUserById(user.UniqueId, true));
            Assert.DoesNotContain(reloaded, UserService.ListAllUser());
        }

        [Fact]
        public void TheLastAdminCannotBeSavedAsNonAdminOrDeleted()
        {
            User admin = SaveAdmin(null);
            // Every other admin left in the shared database by earlier tests is demoted, so admin
            // becomes the only one.
            foreach (User other in UserService.ListAllUser())
            {
                if (other != admin && other.IsAdmin)
                {
                    other.IsAdmin = false;
                    UserService.SaveUser(other);
                }
            }

            admin.IsAdmin = false;
            var error = Assert.Throws<LocalizableException>(() => UserService.SaveUser(admin));
            // The flag is restored before any assertion, so the cached instance is not left as
            // non-admin even if a check fails.
            admin.IsAdmin = true;
            Assert.Equal(ELocalizableError.CannotSaveLastAdmin, error.Error);
            Assert.True(UserService.GetUserById(admin.UniqueId, true).IsAdmin);
            // Deleting the last admin is refused with the same error code as demoting it, and the
            // row stays.
            error = Assert.Throws<LocalizableException>(() => UserService.DeleteUser(admin));
            Assert.Equal(ELocalizableError.CannotSaveLastAdmin, error.Error);
            Assert.NotNull(UserService.GetUserById(admin.UniqueId, true));
        }

        [Fact]
        public void AFailedDeleteReachesTheCaller()
        {
            // An extra admin is saved first, so the user deleted below isn't the last admin and
            // the delete reaches the database.
            SaveAdmin(null);
            User user = SaveAdmin(null);
            string connectionString = CALVERAConfig.SqlCeConnectionString;
            // The new database lacks the Users table, so the delete fails with SqlCeException.
            CALVERAConfig.SqlCeConnectionString = CreateDatabase(NewName() + ".sdf", "DROP TABLE Users;");
            try
            {
                Assert.Throws<SqlCeException>(() => UserService.DeleteUser(user));
            }
            finally
            {
                CALVERAConfig.SqlCeConnectionString = connectionString;
            }
            // The failed delete leaves the user in the service's list.
            Assert.Contains(user, UserService.ListAllUser());
        }
    }
}
