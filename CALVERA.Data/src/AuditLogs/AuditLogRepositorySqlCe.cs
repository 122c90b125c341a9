/*
 * Reads and writes audit log entries in a SQL Server Compact table, using the base repository's
 * connection handling. A read returns at most the 500 newest rows, newest first, and a save always
 * inserts a new row. Each method opens the shared connection and runs one command. It logs any
 * SqlCeException instead of rethrowing it and closes the connection in a finally block, so such
 * errors never reach callers.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlServerCe;
using DALRAVIK.Log;
using CALVERA.Model.AuditLogs;
using CALVERA.Repo.Repositories;
using CALVERA.Repo.Domain;
using CALVERA.Model.Helpers;

namespace CALVERA.Data.AuditLogs
{
    public class AuditLogRepositorySqlCe : SQLCERepository<AuditLogEntry>, IAuditLogRepository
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
                    SqlCeCommand command = Connection.CreateCommand();
                    // TOP(500) with the descending date sort keeps the newest entries: with 700
                    // stored rows, the 500 latest come back, the most recent first. Only the
                    // constant table name is formatted into the query text.
                    command.CommandText = string.Format("SELECT TOP(500) ID, UserName, LogDate, LogMessage FROM {0} ORDER BY LogDate Desc", GetTableName());
                    SqlCeDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // The column order in the SELECT sets the ordinals read here and the
                        // constructor's argument order: ID, user name, date, message.
                        AuditLogEntry entry = new AuditLogEntry(reader.GetString(0), reader.GetString(1), reader.GetDateTime(2), reader.GetString(3));
                        list.Add(entry);
                    }
                }
                catch (SqlCeException ex)
                {
                    // The failure is only logged, and the list is returned with any rows read
                    // before it.
                    LogFactory.MainLogger.LogError(ex);
                }
                finally
                {
                    CloseConnection();
                }
            }
            // The list is empty when the connection could not be opened.
            return list;
        }

        /// <param name="entity"></param>
        protected override void DBSaveOrUpdateFromDB(AuditLogEntry entity)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCeCommand command = Connection.CreateCommand();
                    // The ? markers are bound by position, so the parameters must be added in the
                    // same order as the column list. Their names serve only the value lookups
                    // below.
                    command.CommandText = String.Format("INSERT INTO {0} (ID, UserName, LogDate, LogMessage) VALUES (?,?,?,?)", GetTableName());

                    command.Parameters.Add(new SqlCeParameter("ID", System.Data.SqlDbType.NVarChar));
                    command.Parameters.Add(new SqlCeParameter("UserName", System.Data.SqlDbType.NVarChar));
                    command.Parameters.Add(new SqlCeParameter("LogDate", System.Data.SqlDbType.DateTime));
                    command.Parameters.Add(new SqlCeParameter("LogMessage", System.Data.SqlDbType.NVarChar));

                    command.Prepare();

                    command.Parameters["ID"].Value = entity.UniqueId;
                    command.Parameters["UserName"].Value = entity.UserName;
                    command.Parameters["LogDate"].Value = entity.LogDate;
                    command.Parameters["LogMessage"].Value = entity.Message;

                    command.ExecuteNonQuery();
                }
                catch (SqlCeException ex)
                {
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
