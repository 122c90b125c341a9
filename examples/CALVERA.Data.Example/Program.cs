/*
 * Deletes and rebuilds two database files in the folder given as the first argument, using one
 * Schema.sql script for both. It fills the Compact file through the services and a SqlCe
 * repository, then copies the data across to SQL Server. It turns CALVERAConfig.UseSqlServer on,
 * writes one audit entry and prints users, bead groups, audit entries and project headers read
 * back from SQL Server.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;
using CALVERA.Config;
using CALVERA.Data;
using CALVERA.Data.AuditLogs;
using CALVERA.Data.BeadGroups;
using CALVERA.Data.Projects;
using CALVERA.Data.Users;
using CALVERA.Model.AuditLogs;
using CALVERA.Model.Projects;
using CALVERA.Model.Users;

namespace CALVERA.Data.Example
{
    /// <summary>
    /// Fills a SQL Server Compact database, copies it to SQL Server and prints what SQL Server holds.
    /// Usage: CALVERA.Data.Example &lt;folder&gt; &lt;bead-groups.xml&gt;
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string sqlCeFile = Path.Combine(args[0], "CALVERA.sdf");
            string sqlServerFile = Path.Combine(args[0], "CALVERA.mdf");
            // File.Delete does nothing when a file is not there yet, so the first run and every
            // later one start from empty files.
            File.Delete(sqlCeFile);
            File.Delete(sqlServerFile);
            // The connection strings are set before any connection opens, because the services and
            // repositories below read them from CALVERAConfig.
            CALVERAConfig.SqlCeConnectionString = "Data Source=" + sqlCeFile;
            CALVERAConfig.SqlServerConnectionString = "Data Source=" + sqlServerFile;
            CALVERAConfig.UseDbCompression = true;
            string schema = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));

            // The same script builds the tables in both files, so both hold one layout before any
            // row is copied.
            var sqlCe = new SqlCeConnection(CALVERAConfig.SqlCeConnectionString);
            sqlCe.Open();
            SqlCeCommand createSqlCe = sqlCe.CreateCommand();
            createSqlCe.CommandText = schema;
            createSqlCe.ExecuteNonQuery();
            sqlCe.Close();
            var sqlServer = new SqlConnection(CALVERAConfig.SqlServerConnectionString);
            sqlServer.Open();
            SqlCommand createSqlServer = sqlServer.CreateCommand();
            createSqlServer.CommandText = schema;
            createSqlServer.ExecuteNonQuery();
            sqlServer.Close();

            // The services use SQL Server Compact.
            var admin = new User { LoginName = "admin", Password = "admin", IsAdmin = true };
            UserService.SaveUser(admin);
            BeadGroupService.ImportBeads(args[1]);
            var project = new Project { Name = "First project", CreatedBy = "admin", CreationDate = DateTime.Now, LastSaveDate = DateTime.Now };
            // CreatedBy and the owner both name the admin saved above, so the printed project
            // shows "created by admin, owners admin".
            project.AddOwner(admin);
            new ProjectRepositorySqlCe().Persist(project);

            DataFromSQLCeToSqlServerHelper.CopyUsers();
            DataFromSQLCeToSqlServerHelper.CopyUnits();
            DataFromSQLCeToSqlServerHelper.CopyExperimentTemplates();
            DataFromSQLCeToSqlServerHelper.CopyBeads();
            DataFromSQLCeToSqlServerHelper.CopyBeadGroups();
            DataFromSQLCeToSqlServerHelper.CopyProjects();

            // From here on the audit log is kept on SQL Server.
            CALVERAConfig.UseSqlServer = true;
            AuditLogService.SaveAuditLogEntry(new AuditLogEntry(Guid.NewGuid().ToString(), "admin", DateTime.Now, "Copied the data to SQL Server"));

            // These reads use the SqlServer repositories directly, so they show what the copy
            // wrote and not what the Compact file holds.
            foreach (User user in new UserRepositorySqlServer().List())
            {
                Console.WriteLine("User: {0}{1}", user.LoginName, user.IsAdmin ? " (admin)" : "");
            }
            foreach (var group in new BeadGroupRepositorySqlServer().List())
            {
                // Each bead prints as its name and first analyte, and the beads are joined with ",
                // ", so a group of two prints as "Bead group: G - b1 a1, b2 a2".
                Console.WriteLine("Bead group: {0} - {1}", group.Name, string.Join(", ", group.BeadList.Select(b => b.Name + " " + b.AnalyteName1)));
            }
            foreach (AuditLogEntry entry in AuditLogService.ListAllAuditLogEntry())
            {
                // The date prints on a 24-hour clock, such as "2:05 pm" as 14:05.
                Console.WriteLine("Audit: {0:yyyy-MM-dd HH:mm} {1}: {2}", entry.LogDate, entry.UserName, entry.Message);
            }
            foreach (ProjectHeader header in new ProjectRepositorySqlServer().GetAllProjectHeader())
            {
                Console.WriteLine("Project: {0}, created by {1}, owners {2}", header.Name, header.CreatedBy, string.Join(", ", header.Owners.Select(o => o.LoginName)));
            }
        }
    }
}
