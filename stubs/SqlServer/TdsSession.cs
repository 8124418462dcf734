// Stand-in for SQL Server, used because SQL Server cannot run here: this file speaks the TDS
// protocol with one client connection (pre-login, login, SQL batches and RPC calls).
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Numerics;
using System.Text;
using System.Threading.Tasks;
using MySqlConnector;

namespace SqlServerStandIn
{
    public class TdsSession
    {
        // Packet types.
        const byte SqlBatch = 0x01, Rpc = 0x03, TabularResult = 0x04, Attention = 0x06, TransactionManager = 0x0E,
            Login7 = 0x10, PreLogin = 0x12;

        // Collation SQL_Latin1_General_CP1_CI_AS, sent in the login reply and with every text column.
        static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };
        static readonly DateTime SqlDateBase = new DateTime(1900, 1, 1);

        readonly TcpClient client;
        readonly MariaDbBackend backend;
        NetworkStream stream;
        int packetSize = 4096;
        string database = "";
        MySqlConnection connection;
        long transactionId;  // the descriptor of the open transaction, 0 when none
        long transactionCount;

        public TdsSession(TcpClient client, MariaDbBackend backend)
        {
            this.client = client;
            this.backend = backend;
        }

        public async Task RunAsync()
        {
            try
            {
                client.NoDelay = true;
                stream = client.GetStream();
                while (true)
                {
                    var header = new byte[8];
                    var message = await ReadMessageAsync(header);
                    if (message == null)
                        break;
                    byte type = header[0];
                    // Of the reset-connection status bit only an open transaction is rolled back;
                    // SQL Server also resets the rest of the session state, such as SET options
                    // and temporary tables.
                    if ((header[1] & 0x08) != 0 && transactionId != 0)
                    {
                        // A pooled connection handed out again: drop what the last user left open.
                        Run(conn => backend.RunText(conn, "ROLLBACK", new List<RpcParam>()));
                        transactionId = 0;
                    }
                    byte[] reply;
                    // An attention packet is only acknowledged: each request has already finished
                    // before the next packet is read, so nothing is cancelled, unlike SQL Server,
                    // which stops the running request.
                    if (type == PreLogin)
                        reply = PreLoginReply();
                    else if (type == Login7)
                        reply = LoginReply(message);
                    else if (type == SqlBatch)
                        reply = HandleBatch(message);
                    else if (type == Rpc)
                        reply = HandleRpc(message);
                    else if (type == TransactionManager)
                        reply = HandleTransaction(message);
                    else if (type == Attention)
                        reply = Done(0xFD, 0x0020, 0, 0);
                    else
                        reply = ErrorReply(0xFD, "Request type 0x" + type.ToString("X2") + " is not supported by the SQL Server stand-in.");
                    await WriteMessageAsync(reply);
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine("connection error: " + ex);
            }
            finally
            {
                connection?.Dispose();
                client.Dispose();
            }
        }

        // Reads packets up to the one marked end-of-message; returns their joined payload, or null at end of stream.
        async Task<byte[]> ReadMessageAsync(byte[] firstHeader)
        {
            var payload = new MemoryStream();
            var header = new byte[8];
            bool first = true;
            while (true)
            {
                if (!await ReadExactlyAsync(header, 8))
                    return null;
                if (first)
                    Array.Copy(header, firstHeader, 8);
                first = false;
                int length = (header[2] << 8) | header[3];
                var body = new byte[length - 8];
                if (!await ReadExactlyAsync(body, body.Length))
                    return null;
                payload.Write(body, 0, body.Length);
                if ((header[1] & 0x01) != 0)
                    return payload.ToArray();
            }
        }

        async Task<bool> ReadExactlyAsync(byte[] buffer, int count)
        {
            int done = 0;
            while (done < count)
            {
                int n = await stream.ReadAsync(buffer, done, count - done);
                if (n == 0)
                    return false;
                done += n;
            }
            return true;
        }

        // Sends a reply split into packets of the negotiated size; only the last one is marked end-of-message.
        async Task WriteMessageAsync(byte[] data)
        {
            int chunk = packetSize - 8;
            int offset = 0;
            byte packetId = 1;
            do
            {
                int n = Math.Min(chunk, data.Length - offset);
                bool last = offset + n >= data.Length;
                var packet = new byte[n + 8];
                packet[0] = TabularResult;
                packet[1] = (byte)(last ? 0x01 : 0x00);
                packet[2] = (byte)((n + 8) >> 8);
                packet[3] = (byte)(n + 8);
                packet[6] = packetId++;
                Array.Copy(data, offset, packet, 8, n);
                await stream.WriteAsync(packet, 0, packet.Length);
                offset += n;
            } while (offset < data.Length);
        }

        // ---- Pre-login and login ----

        static byte[] PreLoginReply()
        {
            // Options: VERSION (6 bytes), ENCRYPTION (1: not supported), INSTOPT (1), MARS (1), terminator.
            var ms = new MemoryStream();
            int offset = 4 * 5 + 1;
            WriteOption(ms, 0x00, ref offset, 6);
            WriteOption(ms, 0x01, ref offset, 1);
            WriteOption(ms, 0x02, ref offset, 1);
            WriteOption(ms, 0x04, ref offset, 1);
            ms.WriteByte(0xFF);
            ms.Write(new byte[] { 11, 0, 0x1B, 0x59, 0, 0 });
            ms.WriteByte(0x02);
            ms.WriteByte(0x00);
            ms.WriteByte(0x00);
            return ms.ToArray();
        }

        static void WriteOption(MemoryStream ms, byte token, ref int offset, int length)
        {
            ms.WriteByte(token);
            ms.WriteByte((byte)(offset >> 8));
            ms.WriteByte((byte)offset);
            ms.WriteByte((byte)(length >> 8));
            ms.WriteByte((byte)length);
            offset += length;
        }

        byte[] LoginReply(byte[] login)
        {
            // Neither user name nor password is checked, and the requested database is only echoed
            // back in the ENVCHANGE, never passed to MariaDB; SQL Server rejects a failed login
            // and switches to the named database.
            packetSize = Math.Clamp((int)BitConverter.ToUInt32(login, 8), 512, 32767);
            int dbOffset = BitConverter.ToUInt16(login, 68);
            int dbLength = BitConverter.ToUInt16(login, 70);
            database = Encoding.Unicode.GetString(login, dbOffset, dbLength * 2);

            var w = new TokenWriter();
            // LOGINACK: interface SQL, TDS 7.4, program name, server version 11.0.7001.
            var ack = new TokenWriter();
            ack.Byte(0x01);
            ack.Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 });
            ack.BVarChar("Microsoft SQL Server");
            ack.Bytes(new byte[] { 11, 0, 0x1B, 0x59 });
            w.Byte(0xAD);
            w.UShort((ushort)ack.Length);
            w.Bytes(ack.ToArray());
            // ENVCHANGE database (1).
            var env = new TokenWriter();
            env.Byte(1);
            env.BVarChar(database);
            env.BVarChar("master");
            w.Byte(0xE3);
            w.UShort((ushort)env.Length);
            w.Bytes(env.ToArray());
            // ENVCHANGE collation (7).
            w.Byte(0xE3);
            w.UShort(3 + 5);
            w.Byte(7);
            w.Byte(5);
            w.Bytes(Collation);
            w.Byte(0);
            w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        // ---- Requests ----

