// Stand-in for the Sage 100 host's data access (Sagede.OfficeLine.Data): not the real product.
// The database is a SQLite file read through Mono.Data.Sqlite. The project's SQL runs as written;
// only CONVERT(DATETIME, '…', 104) and two-argument ISNULL are translated, as SQLite lacks them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Sagede.OfficeLine.Data
{
    public class ConnectionAdoNet
    {
        private readonly SqliteConnection connection;

        public ConnectionAdoNet(SqliteConnection connection)
        {
            this.connection = connection;
            Lookup = new Lookup(this);
        }

        public Lookup Lookup { get; }

        public static string Translate(string sql)
        {
            sql = Regex.Replace(sql, @"CONVERT\s*\(\s*DATETIME\s*,\s*'([^']*)'\s*,\s*104\s*\)", m =>
                "'" + DateTime.ParseExact(m.Groups[1].Value.Trim(), new[] { "d.M.yyyy", "d.M.yyyy H:mm:ss", "d.M.yyyy H:mm" },
                    CultureInfo.InvariantCulture, DateTimeStyles.None).ToString("yyyy-MM-dd HH:mm:ss") + "'", RegexOptions.IgnoreCase);
            return Regex.Replace(sql, @"\bISNULL\s*\(", "IFNULL(", RegexOptions.IgnoreCase);
        }

        public DataReader ExecuteReader(string sql, params object[] parameters)
        {
            return new DataReader(Command(sql, parameters).ExecuteReader());
        }

        public int ExecuteNonQuery(string sql, params object[] parameters)
        {
            return Command(sql, parameters).ExecuteNonQuery();
        }

        /// <summary>Values are bound in order as @p0, @p1, …</summary>
        private SqliteCommand Command(string sql, object[] parameters)
        {
            var command = new SqliteCommand(Translate(sql), connection);
            for (int i = 0; i < parameters.Length; i++)
                command.Parameters.AddWithValue("@p" + i, parameters[i]);
            return command;
        }
    }

    /// <summary>Reads columns by name (case-insensitive); NULL gives the type's default.</summary>
    public class DataReader : IDisposable
    {
        private readonly SqliteDataReader reader;

        public DataReader(SqliteDataReader reader)
        {
            this.reader = reader;
        }

        public bool Read() => reader.Read();
        public void Close() => reader.Close();
        public void Dispose() => reader.Dispose();

        private object Value(string name) => reader[reader.GetOrdinal(name)];

        /// <summary>An empty text read as a number or date gives the default too, as SQL Server converts it.</summary>
        private static T As<T>(object value, Func<object, T> convert) =>
            value == null || value is DBNull || (value as string == "" && typeof(T) != typeof(string)) ? default(T) : convert(value);

        public string GetString(string name) => As(Value(name), v => Convert.ToString(v, CultureInfo.InvariantCulture));
        public int GetInt32(string name) => As(Value(name), v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        public int GetInt32(int index) => As(reader[index], v => Convert.ToInt32(v, CultureInfo.InvariantCulture));
        public short GetInt16(string name) => As(Value(name), v => Convert.ToInt16(v, CultureInfo.InvariantCulture));
        public decimal GetDecimal(string name) => As(Value(name), v => Convert.ToDecimal(v, CultureInfo.InvariantCulture));
        public DateTime GetDateTime(string name) => As(Value(name), v => v is DateTime d ? d : DateTime.Parse(Convert.ToString(v, CultureInfo.InvariantCulture), CultureInfo.InvariantCulture));
    }

    /// <summary>Reads one field of the first row that a condition selects; its values are bound as @p0, @p1, …</summary>
    public class Lookup
    {
        private readonly ConnectionAdoNet connection;

        public Lookup(ConnectionAdoNet connection)
        {
            this.connection = connection;
        }

        private T Get<T>(string field, string table, string where, object[] parameters, Func<DataReader, T> read)
        {
            using (var reader = connection.ExecuteReader("SELECT " + field + " AS Wert FROM " + table + " WHERE " + where, parameters))
                return reader.Read() ? read(reader) : default(T);
        }

        public string GetString(string field, string table, string where, params object[] parameters) => Get(field, table, where, parameters, r => r.GetString("Wert"));
        public short GetInt16(string field, string table, string where, params object[] parameters) => Get(field, table, where, parameters, r => r.GetInt16("Wert"));
        public decimal GetDecimal(string field, string table, string where, params object[] parameters) => Get(field, table, where, parameters, r => r.GetDecimal("Wert"));
    }

    public class Device
    {
        public Device(SqliteConnection connection)
        {
            ConnectionAdoNet = new ConnectionAdoNet(connection);
        }

        public ConnectionAdoNet ConnectionAdoNet { get; }
        public ConnectionAdoNet GenericConnection => ConnectionAdoNet;
        public Lookup Lookup => ConnectionAdoNet.Lookup;
    }
}
