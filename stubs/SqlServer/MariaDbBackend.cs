// Stand-in for SQL Server, used because SQL Server cannot run here: this file runs each call on
// MariaDB (procedure calls, and the little T-SQL that arrives as text) and collects the results.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using MySqlConnector;

namespace SqlServerStandIn
{
    public class RpcParam
    {
        public string Name;   // without '@'
        public object Value;  // DBNull.Value for NULL
    }

    public enum ColumnKind { Int, BigInt, Bit, Decimal, Float, DateTime, NVarChar, NVarCharMax }

    public class Column
    {
        public string Name;
        public ColumnKind Kind;
        public byte Precision;
        public byte Scale;
    }

    public class ResultSet
    {
        public List<Column> Columns = new List<Column>();
        public List<object[]> Rows = new List<object[]>();
    }

    public class Reply
    {
        public List<ResultSet> Sets = new List<ResultSet>();
        public long RecordsAffected = -1;  // reported to the client when not negative
        public string Error;
    }

    public class MariaDbBackend
    {
        readonly string connectionString;
        readonly bool log;
        // Procedure name (lower case) -> its parameters in order: name and mode (IN, OUT, INOUT).
        readonly ConcurrentDictionary<string, List<KeyValuePair<string, string>>> procedures =
            new ConcurrentDictionary<string, List<KeyValuePair<string, string>>>();

        public MariaDbBackend(string connectionString, bool log)
        {
            var builder = new MySqlConnectionStringBuilder(connectionString)
            {
                AllowUserVariables = true,
                ConvertZeroDateTime = true,
                GuidFormat = MySqlGuidFormat.None,
            };
            this.connectionString = builder.ConnectionString;
            this.log = log;
        }

        public void Log(string line)
        {
            if (log)
                Console.WriteLine(line.Replace("\r", "").Replace("\n", " "));
        }

        public MySqlConnection Open()
        {
            var connection = new MySqlConnection(connectionString);
            connection.Open();
            return connection;
        }

        // ---- Stored procedures ----

        // "[dbo].[USP_X] " -> "USP_X"
        public static string PlainName(string name)
        {
            name = name.Trim();
            int dot = name.LastIndexOf("].", StringComparison.Ordinal);
            if (dot >= 0)
                name = name.Substring(dot + 2);
            else if (!name.StartsWith("[") && name.LastIndexOf('.') >= 0)
                name = name.Substring(name.LastIndexOf('.') + 1);
            return name.Trim().TrimStart('[').TrimEnd(']').Trim();
        }

        public Reply CallProcedure(MySqlConnection connection, string procName, List<RpcParam> sent)
        {
            string name = PlainName(procName);
            var procParams = ProcedureParameters(connection, name);
            var sql = new StringBuilder();
            var call = new StringBuilder("CALL `" + name.Replace("`", "``") + "`(");
            using var command = new MySqlCommand { Connection = connection };
            for (int i = 0; i < procParams.Count; i++)
            {
                string paramName = procParams[i].Key;
                string mode = procParams[i].Value;
                // A procedure parameter the caller did not send is passed as NULL, whereas SQL
                // Server uses the parameter's declared default and raises an error when there is
                // none.
                object value = DBNull.Value;
                foreach (var p in sent)
                {
                    // A sent parameter whose name matches no procedure parameter is dropped
                    // without error, while SQL Server rejects a call that names a parameter the
                    // procedure lacks.
                    if (string.Equals(p.Name, paramName, StringComparison.OrdinalIgnoreCase))
                        value = p.Value;
                }
                if (i > 0)
                    call.Append(", ");
                if (mode == "IN")
                {
                    call.Append("@p" + i);
                    command.Parameters.AddWithValue("@p" + i, value);
                }
                else
                {
                    // OUT and INOUT arguments must be variables.
                    if (mode == "INOUT")
                    {
                        sql.Append("SET @out" + i + " = @p" + i + "; ");
                        command.Parameters.AddWithValue("@p" + i, value);
                    }
                    // OUT and INOUT results stay in the @outN session variables and are never read
                    // back, so unlike SQL Server the caller receives no output parameter values.
                    call.Append("@out" + i);
                }
            }
            call.Append(")");
            command.CommandText = sql.ToString() + call;
            var reply = Execute(command);
            if (reply.Sets.Count > 0 || reply.RecordsAffected <= 0)
                reply.RecordsAffected = -1;
            return reply;
        }