        byte[] HandleBatch(byte[] message)
        {
            int pos = (int)BitConverter.ToUInt32(message, 0);  // skip ALL_HEADERS
            string sql = Encoding.Unicode.GetString(message, pos, message.Length - pos);
            backend.Log("batch: " + sql);
            Reply reply = Run(conn => backend.RunText(conn, sql, new List<RpcParam>()));
            return WriteReply(reply, false);
        }

        byte[] HandleRpc(byte[] message)
        {
            var r = new TdsReader(message);
            r.Position = (int)r.UInt32();  // skip ALL_HEADERS
            ushort nameLength = r.UInt16();
            string procName = null;
            int procId = 0;
            if (nameLength == 0xFFFF)
                procId = r.UInt16();
            else
                procName = r.Unicode(nameLength);
            r.UInt16();  // option flags

            var parameters = new List<RpcParam>();
            try
            {
                // The loop ends at the first batch separator, so further RPCs sent in the same
                // message are not run, while SQL Server runs each of them.
                while (r.Position < message.Length && message[r.Position] != 0xFF && message[r.Position] != 0x80 && message[r.Position] != 0xFE)
                {
                    string name = r.Unicode(r.Byte());
                    byte status = r.Byte();
                    object value = ReadTypedValue(r);
                    // A parameter flagged to take its default value (status 0x02) is passed as
                    // null, where SQL Server uses the default the procedure declares; the output
                    // flag (0x01) is ignored.
                    if ((status & 0x02) != 0 || value == null)
                        value = DBNull.Value;
                    parameters.Add(new RpcParam { Name = name.TrimStart('@'), Value = value });
                }
            }
            catch (Exception ex)
            {
                return ErrorReply(0xFE, "The SQL Server stand-in could not read the parameters: " + ex.Message);
            }

            Reply reply;
            if (procName != null)
            {
                backend.Log("rpc " + procName + " (" + parameters.Count + " parameters)");
                reply = Run(conn => backend.CallProcedure(conn, procName, parameters));
            }
            else if (procId == 10 && parameters.Count >= 1)
            {
                // sp_executesql: statement, parameter declarations, then the named values.
                string sql = parameters[0].Value as string ?? "";
                // The declaration list in parameter 1 is skipped, so each value keeps the type its
                // TDS encoding gives it rather than the declared SQL type that SQL Server applies.
                var values = parameters.GetRange(Math.Min(2, parameters.Count), Math.Max(0, parameters.Count - 2));
                backend.Log("sp_executesql: " + sql);
                reply = Run(conn => backend.RunText(conn, sql, values));
            }
            else
            {
                // Other system procedure ids, such as sp_prepare (11) and sp_execute (12), are
                // refused here; SQL Server runs them.
                reply = new Reply { Error = "RPC procedure id " + procId + " is not supported by the SQL Server stand-in." };
            }
            return WriteReply(reply, true);
        }

