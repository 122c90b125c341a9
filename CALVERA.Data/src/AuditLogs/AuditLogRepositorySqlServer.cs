/*
 * Stores audit log entries in a SQL Server table, like the Compact variant but with SqlClient
 * types and named @ parameters. Listing returns at most the 500 newest rows by LogDate, newest
 * first, and saving inserts one row per call. Every operation opens the base class connection,
 * logs and swallows SqlException, and closes the connection in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using DALRAVIK.Log;
using CALVERA.Model.AuditLogs;
using CALVERA.Repo.Repositories;
using CALVERA.Repo.Domain;
using CALVERA.Model.Helpers;

namespace CALVERA.Data.AuditLogs
{
    public class AuditLogRepositorySqlServer : SQLServerRepository<AuditLogEntry>, IAuditLogRepository
    {
        protected override string GetTableName()
        {
            return "AuditLogs";
        }

        protected override IList<AuditLogEntry> BDReadAllFromDB()
        {
            IList<AuditLogEntry> list = new List<AuditLogEntry>();
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    // Example: with 700 rows stored, only the 500 most recent are read, in
                    // descending date order.
                    command.CommandText = string.Format("SELECT TOP(500) ID, UserName, LogDate, LogMessage FROM {0} ORDER BY LogDate Desc", GetTableName());
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        AuditLogEntry entry = new AuditLogEntry(reader.GetString(0), reader.GetString(1), reader.GetDateTime(2), reader.GetString(3));
                        list.Add(entry);
                    }
                    // This line is reached only when every row was read. If reading throws, the
                    // finally block still closes the connection.
                    reader.Close();
                }
                catch (SqlException ex)
                {
                    // The error is logged, not rethrown: the caller gets the rows read so far,
                    // possibly none.
                    LogFactory.MainLogger.LogError(ex);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return list;
        }

        /// <param name="entity"></param>
        protected override void DBSaveOrUpdateFromDB(AuditLogEntry entity)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    command.CommandText = String.Format("INSERT INTO {0} (ID, UserName, LogDate, LogMessage) VALUES (@ID,@UserName,@LogDate,@LogMessage)", GetTableName());

                    // SqlCommand.Prepare requires an explicit size on variable-length parameters,
                    // hence 100 for the ID and user name and 4000 for the message.
                    command.Parameters.Add(new SqlParameter("@ID", System.Data.SqlDbType.NVarChar, 100));
                    command.Parameters.Add(new SqlParameter("@UserName", System.Data.SqlDbType.NVarChar, 100));
                    command.Parameters.Add(new SqlParameter("@LogDate", System.Data.SqlDbType.DateTime));
                    command.Parameters.Add(new SqlParameter("@LogMessage", System.Data.SqlDbType.NVarChar, 4000));

                    // Prepare runs before the values are assigned. The values set next are sent
                    // with the prepared statement when ExecuteNonQuery runs.
                    command.Prepare();

                    command.Parameters["@ID"].Value = entity.UniqueId;
                    command.Parameters["@UserName"].Value = entity.UserName;
                    command.Parameters["@LogDate"].Value = entity.LogDate;
                    command.Parameters["@LogMessage"].Value = entity.Message;

                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    // A failed insert is only logged, and the method returns normally.
                    LogFactory.MainLogger.LogError(ex);
                }
                finally
                {
                    CloseConnection();
                }
            }
        }

        /// <param name="uniqueId"></param>
        protected override void DBDeleteByIdFromDB(string uniqueId)
        {
        }

        /// <param name="entity"></param>
        protected override bool DBEntityExists(AuditLogEntry entity)
        {
            return false;
        }
    }
}