        List<KeyValuePair<string, string>> ProcedureParameters(MySqlConnection connection, string name)
        {
            string key = name.ToLowerInvariant();
            if (procedures.TryGetValue(key, out var cached))
                return cached;

            var list = new List<KeyValuePair<string, string>>();
            using (var command = new MySqlCommand(
                "SELECT PARAMETER_NAME, PARAMETER_MODE FROM information_schema.PARAMETERS " +
                "WHERE SPECIFIC_SCHEMA = DATABASE() AND ROUTINE_TYPE = 'PROCEDURE' AND ORDINAL_POSITION > 0 " +
                "AND LOWER(SPECIFIC_NAME) = LOWER(@name) ORDER BY ORDINAL_POSITION", connection))
            {
                command.Parameters.AddWithValue("@name", name);
                using var reader = command.ExecuteReader();
                while (reader.Read())
                    list.Add(new KeyValuePair<string, string>(reader.GetString(0), reader.GetString(1).ToUpperInvariant()));
            }
            if (list.Count == 0)
            {
                // Cache an empty list only for a procedure that exists; a missing one fails at CALL.
                using var command = new MySqlCommand(
                    "SELECT COUNT(*) FROM information_schema.ROUTINES WHERE ROUTINE_SCHEMA = DATABASE() " +
                    "AND ROUTINE_TYPE = 'PROCEDURE' AND LOWER(ROUTINE_NAME) = LOWER(@name)", connection);
                command.Parameters.AddWithValue("@name", name);
                if (Convert.ToInt64(command.ExecuteScalar()) == 0)
                    return list;
            }
            procedures[key] = list;
            return list;
        }

        // ---- SQL text (plain batches and sp_executesql) ----

        public Reply RunText(MySqlConnection connection, string tsql, List<RpcParam> values)
        {
            if (string.IsNullOrWhiteSpace(tsql))
                return new Reply();
            using var command = new MySqlCommand { Connection = connection };
            // Only the rewrites listed above Translate are made; other syntax that SQL Server
            // accepts and MariaDB does not, such as TOP, reaches MariaDB as written and comes back
            // as an error in the reply.
            command.CommandText = Translate(tsql, values, command);
            Log("  as: " + command.CommandText);
            var reply = Execute(command);
            // Beyond the two fixed answers in CatalogFallback, a catalog query that fails here
            // yields an empty reply with no result set and no error, where SQL Server would return
            // the catalog rows.
            if (reply.Error != null && IsCatalogQuery(tsql))
                return CatalogFallback(tsql);
            return reply;
        }