        // Begin, commit and rollback requests (sent by SqlConnection.BeginTransaction, as Entity
        // Framework does around SaveChanges), run as the same statements on MariaDB.
        byte[] HandleTransaction(byte[] message)
        {
            var r = new TdsReader(message);
            r.Position = (int)r.UInt32();  // skip ALL_HEADERS
            ushort request = r.UInt16();
            string sql;
            byte envChange;
            if (request == 5)
            {
                byte isolation = r.Byte();
                // Snapshot isolation (5) runs as SERIALIZABLE rather than as the row-versioned
                // snapshot reads SQL Server gives.
                string[] levels = { null, "READ UNCOMMITTED", "READ COMMITTED", "REPEATABLE READ", "SERIALIZABLE", "SERIALIZABLE" };
                sql = (isolation > 0 && isolation < levels.Length ? "SET TRANSACTION ISOLATION LEVEL " + levels[isolation] + "; " : "") + "START TRANSACTION";
                envChange = 8;
            }
            else if (request == 7 || request == 8)
            {
                sql = request == 7 ? "COMMIT" : "ROLLBACK";
                envChange = (byte)(request == 7 ? 9 : 10);
                string name = r.Unicode(r.Byte());
                if (request == 8 && name.Length > 0)
                {
                    sql = "ROLLBACK TO SAVEPOINT `" + name.Replace("`", "``") + "`";
                    envChange = 0;
                }
                if (r.Position < message.Length && r.Byte() != 0)
                    return ErrorReply(0xFD, "Beginning a transaction on commit or rollback is not supported by the SQL Server stand-in.");
            }
            else if (request == 9)
            {
                sql = "SAVEPOINT `" + r.Unicode(r.Byte()).Replace("`", "``") + "`";
                envChange = 0;
            }
            else
            {
                return ErrorReply(0xFD, "Transaction request " + request + " is not supported by the SQL Server stand-in.");
            }
            backend.Log("transaction: " + sql);

            Reply reply = Run(conn => backend.RunText(conn, sql, new List<RpcParam>()));
            if (reply.Error != null)
                return ErrorReply(0xFD, reply.Error);
            var w = new TokenWriter();
            if (envChange == 8)
            {
                transactionId = ++transactionCount;
                w.Byte(0xE3);
                w.UShort(11);
                w.Byte(8);
                w.Byte(8);
                w.Long(transactionId);
                w.Byte(0);
            }
            else if (envChange != 0)
            {
                w.Byte(0xE3);
                w.UShort(11);
                w.Byte(envChange);
                w.Byte(0);
                w.Byte(8);
                w.Long(transactionId);
                transactionId = 0;
            }
            w.Done(0xFD, 0, 0, 0);
            return w.ToArray();
        }

