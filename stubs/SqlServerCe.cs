// Stand-in for System.Data.SqlServerCe (SQL Server Compact: Windows only, served by no registry).
// Only the members the project calls, over Mono.Data.Sqlite. Statements go to SQLite with the
// changes that give SQL Server Compact's results there: `a+b` joins text and adds numbers,
// `int IDENTITY(1,1)` numbers the rows, text columns compare without regard to case, nchar(n)
// reads back padded with spaces to n, and INFORMATION_SCHEMA.TABLES/COLUMNS list the tables.
using System.Collections.Generic;
using System.Data.Common;
using System.IO;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace System.Data.SqlServerCe
{
    public class SqlCeEngine
    {
        private readonly string connectionString;

        public SqlCeEngine(string connectionString)
        {
            this.connectionString = connectionString;
        }

        public void CreateDatabase()
        {
            string file = SqlCeConnection.DataSource(connectionString);
            // A missing or existing database file gives IOException in this stub, here and in
            // SqlCeConnection.Open; SQL Server Compact throws SqlCeException for both.
            if (File.Exists(file)) throw new IOException("The database file already exists: " + file);
            SqliteConnection.CreateFile(file);
        }
    }

    public class SqlCeConnection : IDisposable
    {
        internal SqliteConnection inner;

        static SqlCeConnection()
        {
            SqliteFunction.RegisterFunction(typeof(SqlCeAdd));
        }

        public SqlCeConnection() : this("") { }

        public SqlCeConnection(string connectionString)
        {
            ConnectionString = connectionString;
        }

        public string ConnectionString { get; set; }

        // SQLite's native code sees no MONO_IOMAP, so it gets the path as GetFullPath gives it.
        internal static string DataSource(string connectionString)
        {
            DbConnectionStringBuilder builder = new DbConnectionStringBuilder();
            builder.ConnectionString = connectionString;
            return Path.GetFullPath((string)builder["Data Source"]);
        }

        public void Open()
        {
            if (inner != null) throw new InvalidOperationException("The connection is already open.");
            string file = DataSource(ConnectionString);
            if (!File.Exists(file)) throw new IOException("The database file cannot be found: " + file);
            inner = new SqliteConnection("Data Source=" + file);
            inner.Open();
        }

        public void Close()
        {
            if (inner != null) inner.Dispose();
            inner = null;
        }

        public void Dispose()
        {
            Close();
        }
    }

    public class SqlCeParameterCollection
    {
        internal readonly List<KeyValuePair<string, object>> items = new List<KeyValuePair<string, object>>();

        public void Add(string parameterName, object value)
        {
            items.Add(new KeyValuePair<string, object>(parameterName, value ?? DBNull.Value));
        }

        public void AddWithValue(string parameterName, object value)
        {
            Add(parameterName, value);
        }
    }

    public class SqlCeCommand : IDisposable
    {
        private static readonly Regex Sum = new Regex(@"([\w\.\[\]]+)\s*\+\s*([\w\.\[\]]+)");
        private static readonly Regex Identity = new Regex(@"\bint\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)", RegexOptions.IgnoreCase);
        private static readonly Regex Text = new Regex(@"\b(n?(var)?char\s*\(\s*\d+\s*\)|n?text)", RegexOptions.IgnoreCase);
        private static readonly Regex Ddl = new Regex(@"^\s*(create|alter)\s+table\b", RegexOptions.IgnoreCase);

        public SqlCeCommand() : this("", null) { }

        public SqlCeCommand(string commandText, SqlCeConnection connection)
        {
            CommandText = commandText;
            Connection = connection;
            Parameters = new SqlCeParameterCollection();
        }

        public string CommandText { get; set; }
        public SqlCeConnection Connection { get; set; }
        public SqlCeParameterCollection Parameters { get; private set; }

        internal static string Translate(string sql)
        {
            // Only operands made of letters, digits, underscores, dots and brackets are rewritten,
            // so in a+'x' the quoted operand leaves SQLite's own +, which adds numbers, where SQL
            // Server Compact joins the text.
            sql = Sum.Replace(sql, "sqlce_add($1,$2)");
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.TABLES\b", "(SELECT name AS TABLE_NAME FROM sqlite_master WHERE type='table')", RegexOptions.IgnoreCase);
            // These views give only TABLE_NAME, plus COLUMN_NAME for columns; SQL Server Compact's
            // views also list data types, ordinal positions and more.
            sql = Regex.Replace(sql, @"\bINFORMATION_SCHEMA\.COLUMNS\b", "(SELECT m.name AS TABLE_NAME, c.name AS COLUMN_NAME FROM sqlite_master m, pragma_table_info(m.name) c WHERE m.type='table')", RegexOptions.IgnoreCase);
            if (Ddl.IsMatch(sql))
            {
                // Seed and increment are dropped: SQLite's INTEGER numbers rows by itself only as
                // INTEGER PRIMARY KEY, and then counts on from the largest value, not from the
                // seed.
                sql = Identity.Replace(sql, "INTEGER");
                // NOCASE folds only ASCII letters, so 'É' and 'é' still differ here, while SQL
                // Server Compact's case-insensitive collation treats them as equal.
                sql = Text.Replace(sql, "$1 COLLATE NOCASE");
            }
            return sql;
        }

        private SqliteCommand Build()
        {
            SqliteCommand command = Connection.inner.CreateCommand();
            command.CommandText = Translate(CommandText);
            foreach (KeyValuePair<string, object> p in Parameters.items)
            {
                command.Parameters.AddWithValue(p.Key, p.Value);
            }
            return command;
        }

        public SqlCeDataReader ExecuteReader()
        {
            return new SqlCeDataReader(Build().ExecuteReader());
        }

        public int ExecuteNonQuery()
        {
            using (SqliteCommand command = Build()) return command.ExecuteNonQuery();
        }

        public object ExecuteScalar()
        {
            using (SqliteCommand command = Build()) return command.ExecuteScalar();
        }

        public void Dispose() { }
    }

    public class SqlCeDataReader : IDisposable
    {
        private static readonly Regex NChar = new Regex(@"^nchar\s*\(\s*(\d+)\s*\)", RegexOptions.IgnoreCase);
        internal readonly SqliteDataReader inner;

        internal SqlCeDataReader(SqliteDataReader inner)
        {
            this.inner = inner;
        }

        public bool Read()
        {
            return inner.Read();
        }

        public int FieldCount
        {
            get { return inner.FieldCount; }
        }

        public string GetName(int i)
        {
            return inner.GetName(i);
        }

        public object this[int i]
        {
            get
            {
                object value = inner.GetValue(i);
                Match m = NChar.Match(inner.GetDataTypeName(i) ?? "");
                if (m.Success && value is string) return ((string)value).PadRight(int.Parse(m.Groups[1].Value));
                return value;
            }
        }

        public object this[string name]
        {
            get { return this[inner.GetOrdinal(name)]; }
        }

        public void Close()
        {
            inner.Close();
        }

        public void Dispose()
        {
            inner.Dispose();
        }
    }

    public class SqlCeDataAdapter
    {
        private readonly SqlCeCommand command;

        public SqlCeDataAdapter(SqlCeCommand selectCommand)
        {
            command = selectCommand;
        }

        public int Fill(DataTable table)
        {
            int count = 0;
            using (SqlCeDataReader reader = command.ExecuteReader())
            {
                for (int i = 0; i < reader.FieldCount; i++)
                {
                    if (!table.Columns.Contains(reader.GetName(i))) table.Columns.Add(reader.GetName(i), reader.inner.GetFieldType(i));
                }
                while (reader.Read())
                {
                    DataRow row = table.NewRow();
                    for (int i = 0; i < reader.FieldCount; i++) row[reader.GetName(i)] = reader[i];
                    table.Rows.Add(row);
                    count++;
                }
            }
            return count;
        }
    }

    // SQL Server Compact's `+`: text joined to text, numbers added.
    [SqliteFunction(Name = "sqlce_add", Arguments = 2, FuncType = FunctionType.Scalar)]
    internal class SqlCeAdd : SqliteFunction
    {
        public override object Invoke(object[] args)
        {
            if (args[0] is DBNull || args[1] is DBNull) return DBNull.Value;
            if (args[0] is string && args[1] is string) return (string)args[0] + (string)args[1];
            if (args[0] is long && args[1] is long) return (long)args[0] + (long)args[1];
            return Convert.ToDouble(args[0]) + Convert.ToDouble(args[1]);
        }
    }
}
