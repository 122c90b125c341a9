/*
 * Implements GenericRepository's database steps for SQL Server, with one row per entity: ID holds
 * the UniqueId, Data the entity's XML and Compressed whether Data is GZip Base64. Subclasses
 * supply the table name and the XML conversion. This class applies compression, picks UPDATE or
 * INSERT, and opens and closes the counted connection around each step.
 */
using System.Collections.Generic;
using System.Data.SqlClient;
using CALVERA.Config;
using CALVERA.Repo.Domain;
using DALRAVIK.Log;

namespace CALVERA.Repo.Repositories
{
    /// <summary>
    /// A SQL Server repository that stores each entity as XML in a table (ID, Data, Compressed).
    /// </summary>
    public abstract class SQLServerRepositoryXml<T> : SQLServerConnectedRepository<T> where T : ISerializableEntity
    {
        public abstract string GetTableName();

        /// <summary>
        /// Receives plain XML, because decompression has already happened in BDReadAllFromDB.
        /// </summary>
        public abstract T BuildEntity(string xml);

        public abstract string BuildEntityXml(T entity);

        protected override IList<T> BDReadAllFromDB()
        {
            IList<T> list = new List<T>();
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    // The table name is formatted into the text because a parameter can't name a
                    // table; it comes only from the GetTableName override.
                    command.CommandText = string.Format("SELECT Data, Compressed FROM {0}", GetTableName());
                    SqlDataReader reader = command.ExecuteReader();
                    while (reader.Read())
                    {
                        // Each row's own Compressed flag decides decoding, so rows stored with and
                        // without compression can sit in one table.
                        string xml = reader.GetBoolean(1) ? DecompressXml(reader.GetString(0)) : reader.GetString(0);
                        list.Add(BuildEntity(xml));
                    }
                    reader.Close();
                }
                catch (SqlException ex)
                {
                    // A SqlException is logged and the rows gathered so far are returned. Other
                    // exceptions, such as bad XML, reach the caller once the finally block closes
                    // the connection.
                    LogFactory.MainLogger.LogError(ex);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return list;
        }

        protected override void DBSaveOrUpdateFromDB(T entity)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    // Because this method already holds the connection open, the OpenConnection
                    // inside DBEntityExists raises the count from 1 to 2 and reuses it, and its
                    // CloseConnection leaves it open. A failed check returns false and leads to an
                    // INSERT.
                    if (DBEntityExists(entity))
                    {
                        command.CommandText = string.Format("UPDATE {0} SET Data=@data, Compressed=@compressed WHERE ID=@id", GetTableName());
                    }
                    else
                    {
                        command.CommandText = string.Format("INSERT INTO {0} (ID, Data, Compressed) VALUES (@id, @data, @compressed)", GetTableName());
                    }
                    command.Parameters.Add(new SqlParameter("@id", entity.UniqueId));
                    command.Parameters.Add(new SqlParameter("@data", CompressXml(BuildEntityXml(entity))));
                    // Taken from the same setting CompressXml checked, so the flag matches Data:
                    // with compression on, Data is Base64 GZip text and Compressed is true.
                    command.Parameters.Add(new SqlParameter("@compressed", CALVERAConfig.UseDbCompression));
                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    LogFactory.MainLogger.LogError(ex);
                    // Write errors are rethrown after logging. When the connection can't open,
                    // nothing is written and nothing is thrown.
                    throw;
                }
                finally
                {
                    CloseConnection();
                }
            }
        }

        protected override void DBDeleteByIdFromDB(string uniqueId)
        {
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    command.CommandText = string.Format("DELETE FROM {0} WHERE ID=@id", GetTableName());
                    command.Parameters.Add(new SqlParameter("@id", uniqueId));
                    // Deleting an ID that has no row affects zero rows without an error.
                    command.ExecuteNonQuery();
                }
                catch (SqlException ex)
                {
                    LogFactory.MainLogger.LogError(ex);
                    throw;
                }
                finally
                {
                    CloseConnection();
                }
            }
        }

        protected override bool DBEntityExists(T entity)
        {
            bool exists = false;
            if (OpenConnection())
            {
                try
                {
                    SqlCommand command = Connection.CreateCommand();
                    command.CommandText = string.Format("SELECT Count(*) FROM {0} WHERE ID=@id", GetTableName());
                    command.Parameters.Add(new SqlParameter("@id", entity.UniqueId));
                    SqlDataReader reader = command.ExecuteReader();
                    // Count(*) returns exactly one row; a count above zero means the ID exists.
                    exists = reader.Read() && reader.GetInt32(0) > 0;
                    reader.Close();
                }
                catch (SqlException ex)
                {
                    LogFactory.MainLogger.LogError(ex);
                }
                finally
                {
                    CloseConnection();
                }
            }
            return exists;
        }
    }
}
