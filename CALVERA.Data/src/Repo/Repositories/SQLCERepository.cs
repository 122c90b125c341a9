using System.Data.SqlServerCe;
using CALVERA.Config;
using CALVERA.Repo.Domain;
using DALRAVIK.Log;

namespace CALVERA.Repo.Repositories
{
    /// <summary>
    /// Opens and closes the SQL Server Compact connection for the repositories built on it. An open while
    /// the connection is already open reuses it, and only the outermost close closes it.
    /// </summary>
    public abstract class SQLCEConnectedRepository<T> : GenericRepository<T> where T : ISerializableEntity
    {
        #region Private Members

        private int _openCount;

        #endregion

        protected SqlCeConnection Connection { get; private set; }

        /// <summary>
        /// False, and the error logged, when the connection can't be opened.
        /// </summary>
        protected bool OpenConnection()
        {
            if (_openCount > 0)
            {
                _openCount++;
                return true;
            }
            try
            {
                Connection = new SqlCeConnection(CALVERAConfig.SqlCeConnectionString);
                Connection.Open();
                _openCount = 1;
                return true;
            }
            catch (SqlCeException ex)
            {
                LogFactory.MainLogger.LogError(ex);
                return false;
            }
        }

        protected void CloseConnection()
        {
            _openCount--;
            if (_openCount == 0)
            {
                Connection.Close();
            }
        }
    }

    /// <summary>
    /// A SQL Server Compact repository that writes its own columns, such as the audit log's.
    /// </summary>
    public abstract class SQLCERepository<T> : SQLCEConnectedRepository<T> where T : ISerializableEntity
    {
        protected abstract string GetTableName();
    }
}
