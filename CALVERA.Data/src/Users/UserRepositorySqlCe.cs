/*
 * Stores User entities as XML under the "User" element in the "Users" table of the SQL CE store,
 * and adds a lookup by login name on top of the base repository.
 */
using CALVERA.Errors;
using CALVERA.Model.Helpers;
using CALVERA.Model.Users;
using CALVERA.Repo.Repositories;
using System.Linq;
using System.Xml;
namespace CALVERA.Data.Users
{
    public class UserRepositorySqlCe : SQLCERepositoryXml<User>, IUserRepository
    {

        static string TableName = "Users";



        public override string GetTableName()
        {
            return TableName;
        }


        public override User BuildEntity(string data)
        {
            XmlDocument document = new XmlDocument();
            document.LoadXml(data);
            return SerializeHelper.CreateEntityFromXmlDoc<User>(document, "User", null);
        }

        public override string BuildEntityXml(User user)
        {
            return SerializeHelper.CreateXmlDocFromEntity(user, "User").OuterXml;
        }

        public User GetUserByLoginName(string loginName)
        {
            // Scans the whole List() result with ordinal string equality, so case matters. Returns
            // null when no user has the login name, and throws when two users do.
            return List().SingleOrDefault(user => user.LoginName == loginName);
        }
    }
}