        // Runs a call on this session's MariaDB connection, opening it when needed and dropping it when it breaks.
        Reply Run(Func<MySqlConnection, Reply> call)
        {
            try
            {
                if (connection == null || connection.State != System.Data.ConnectionState.Open)
                {
                    connection?.Dispose();
                    connection = backend.Open();
                }
                return call(connection);
            }
            catch (Exception ex)
            {
                if (connection != null && connection.State != System.Data.ConnectionState.Open)
                {
                    connection.Dispose();
                    connection = null;
                }
                return new Reply { Error = ex.Message };
            }
        }

        // ---- Reading parameter values ----

        static object ReadTypedValue(TdsReader r)
        {
            byte type = r.Byte();
            switch (type)
            {
                case 0x26: // INTN
                case 0x68: // BITN
                case 0x6D: // FLTN
                case 0x6F: // DATETIMN
                case 0x6E: // MONEYN
                case 0x24: // GUID
                {
                    r.Byte();
                    int length = r.Byte();
                    return length == 0 ? null : FixedValue(type, r.Bytes(length));
                }
                case 0x30: return FixedValue(0x26, r.Bytes(1)); // INT1
                case 0x34: return FixedValue(0x26, r.Bytes(2)); // INT2
                case 0x38: return FixedValue(0x26, r.Bytes(4)); // INT4
                case 0x7F: return FixedValue(0x26, r.Bytes(8)); // INT8
                case 0x32: return FixedValue(0x68, r.Bytes(1)); // BIT
                case 0x3B: return FixedValue(0x6D, r.Bytes(4)); // FLT4
                case 0x3E: return FixedValue(0x6D, r.Bytes(8)); // FLT8
                case 0x3A: return FixedValue(0x6F, r.Bytes(4)); // DATETIM4
                case 0x3D: return FixedValue(0x6F, r.Bytes(8)); // DATETIME
                case 0x7A: return FixedValue(0x6E, r.Bytes(4)); // MONEY4
                case 0x3C: return FixedValue(0x6E, r.Bytes(8)); // MONEY
                case 0x6A: // DECIMALN
                case 0x6C: // NUMERICN
                {
                    r.Byte();
                    r.Byte();
                    byte scale = r.Byte();
                    int length = r.Byte();
                    if (length == 0)
                        return null;
                    bool positive = r.Byte() == 1;
                    var magnitude = new byte[12];
                    Array.Copy(r.Bytes(length - 1), magnitude, Math.Min(12, length - 1));
                    return new decimal(BitConverter.ToInt32(magnitude, 0), BitConverter.ToInt32(magnitude, 4),
                        BitConverter.ToInt32(magnitude, 8), !positive, scale);
                }
                case 0xE7: // NVARCHAR
                case 0xEF: // NCHAR
                case 0xA7: // VARCHAR
                case 0xAF: // CHAR
                case 0xA5: // VARBINARY
                case 0xAD: // BINARY
                {
                    ushort maxLength = r.UInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text)
                        r.Bytes(5);
                    byte[] data;
                    if (maxLength == 0xFFFF)
                        data = r.Plp();
                    else
                    {
                        ushort length = r.UInt16();
                        data = length == 0xFFFF ? null : r.Bytes(length);
                    }
                    if (data == null || !text)
                        return data;
                    return type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data);
                }
                case 0x63: // NTEXT (a long sp_executesql statement or declaration list)
                case 0x23: // TEXT
                case 0x22: // IMAGE
                {
                    r.UInt32();
                    if (type != 0x22)
                        r.Bytes(5);
                    int length = (int)r.UInt32();
                    if (length == -1)
                        return null;
                    byte[] data = r.Bytes(length);
                    return type == 0x63 ? Encoding.Unicode.GetString(data) : type == 0x23 ? Encoding.Latin1.GetString(data) : (object)data;
                }
                case 0x28: // DATEN
                {
                    int length = r.Byte();
                    return length == 0 ? null : DateFromBytes(r.Bytes(3));
                }
                case 0x29: // TIMEN
                case 0x2A: // DATETIME2N
                case 0x2B: // DATETIMEOFFSETN
                {
                    int scale = r.Byte();
                    int length = r.Byte();
                    if (length == 0)
                        return null;
                    byte[] data = r.Bytes(length);
                    int timeLength = scale <= 2 ? 3 : scale <= 4 ? 4 : 5;
                    var timeBytes = new byte[8];
                    Array.Copy(data, timeBytes, timeLength);
                    long ticks = BitConverter.ToInt64(timeBytes, 0) * (long)Math.Pow(10, 7 - scale);
                    if (type == 0x29)
                        return new TimeSpan(ticks);
                    var date = DateFromBytes(new[] { data[timeLength], data[timeLength + 1], data[timeLength + 2] });
                    var dateTime = date.AddTicks(ticks);
                    // The stored time is UTC; adding the offset gives local time and the offset
                    // itself is dropped, so the value arrives as a plain DateTime, unlike SQL
                    // Server, which keeps the offset.
                    if (type == 0x2B)
                        dateTime = dateTime.AddMinutes(BitConverter.ToInt16(data, timeLength + 3));
                    return dateTime;
                }
                default:
                    throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
            }
        }

        static object FixedValue(byte type, byte[] b)
        {
            switch (type)
            {
                case 0x26:
                    return b.Length == 1 ? b[0] : b.Length == 2 ? BitConverter.ToInt16(b, 0) : b.Length == 4 ? BitConverter.ToInt32(b, 0) : (object)BitConverter.ToInt64(b, 0);
                case 0x68:
                    return b[0] != 0;
                case 0x6D:
                    return b.Length == 4 ? BitConverter.ToSingle(b, 0) : (object)BitConverter.ToDouble(b, 0);
                case 0x6F:
                    if (b.Length == 4)
                        return SqlDateBase.AddDays(BitConverter.ToUInt16(b, 0)).AddMinutes(BitConverter.ToUInt16(b, 2));
                    return SqlDateBase.AddDays(BitConverter.ToInt32(b, 0)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, 4) / 0.3));
                case 0x6E:
                    if (b.Length == 4)
                        return BitConverter.ToInt32(b, 0) / 10000m;
                    return (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000m;
                default:
                    // A GUID is passed on as its text form, not as a uniqueidentifier value as SQL
                    // Server keeps it.
                    return new Guid(b).ToString();
            }
        }

        static DateTime DateFromBytes(byte[] b)
        {
            return DateTime.MinValue.AddDays(b[0] | (b[1] << 8) | (b[2] << 16));
        }

        // ---- Writing replies ----

        static byte[] ErrorReply(byte doneToken, string message)
        {
            var w = new TokenWriter();
            w.Error(message);
            w.Done(doneToken, 0x0002, 0, 0);
            return w.ToArray();
        }

        static byte[] Done(byte token, ushort status, ushort command, long rows)
        {
            var w = new TokenWriter();
            w.Done(token, status, command, rows);
            return w.ToArray();
        }

        // Every result set as COLMETADATA, ROWs and DONE(IN PROC); then the row count of changes,
        // then an ERROR or the closing tokens.
        static byte[] WriteReply(Reply reply, bool isRpc)
        {
            var w = new TokenWriter();
            byte inner = isRpc ? (byte)0xFF : (byte)0xFD;
            foreach (var set in reply.Sets)
            {
                WriteColumns(w, set.Columns);
                foreach (var row in set.Rows)
                    WriteRow(w, set.Columns, row);
                w.Done(inner, 0x0011, 0xC1, set.Rows.Count);
            }
            if (reply.Error != null)
            {
                w.Error(reply.Error);
                w.Done(isRpc ? (byte)0xFE : (byte)0xFD, 0x0002, 0, 0);
                return w.ToArray();
            }
            if (reply.RecordsAffected >= 0)
                w.Done(inner, 0x0011, 0xC3, reply.RecordsAffected);
            if (isRpc)
            {
                // The return status is always 0 and no RETURNVALUE tokens are sent, so output
                // parameters and a procedure's RETURN value never reach the client as they would
                // from SQL Server.
                w.Byte(0x79);  // RETURNSTATUS
                w.Int(0);
                w.Done(0xFE, 0x0000, 0xE0, 0);
            }
            else
            {
                w.Done(0xFD, 0x0000, 0, 0);
            }
            return w.ToArray();
        }

        static void WriteColumns(TokenWriter w, List<Column> columns)
        {
            w.Byte(0x81);
            w.UShort((ushort)columns.Count);
            foreach (var c in columns)
            {
                w.Int(0);          // user type
                w.UShort(0x0001);  // nullable
                switch (c.Kind)
                {
                    case ColumnKind.Int: w.Bytes(new byte[] { 0x26, 4 }); break;
                    case ColumnKind.BigInt: w.Bytes(new byte[] { 0x26, 8 }); break;
                    case ColumnKind.Bit: w.Bytes(new byte[] { 0x68, 1 }); break;
                    case ColumnKind.Float: w.Bytes(new byte[] { 0x6D, 8 }); break;
                    case ColumnKind.DateTime: w.Bytes(new byte[] { 0x6F, 8 }); break;
                    case ColumnKind.Decimal: w.Bytes(new byte[] { 0x6A, DecimalLength(c.Precision), c.Precision, c.Scale }); break;
                    // Every such column is declared as nvarchar(4000) with the one fixed
                    // collation, whereas SQL Server reports each column's own length and
                    // collation.
                    case ColumnKind.NVarChar: w.Byte(0xE7); w.UShort(8000); w.Bytes(Collation); break;
                    default: w.Byte(0xE7); w.UShort(0xFFFF); w.Bytes(Collation); break;
                }
                w.BVarChar(c.Name.Length > 128 ? c.Name.Substring(0, 128) : c.Name);
            }
        }

        static byte DecimalLength(int precision)
        {
            return (byte)(precision <= 9 ? 5 : precision <= 19 ? 9 : precision <= 28 ? 13 : 17);
        }

        static void WriteRow(TokenWriter w, List<Column> columns, object[] row)
        {
            w.Byte(0xD1);
            for (int i = 0; i < columns.Count; i++)
            {
                var c = columns[i];
                object v = row[i];
                if (c.Kind == ColumnKind.NVarChar)
                {
                    if (v == null)
                        w.UShort(0xFFFF);
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes((string)v);
                        w.UShort((ushort)text.Length);
                        w.Bytes(text);
                    }
                    continue;
                }
                if (c.Kind == ColumnKind.NVarCharMax)
                {
                    if (v == null)
                        w.Long(-1);
                    else
                    {
                        byte[] text = Encoding.Unicode.GetBytes((string)v);
                        w.Long(text.Length);
                        if (text.Length > 0)
                        {
                            w.Int(text.Length);
                            w.Bytes(text);
                        }
                        w.Int(0);
                    }
                    continue;
                }
                if (v == null)
                {
                    w.Byte(0);
                    continue;
                }
                switch (c.Kind)
                {
                    case ColumnKind.Int: w.Byte(4); w.Int(Convert.ToInt32(v)); break;
                    case ColumnKind.BigInt: w.Byte(8); w.Long(Convert.ToInt64(v)); break;
                    case ColumnKind.Bit: w.Byte(1); w.Byte(Convert.ToBoolean(v) ? (byte)1 : (byte)0); break;
                    case ColumnKind.Float: w.Byte(8); w.Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); break;
                    case ColumnKind.DateTime: WriteDateTime(w, (DateTime)v); break;
                    case ColumnKind.Decimal: WriteDecimal(w, (decimal)v, c); break;
                }
            }
        }

        static void WriteDateTime(TokenWriter w, DateTime value)
        {
            int days = (value.Date - SqlDateBase).Days;
            long ticks = (long)Math.Round(value.TimeOfDay.Ticks * 300.0 / TimeSpan.TicksPerSecond);
            if (ticks >= 300L * 86400)
            {
                days++;
                ticks -= 300L * 86400;
            }
            w.Byte(8);
            w.Int(days);
            w.Int((int)(uint)ticks);
        }

        static void WriteDecimal(TokenWriter w, decimal value, Column c)
        {
            BigInteger magnitude = ScaledMagnitude(value, c.Scale);
            int length = DecimalLength(c.Precision);
            var bytes = new byte[length - 1];
            byte[] raw = magnitude.ToByteArray(true, false);
            Array.Copy(raw, bytes, Math.Min(raw.Length, bytes.Length));
            w.Byte((byte)length);
            w.Byte(value < 0 ? (byte)0 : (byte)1);
            w.Bytes(bytes);
        }

        // The absolute value times 10^scale, as an integer.
        public static BigInteger ScaledMagnitude(decimal value, int scale)
        {
            value = Math.Round(Math.Abs(value), Math.Min(scale, 28));
            int[] bits = decimal.GetBits(value);
            var magnitude = ((BigInteger)(uint)bits[2] << 64) | ((BigInteger)(uint)bits[1] << 32) | (uint)bits[0];
            int valueScale = (bits[3] >> 16) & 0xFF;
            if (valueScale < scale)
                magnitude *= BigInteger.Pow(10, scale - valueScale);
            else if (valueScale > scale)
                magnitude /= BigInteger.Pow(10, valueScale - scale);
            return magnitude;
        }
    }

    // Little-endian reader over one request message.
    public class TdsReader
    {
        readonly byte[] data;
        public int Position;

        public TdsReader(byte[] data)
        {
            this.data = data;
        }

        public byte Byte() => data[Position++];

        public ushort UInt16()
        {
            ushort v = BitConverter.ToUInt16(data, Position);
            Position += 2;
            return v;
        }

        public uint UInt32()
        {
            uint v = BitConverter.ToUInt32(data, Position);
            Position += 4;
            return v;
        }

        public byte[] Bytes(int count)
        {
            if (Position + count > data.Length)
                throw new EndOfStreamException("request ends early");
            var b = new byte[count];
            Array.Copy(data, Position, b, 0, count);
            Position += count;
            return b;
        }

        public string Unicode(int chars) => Encoding.Unicode.GetString(Bytes(chars * 2));

        // A partially length-prefixed value: total length, then chunks, then a zero-length chunk.
        public byte[] Plp()
        {
            ulong total = BitConverter.ToUInt64(Bytes(8), 0);
            if (total == ulong.MaxValue)
                return null;
            var ms = new MemoryStream();
            while (true)
            {
                int chunk = (int)UInt32();
                if (chunk == 0)
                    return ms.ToArray();
                ms.Write(Bytes(chunk));
            }
        }
    }

    // Little-endian writer for reply tokens.
    public class TokenWriter
    {
        readonly MemoryStream ms = new MemoryStream();

        public int Length => (int)ms.Length;
        public byte[] ToArray() => ms.ToArray();
        public void Byte(byte b) => ms.WriteByte(b);
        public void Bytes(byte[] b) => ms.Write(b, 0, b.Length);
        public void UShort(ushort v) => Bytes(BitConverter.GetBytes(v));
        public void Int(int v) => Bytes(BitConverter.GetBytes(v));
        public void Long(long v) => Bytes(BitConverter.GetBytes(v));

        public void BVarChar(string s)
        {
            Byte((byte)s.Length);
            Bytes(Encoding.Unicode.GetBytes(s));
        }

        public void Done(byte token, ushort status, ushort command, long rows)
        {
            Byte(token);
            UShort(status);
            UShort(command);
            Long(rows);
        }

        // ERROR token, severity 16, so that the client throws SqlException with this message.
        public void Error(string message)
        {
            if (message.Length > 4000)
                message = message.Substring(0, 4000);
            var body = new TokenWriter();
            body.Int(50000);
            body.Byte(1);   // state
            body.Byte(16);  // class
            body.UShort((ushort)message.Length);
            body.Bytes(Encoding.Unicode.GetBytes(message));
            body.BVarChar("SqlServerStandIn");
            body.BVarChar("");
            body.Int(1);
            Byte(0xAA);
            UShort((ushort)body.Length);
            Bytes(body.ToArray());
        }
    }
}
