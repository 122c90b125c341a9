// Stand-in for SQL Server (System.Data.SqlClient), which can't run here: thin classes over the
// shared SQLite implementation in StandIn.cs. A connection string is SQLite's ("Data Source=<file>").
using System;
using System.Data;
using Microsoft.Data.Sqlite;
using SqlStandIns;

namespace System.Data.SqlClient
{
    public class SqlConnection : StandInConnection
    {
        public SqlConnection(string connectionString) : base(connectionString)
        {
        }

        internal override Exception Translate(SqliteException error)
        {
            return new SqlException(error);
        }

        public SqlCommand CreateCommand()
        {
            return new SqlCommand(this);
        }
    }

    public class SqlCommand : StandInCommand
    {
        internal SqlCommand(SqlConnection connection) : base(connection)
        {
        }

        public SqlDataReader ExecuteReader()
        {
            return new SqlDataReader(this);
        }
    }

    public class SqlParameter : StandInParameter
    {
        public SqlParameter(string parameterName, object value) : base(parameterName, value)
        {
        }

        /// <summary>
        /// The type and size are ignored here, unlike SqlClient's SqlParameter, which keeps them as
        /// SqlDbType and Size; Value starts null in both.
        /// </summary>
        public SqlParameter(string parameterName, SqlDbType dbType) : base(parameterName, null)
        {
        }

        public SqlParameter(string parameterName, SqlDbType dbType, int size) : base(parameterName, null)
        {
        }
    }

    public class SqlDataReader : StandInDataReader
    {
        internal SqlDataReader(SqlCommand command) : base(command)
        {
        }
    }

    public class SqlDataAdapter : StandInDataAdapter
    {
        public SqlDataAdapter(SqlCommand command) : base(command)
        {
        }
    }

    public class SqlException : Exception
    {
        internal SqlException(SqliteException error) : base(error.Message, error)
        {
        }
    }
}
