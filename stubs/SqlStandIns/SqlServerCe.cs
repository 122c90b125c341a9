// Stand-in for SQL Server Compact (System.Data.SqlServerCe), which can't run here: thin classes over the
// shared SQLite implementation in StandIn.cs. A connection string is SQLite's ("Data Source=<file>").
using System;
using System.Data;
using Microsoft.Data.Sqlite;
using SqlStandIns;

namespace System.Data.SqlServerCe
{
    public class SqlCeConnection : StandInConnection
    {
        public SqlCeConnection(string connectionString) : base(connectionString)
        {
        }

        internal override Exception Translate(SqliteException error)
        {
            return new SqlCeException(error);
        }

        public SqlCeCommand CreateCommand()
        {
            return new SqlCeCommand(this);
        }
    }

    public class SqlCeCommand : StandInCommand
    {
        internal SqlCeCommand(SqlCeConnection connection) : base(connection)
        {
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(this);
        }
    }

    public class SqlCeParameter : StandInParameter
    {
        public SqlCeParameter(string parameterName, object value) : base(parameterName, value)
        {
        }

        /// <summary>
        /// The type is ignored here, unlike SqlServerCe's SqlCeParameter, which keeps it as
        /// SqlDbType; Value starts null in both.
        /// </summary>
        public SqlCeParameter(string parameterName, SqlDbType dbType) : base(parameterName, null)
        {
        }
    }

    public class SqlCeDataReader : StandInDataReader
    {
        internal SqlCeDataReader(SqlCeCommand command) : base(command)
        {
        }
    }

    public class SqlCeDataAdapter : StandInDataAdapter
    {
        public SqlCeDataAdapter(SqlCeCommand command) : base(command)
        {
        }
    }

    public class SqlCeException : Exception
    {
        internal SqlCeException(SqliteException error) : base(error.Message, error)
        {
        }
    }
}
