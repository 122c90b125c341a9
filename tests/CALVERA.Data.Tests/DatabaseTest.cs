using System;
using System.Data.SqlServerCe;
using System.IO;
using CALVERA.Config;
using CALVERA.Data.Users;
using CALVERA.Model.Projects;
using CALVERA.Model.Projects.Enums;
using CALVERA.Model.Users;
using Xunit;

// The services are static and keep the repository of their first use: the tests share one configuration
// and run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace CALVERA.Data.Tests
{
    /// <summary>
    /// Points CALVERAConfig, before any service is used, at a SQL Server Compact file and a SQL Server
    /// file made from Schema.sql.
    /// </summary>
    public abstract class DatabaseTest
    {
        protected static readonly string Folder = Directory.CreateTempSubdirectory("calvera").FullName;

        static DatabaseTest()
        {
            CALVERAConfig.SqlCeConnectionString = CreateDatabase("ce.sdf", "");
            CALVERAConfig.SqlServerConnectionString = CreateDatabase("server.mdf", "");
        }

        protected static string CreateDatabase(string fileName, string moreSql)
        {
            string connectionString = "Data Source=" + Path.Combine(Folder, fileName);
            var connection = new SqlCeConnection(connectionString);
            connection.Open();
            SqlCeCommand command = connection.CreateCommand();
            command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql")) + moreSql;
            command.ExecuteNonQuery();
            connection.Close();
            return connectionString;
        }

        protected static string NewName()
        {
            return Guid.NewGuid().ToString("N");
        }

        protected static User SaveAdmin(string uniqueId)
        {
            var user = new User { LoginName = NewName(), Password = "secret", IsAdmin = true };
            user.UniqueId = uniqueId ?? user.UniqueId;
            UserService.SaveUser(user);
            return user;
        }

        /// <summary>
        /// A bead-group file of one group with two beads of the same name.
        /// </summary>
        protected static string WriteBeadFile(string groupName)
        {
            string fileName = Path.Combine(Folder, NewName() + ".xml");
            File.WriteAllText(fileName, "<BeadGroups><BeadGroup Name='" + groupName + "' Description='Cytokines'><Beads>"
                + "<Bead Name='B" + groupName + "' CatalogNumber='C-1' AnalyteName1='IL-6' Analyte2='False' />"
                + "<Bead Name='B" + groupName + "' CatalogNumber='C-2' AnalyteName1='IL-8' Analyte2='True' />"
                + "</Beads></BeadGroup></BeadGroups>");
            return fileName;
        }

        protected static Project NewProject(User owner)
        {
            var project = new Project
            {
                Name = NewName(),
                CreatedBy = "admin",
                CreationDate = new DateTime(2026, 1, 2, 3, 4, 5),
                LastSaveDate = new DateTime(2026, 1, 3),
                Notes = "notes",
                ProcessState = EProcessState.InProgress,
                PlateDirection = EPlateDirection.Vertical,
                PlateCount = 2,
                IsSigned = true,
            };
            project.AddOwner(owner);
            return project;
        }
    }
}
