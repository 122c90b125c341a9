using CALVERA.Data.Users;
using CALVERA.Repo.Domain;

namespace CALVERA.Data.Projects
{
    public static class ProjectService
    {
        /// <summary>
        /// Resolves the users that a stored project refers to.
        /// </summary>
        public static ISerializableEntity GetUserEntity(string entityType, string uniqueId)
        {
            return UserService.GetUserById(uniqueId, false);
        }
    }
}
