// Stand-in for SQL Server and SQL Server Compact, which can't run here: the one implementation that the
// thin System.Data.SqlClient and System.Data.SqlServerCe classes share. The SQL goes to SQLite as written,
// but for "?" markers (bound in the order the parameters were added) and "SELECT TOP(n) ...".
using System;
using System.Collections.ObjectModel;
using System.Data;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlStandIns
{
    /// <summary>
    /// A connection to the SQLite file that the connection string ("Data Source=&lt;file&gt;") names.
    /// </summary>
    public abstract class StandInConnection
    {
        internal readonly SqliteConnection Sqlite;

        protected StandInConnection(string connectionString)
        {
            Sqlite = new SqliteConnection(connectionString);
        }

        /// <summary>
        /// The provider's own exception for an error that SQLite reports.
        /// </summary>
        internal abstract Exception Translate(SqliteException error);

        internal T Run<T>(Func<T> action)
        {
            try
            {
                return action();
            }
            catch (SqliteException error)
            {
                throw Translate(error);
            }
        }

        public void Open()
        {
            Run(() => { Sqlite.Open(); return true; });
        }

        public void Close()
        {
            Sqlite.Close();
        }
    }

    public abstract class StandInParameter
    {
        /// <summary>
        /// SQLite keeps any value in any column, so a parameter's declared type and size are not needed.
        /// </summary>
        protected StandInParameter(string parameterName, object value)
        {
            Name = parameterName;
            Value = value;
        }

        internal string Name { get; private set; }

        public object Value { get; set; }
    }

    public class StandInParameterCollection : KeyedCollection<string, StandInParameter>
    {
        protected override string GetKeyForItem(StandInParameter item)
        {
            return item.Name;
        }
    }

    public abstract class StandInCommand
    {
        private static readonly Regex SelectTop = new Regex(@"^\s*SELECT\s+TOP\s*\(\s*(\d+)\s*\)(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

        internal readonly StandInConnection Connection;

        protected StandInCommand(StandInConnection connection)
        {
            Connection = connection;
            Parameters = new StandInParameterCollection();
        }

        public string CommandText { get; set; }

        public StandInParameterCollection Parameters { get; private set; }

        /// <summary>
        /// The values are bound when the command runs, so nothing is left to prepare.
        /// </summary>
        public void Prepare()
        {
        }

        public int ExecuteNonQuery()
        {
            return Connection.Run(() => ToSqlite().ExecuteNonQuery());
        }

        internal SqliteDataReader ExecuteSqliteReader()
        {
            return Connection.Run(() => ToSqlite().ExecuteReader());
        }

        private SqliteCommand ToSqlite()
        {
            string text = CommandText;
            Match top = SelectTop.Match(text);
            if (top.Success)
            {
                text = "SELECT" + top.Groups[2].Value + " LIMIT " + top.Groups[1].Value;
            }
            int positional = 0;
            text = Regex.Replace(text, @"\?", marker => "@p" + positional++);

            SqliteCommand command = Connection.Sqlite.CreateCommand();
            command.CommandText = text;
            for (int i = 0; i < Parameters.Count; i++)
            {
                // As with the real providers, a CLR null is not supplied at all (DBNull is NULL).
                if (Parameters[i].Value == null)
                {
                    throw new SqliteException("The parameter '" + Parameters[i].Name + "' was not supplied.", 1);
                }
                command.Parameters.AddWithValue(positional > 0 ? "@p" + i : Parameters[i].Name, Parameters[i].Value);
            }
            return command;
        }
    }

    public abstract class StandInDataReader
    {
        private readonly StandInConnection _connection;
        private readonly SqliteDataReader _reader;

        protected StandInDataReader(StandInCommand command)
        {
            _connection = command.Connection;
            _reader = command.ExecuteSqliteReader();
        }

        public bool Read()
        {
            return _connection.Run(() => _reader.Read());
        }

        public string GetString(int ordinal)
        {
            return _reader.GetString(ordinal);
        }

        public DateTime GetDateTime(int ordinal)
        {
            return _reader.GetDateTime(ordinal);
        }

        public int GetInt32(int ordinal)
        {
            return _reader.GetInt32(ordinal);
        }

        public bool GetBoolean(int ordinal)
        {
            return _reader.GetBoolean(ordinal);
        }

        public void Close()
        {
            _reader.Close();
        }
    }

    public abstract class StandInDataAdapter
    {
        private readonly StandInCommand _command;

        protected StandInDataAdapter(StandInCommand command)
        {
            _command = command;
        }

        public int Fill(DataTable dataTable)
        {
            using (SqliteDataReader reader = _command.ExecuteSqliteReader())
            {
                _command.Connection.Run(() => { dataTable.Load(reader); return true; });
            }
            return dataTable.Rows.Count;
        }
    }
}