        // The light T-SQL -> MariaDB translation: [x] -> `x`, no dbo. prefix, N'..' -> '..',
        // scope_identity() -> LAST_INSERT_ID(), @@ROWCOUNT -> ROW_COUNT(), @name -> a parameter;
        // and a ';' before a SELECT that follows an INSERT ... VALUES, UPDATE or DELETE.
        public static string Translate(string sql, List<RpcParam> values, MySqlCommand command)
        {
            var map = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            for (int k = 0; k < values.Count; k++)
            {
                map[values[k].Name] = "@p" + k;
                command.Parameters.AddWithValue("@p" + k, values[k].Value);
            }

            var sb = new StringBuilder();
            int i = 0, depth = 0;
            string head = null;
            bool sawValues = false;
            while (i < sql.Length)
            {
                char c = sql[i];
                char next = i + 1 < sql.Length ? sql[i + 1] : '\0';
                if (c == '-' && next == '-')
                {
                    int end = sql.IndexOf('\n', i);
                    end = end < 0 ? sql.Length : end;
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if (c == '/' && next == '*')
                {
                    int end = sql.IndexOf("*/", i + 2, StringComparison.Ordinal);
                    end = end < 0 ? sql.Length : end + 2;
                    sb.Append(sql, i, end - i);
                    i = end;
                }
                else if ((c == 'N' || c == 'n') && next == '\'' && (i == 0 || !IsWordChar(sql[i - 1])))
                {
                    i++;  // N'...' -> '...'
                }
                else if (c == '\'')
                {
                    // Copy the literal; a backslash is plain in T-SQL but an escape in MariaDB.
                    sb.Append('\'');
                    i++;
                    while (i < sql.Length)
                    {
                        if (sql[i] == '\'' && i + 1 < sql.Length && sql[i + 1] == '\'')
                        {
                            sb.Append("''");
                            i += 2;
                        }
                        else if (sql[i] == '\'')
                            break;
                        else
                        {
                            sb.Append(sql[i] == '\\' ? "\\\\" : sql[i].ToString());
                            i++;
                        }
                    }
                    sb.Append('\'');
                    i++;
                }
                else if (c == '[')
                {
                    int end = i + 1;
                    var ident = new StringBuilder();
                    while (end < sql.Length && !(sql[end] == ']' && (end + 1 >= sql.Length || sql[end + 1] != ']')))
                    {
                        ident.Append(sql[end]);
                        end += sql[end] == ']' ? 2 : 1;
                    }
                    i = end + 1;
                    if (ident.ToString().Equals("dbo", StringComparison.OrdinalIgnoreCase) && i < sql.Length && sql[i] == '.')
                        i++;
                    else
                        sb.Append('`').Append(ident.ToString().Replace("`", "``")).Append('`');
                }
                else if (c == '@')
                {
                    int start = i;
                    i++;
                    if (i < sql.Length && sql[i] == '@')
                        i++;
                    while (i < sql.Length && IsWordChar(sql[i]))
                        i++;
                    string word = sql.Substring(start, i - start);
                    if (word.Equals("@@ROWCOUNT", StringComparison.OrdinalIgnoreCase))
                        sb.Append("ROW_COUNT()");
                    else if (map.TryGetValue(word.Substring(1), out var mapped))
                        sb.Append(mapped);
                    else
                        sb.Append(word);
                }
                else if (char.IsLetter(c) || c == '_')
                {
                    int start = i;
                    while (i < sql.Length && IsWordChar(sql[i]))
                        i++;
                    string word = sql.Substring(start, i - start);
                    if (word.Equals("dbo", StringComparison.OrdinalIgnoreCase) && i < sql.Length && sql[i] == '.')
                    {
                        i++;
                        continue;
                    }
                    if (word.Equals("scope_identity", StringComparison.OrdinalIgnoreCase))
                        word = "LAST_INSERT_ID";
                    if (depth == 0)
                    {
                        string upper = word.ToUpperInvariant();
                        if (head == null)
                            head = upper;
                        else if (upper == "VALUES")
                            sawValues = true;
                        else if (upper == "SELECT" && ((head == "INSERT" && sawValues) || head == "UPDATE" || head == "DELETE"))
                        {
                            sb.Append(";\n");
                            head = "SELECT";
                            sawValues = false;
                        }
                    }
                    sb.Append(word);
                }
                else
                {
                    if (c == '(')
                        depth++;
                    else if (c == ')')
                        depth--;
                    else if (c == ';' && depth == 0)
                    {
                        head = null;
                        sawValues = false;
                    }
                    sb.Append(c);
                    i++;
                }
            }
            return sb.ToString();
        }

        static bool IsWordChar(char c) => char.IsLetterOrDigit(c) || c == '_' || c == '$' || c == '#';

        // Queries on SQL Server's own catalogs that MariaDB cannot answer (Entity Framework may send
        // them while it starts) get a plain answer instead of an error.
        static bool IsCatalogQuery(string sql)
        {
            string s = sql.TrimStart().ToLowerInvariant();
            return s.StartsWith("select") && (s.Contains("sys.") || s.Contains("information_schema") ||
                s.Contains("serverproperty") || s.Contains("__migrationhistory") || s.Contains("edmmetadata"));
        }

        static Reply CatalogFallback(string sql)
        {
            string s = sql.ToLowerInvariant();
            var reply = new Reply();
            object scalar = null;
            // Both answers are fixed: the edition never varies, and a count is 1 whenever
            // sys.databases appears anywhere in the text and 0 otherwise, whatever names the query
            // filters on.
            if (s.Contains("serverproperty('engineedition')"))
                scalar = 3;                                             // an on-premises server
            else if (s.Contains("count(*)") || s.Contains("count(1)"))
                scalar = s.Contains("sys.databases") ? 1 : 0;           // the database exists; no such tables
            if (scalar != null)
            {
                var set = new ResultSet();
                set.Columns.Add(new Column { Name = "", Kind = ColumnKind.Int });
                set.Rows.Add(new[] { scalar });
                reply.Sets.Add(set);
            }
            return reply;
        }

        // ---- Running a command and collecting every result set ----

        static Reply Execute(MySqlCommand command)
        {
            var reply = new Reply();
            try
            {
                using var reader = command.ExecuteReader();
                do
                {
                    if (reader.FieldCount > 0)
                        reply.Sets.Add(ReadSet(reader));
                } while (reader.NextResult());
                reply.RecordsAffected = reader.RecordsAffected;
            }
            catch (MySqlException ex)
            {
                reply.Error = ex.Message;
                if (command.Connection.State != System.Data.ConnectionState.Open)
                    throw;
            }
            return reply;
        }

        static ResultSet ReadSet(MySqlDataReader reader)
        {
            var set = new ResultSet();
            var schema = reader.GetColumnSchema();
            var types = new Type[reader.FieldCount];
            for (int i = 0; i < reader.FieldCount; i++)
            {
                types[i] = reader.GetFieldType(i);
                set.Columns.Add(new Column { Name = reader.GetName(i) });
            }
            while (reader.Read())
            {
                var row = new object[reader.FieldCount];
                for (int i = 0; i < row.Length; i++)
                    row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
                set.Rows.Add(row);
            }

            for (int i = 0; i < set.Columns.Count; i++)
            {
                var c = set.Columns[i];
                Type t = types[i];
                string dbType = schema[i].DataTypeName ?? "";
                if (t == typeof(bool) || (dbType.Equals("BIT", StringComparison.OrdinalIgnoreCase) && schema[i].ColumnSize == 1))
                    c.Kind = ColumnKind.Bit;
                else if (t == typeof(sbyte) || t == typeof(byte) || t == typeof(short) || t == typeof(ushort) ||
                         t == typeof(int) || t == typeof(uint) || t == typeof(long) || t == typeof(ulong))
                    c.Kind = IntegerKind(set.Rows, i);
                else if (t == typeof(decimal) && (schema[i].NumericScale ?? 0) == 0 &&
                         string.IsNullOrEmpty(schema[i].BaseColumnName) && FitsInt(set.Rows, i))
                {
                    // A computed whole number, such as SUM of an int column, which SQL Server gives as int.
                    c.Kind = ColumnKind.Int;
                }
                else if (t == typeof(decimal))
                {
                    c.Kind = ColumnKind.Decimal;
                    // Decimal scale is capped at 28, the most System.Decimal holds, though SQL
                    // Server allows a scale of up to 38.
                    int scale = Math.Min(schema[i].NumericScale ?? 0, 28);
                    int precision = Math.Max(schema[i].NumericPrecision ?? 38, scale + 1);
                    foreach (var row in set.Rows)
                    {
                        if (row[i] != null)
                            precision = Math.Max(precision, TdsSession.ScaledMagnitude((decimal)row[i], scale).ToString().Length);
                    }
                    c.Precision = (byte)Math.Min(precision, 38);
                    c.Scale = (byte)scale;
                }
                else if (t == typeof(double) || t == typeof(float))
                {
                    c.Kind = ColumnKind.Float;
                    foreach (var row in set.Rows)
                    {
                        if (row[i] is float f)
                            row[i] = double.Parse(f.ToString("R", CultureInfo.InvariantCulture), CultureInfo.InvariantCulture);
                    }
                }
                else if (t == typeof(DateTime))
                {
                    c.Kind = ColumnKind.DateTime;
                    foreach (var row in set.Rows)
                    {
                        // Outside SQL Server's datetime range (e.g. a zero date) the client cannot take it.
                        if (row[i] is DateTime d && (d.Year < 1753))
                            row[i] = null;
                    }
                }
                else
                {
                    c.Kind = ColumnKind.NVarChar;
                    foreach (var row in set.Rows)
                    {
                        if (row[i] == null)
                            continue;
                        string s = row[i] switch
                        {
                            string text => text,
                            byte[] bytes => Encoding.UTF8.GetString(bytes),
                            IFormattable f => f.ToString(null, CultureInfo.InvariantCulture),
                            var other => other.ToString(),
                        };
                        row[i] = s;
                        if (s.Length > 4000)
                            c.Kind = ColumnKind.NVarCharMax;
                    }
                }
                if (c.Kind == ColumnKind.Bit)
                {
                    foreach (var row in set.Rows)
                    {
                        if (row[i] != null && !(row[i] is bool))
                            row[i] = Convert.ToUInt64(row[i]) != 0;
                    }
                }
            }
            return set;
        }

        // Int when every value fits Int32 (the business layer reads such columns as int), else BigInt.
        static ColumnKind IntegerKind(List<object[]> rows, int i)
        {
            return FitsInt(rows, i) ? ColumnKind.Int : ColumnKind.BigInt;
        }

        static bool FitsInt(List<object[]> rows, int i)
        {
            foreach (var row in rows)
            {
                object v = row[i];
                if (v == null)
                    continue;
                if (v is ulong u)
                {
                    if (u > int.MaxValue)
                        return false;
                }
                else if (v is decimal d)
                {
                    if (d != decimal.Truncate(d) || d < int.MinValue || d > int.MaxValue)
                        return false;
                }
                else
                {
                    long l = Convert.ToInt64(v);
                    if (l < int.MinValue || l > int.MaxValue)
                        return false;
                }
            }
            return true;
        }
    }
}
