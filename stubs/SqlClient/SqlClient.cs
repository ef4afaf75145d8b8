// Stand-in for SQL Server's System.Data.SqlClient on machines without SQL Server: only the members
// that DPTerminal calls, each handed on to PostgreSQL through Npgsql. The PostgreSQL connection is
// taken from the environment variable DPTERMINAL_POSTGRES; the SQL Server connection string that
// the app passes in is not used. Parameters keep their @names, which Npgsql binds as they are.
using Npgsql;
using NpgsqlTypes;

namespace System.Data.SqlClient
{
    public sealed class SqlConnection : IDisposable
    {
        internal NpgsqlConnection Connection { get; }

        public SqlConnection(string connectionString)
        {
            Connection = new NpgsqlConnection(Environment.GetEnvironmentVariable("DPTERMINAL_POSTGRES"));
        }

        public void Open() => Connection.Open();

        public void Close() => Connection.Close();

        public void Dispose() => Connection.Dispose();
    }

    public sealed class SqlCommand
    {
        private readonly NpgsqlCommand command;

        public SqlCommand(string cmdText, SqlConnection connection)
        {
            command = new NpgsqlCommand(cmdText, connection.Connection);
            Parameters = new SqlParameterCollection(command.Parameters);
        }

        public CommandType CommandType
        {
            get => command.CommandType;
            set => command.CommandType = value;
        }

        public SqlParameterCollection Parameters { get; }

        public SqlDataReader ExecuteReader() => new SqlDataReader(command.ExecuteReader());

        public int ExecuteNonQuery() => command.ExecuteNonQuery();
    }

    public sealed class SqlParameterCollection
    {
        private readonly NpgsqlParameterCollection parameters;

        internal SqlParameterCollection(NpgsqlParameterCollection parameters) => this.parameters = parameters;

        public NpgsqlParameter Add(string parameterName, SqlDbType sqlDbType) => Add(parameterName, sqlDbType, 0);

        /// <summary>A size cuts longer strings, as SQL Server's client does.</summary>
        public NpgsqlParameter Add(string parameterName, SqlDbType sqlDbType, int size) =>
            parameters.Add(new NpgsqlParameter(parameterName, ToNpgsqlDbType(sqlDbType), size));

        private static NpgsqlDbType ToNpgsqlDbType(SqlDbType sqlDbType) => sqlDbType switch
        {
            SqlDbType.Int => NpgsqlDbType.Integer,
            SqlDbType.NVarChar => NpgsqlDbType.Varchar,
            SqlDbType.Bit => NpgsqlDbType.Boolean,
            SqlDbType.Date => NpgsqlDbType.Date,
            SqlDbType.DateTime => NpgsqlDbType.Timestamp,
            SqlDbType.Binary => NpgsqlDbType.Bytea,
            SqlDbType.UniqueIdentifier => NpgsqlDbType.Uuid,
            _ => throw new NotSupportedException("SqlDbType " + sqlDbType)
        };
    }

    public sealed class SqlDataReader : IDisposable
    {
        private readonly NpgsqlDataReader reader;

        internal SqlDataReader(NpgsqlDataReader reader) => this.reader = reader;

        public bool Read() => reader.Read();

        /// <summary>Looks the column up by name, an exact match first, then ignoring case.</summary>
        public object this[string name] => reader[name];

        public void Dispose() => reader.Dispose();
    }
}
