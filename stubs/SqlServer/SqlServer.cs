// Stand-in for SQL Server, which can't be had here: a TDS 7.4 server for System.Data.SqlClient (no encryption)
// that hands storage and SQL to SQLite. It runs Database/Schema.sql at start (batches split at GO), keeps each
// CREATE PROCEDURE and runs its body with the values bound to its @names, for RPC calls and for
// "Exec name args" batches. It answers DeriveParameters, transactions and errors as SQL Server does.
// Usage: mono SqlServer.exe <Schema.sql> <database file> [port, default 1433]
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Mono.Data.Sqlite;

class Procedure
{
    public List<string> Names = new List<string>();
    public List<string> Types = new List<string>();
    public List<object> Defaults = new List<object>();
    public string Body;
}

// T-SQL CHARINDEX(find, text): 1-based position, 0 when absent
[SqliteFunction(Name = "CHARINDEX", Arguments = 2, FuncType = FunctionType.Scalar)]
class CharIndex : SqliteFunction
{
    public override object Invoke(object[] args)
    {
        return Convert.ToString(args[1]).IndexOf(Convert.ToString(args[0]), StringComparison.OrdinalIgnoreCase) + 1;
    }
}

static class SqlServer
{
    const RegexOptions I = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static string DatabaseFile;
    static readonly Dictionary<string, Procedure> Procedures = new Dictionary<string, Procedure>(StringComparer.OrdinalIgnoreCase);

    static void Main(string[] args)
    {
        DatabaseFile = args[1];
        bool fresh = !File.Exists(DatabaseFile);
        SqliteFunction.RegisterFunction(typeof(CharIndex));
        using (SqliteConnection db = Open())
        {
            Run(db, "PRAGMA journal_mode=WAL", new Dictionary<string, object>(), null);
            foreach (string batch in Regex.Split(File.ReadAllText(args[0]), @"^\s*GO\s*$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
            {
                if (!Register(batch) && fresh) Run(db, batch, new Dictionary<string, object>(), null);
            }
        }
        TcpListener listener = new TcpListener(IPAddress.Loopback, args.Length > 2 ? int.Parse(args[2]) : 1433);
        listener.Start();
        Console.WriteLine("SQL Server stand-in listening on " + listener.LocalEndpoint);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => new TdsSession(client).Serve()).Start();
        }
    }

    public static SqliteConnection Open()
    {
        SqliteConnection db = new SqliteConnection("Data Source=" + DatabaseFile);
        db.Open();
        Run(db, "PRAGMA busy_timeout=10000", new Dictionary<string, object>(), null);
        return db;
    }

    // CREATE PROCEDURE name @p type [= default], ... AS body
    static bool Register(string batch)
    {
        Match m = Regex.Match(batch, @"^(?:\s*--[^\n]*)*\s*CREATE\s+PROC(?:EDURE)?\s+\[?(\w+)\]?(.*?)\bAS\b(.*)$", I);
        if (!m.Success) return false;
        Procedure proc = new Procedure { Body = m.Groups[3].Value };
        foreach (Match p in Regex.Matches(m.Groups[2].Value, @"(@\w+)\s+(\w+(?:\s*\([^)]*\))?)(?:\s*=\s*(N?'(?:[^']|'')*'|[-\w.]+))?"))
        {
            proc.Names.Add(p.Groups[1].Value);
            proc.Types.Add(p.Groups[2].Value.ToLowerInvariant());
            proc.Defaults.Add(p.Groups[3].Success ? Literal(p.Groups[3].Value) : DBNull.Value);
        }
        Procedures[m.Groups[1].Value] = proc;
        return true;
    }

    public static object Literal(string text)
    {
        text = text.Trim();
        if (Regex.IsMatch(text, "^N?'", I)) return text.Substring(text.IndexOf('\'') + 1, text.Length - text.IndexOf('\'') - 2).Replace("''", "'");
        if (text.Equals("NULL", StringComparison.OrdinalIgnoreCase)) return DBNull.Value;
        long number;
        if (long.TryParse(text, out number)) return number;
        return double.Parse(text, System.Globalization.CultureInfo.InvariantCulture);
    }

    // What SQLite lacks of the T-SQL that the site and the schema use
    static string ToSqlite(string sql)
    {
        sql = Regex.Replace(sql, @"\(\s*max\s*\)", "", I);
        sql = Regex.Replace(sql, @"\b\w+\s+IDENTITY\s*\(\s*\d+\s*,\s*\d+\s*\)\s+(NOT\s+NULL\s+)?PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", I);
        return Regex.Replace(sql, @"\bLOG\s*\(", "LN(", I);
    }

    /// <summary>
    /// Runs the statements of sql (split at ;) with the values bound to the @names they use. Each statement's
    /// result goes to the session: column names and rows, or the rows affected.
    /// </summary>
    public static void Run(SqliteConnection db, string sql, Dictionary<string, object> values, TdsSession session)
    {
        foreach (Match statement in Regex.Matches(sql, @"(?:'(?:[^']|'')*'|--[^\n]*|[^;'])+"))
        {
            if (Regex.Replace(statement.Value, @"--[^\n]*", "").Trim() == "") continue;
            using (SqliteCommand cmd = new SqliteCommand(ToSqlite(statement.Value), db))
            {
                foreach (KeyValuePair<string, object> value in values)
                {
                    if (Regex.IsMatch(statement.Value, Regex.Escape(value.Key) + @"\b")) cmd.Parameters.Add(new SqliteParameter(value.Key, value.Value));
                }
                using (SqliteDataReader reader = cmd.ExecuteReader())
                {
                    List<object[]> rows = new List<object[]>();
                    while (reader.Read())
                    {
                        object[] row = new object[reader.FieldCount];
                        reader.GetValues(row);
                        rows.Add(row);
                    }
                    if (session == null) continue;
                    if (reader.FieldCount > 0) session.Result(Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToArray(), rows);
                    session.Done(0x11, rows.Count > 0 || reader.FieldCount > 0 ? rows.Count : Math.Max(reader.RecordsAffected, 0));
                }
            }
        }
    }

    /// <summary>
    /// Runs a procedure with named values (RPC) or positional ones (Exec); the parameters left out take their defaults.
    /// </summary>
    public static void Call(SqliteConnection db, string name, Dictionary<string, object> named, List<object> positional, TdsSession session)
    {
        name = Regex.Replace(name, @"^.*\.", "").Trim('[', ']');
        if (name.Equals("sp_procedure_params_100_managed", StringComparison.OrdinalIgnoreCase))
        {
            DescribeParameters(Find(Convert.ToString(named["@procedure_name"])), session);
            return;
        }
        Procedure proc = Find(name);
        Dictionary<string, object> values = new Dictionary<string, object>();
        for (int i = 0; i < proc.Names.Count; i++)
        {
            // A parameter that is neither passed nor given a default in CREATE PROCEDURE gets NULL
            // here; SQL Server instead refuses the call with an error saying the procedure expects
            // that parameter.
            object value = proc.Defaults[i];
            if (named.ContainsKey(proc.Names[i])) value = named[proc.Names[i]];
            else if (i < positional.Count) value = positional[i];
            long number;
            if (value is string && Regex.IsMatch(proc.Types[i], "int|bit") && long.TryParse((string)value, out number)) value = number;
            values[proc.Names[i]] = value;
        }
        Run(db, proc.Body, values, session);
    }

    static Procedure Find(string name)
    {
        Procedure proc;
        if (!Procedures.TryGetValue(name, out proc)) throw new Exception("Could not find stored procedure '" + name + "'.");
        return proc;
    }

    // The rows that SqlCommandBuilder.DeriveParameters reads: name, direction (1: input), SqlDbType, size
    static void DescribeParameters(Procedure proc, TdsSession session)
    {
        List<object[]> rows = new List<object[]>();
        for (int i = 0; i < proc.Names.Count; i++)
        {
            string type = proc.Types[i];
            Match size = Regex.Match(type, @"\(\s*(\d+|max)");
            short sqlDbType = (short)(type.StartsWith("bigint") ? 0 : type.StartsWith("int") ? 8 : type.StartsWith("smallint") ? 16
                : type.StartsWith("tinyint") ? 20 : type.StartsWith("bit") ? 2 : Regex.IsMatch(type, "^(float|real|decimal|numeric|money)") ? 6 : 12);
            object length = sqlDbType != 12 ? (object)DBNull.Value : !size.Success ? 4000 : size.Groups[1].Value == "max" ? 0 : int.Parse(size.Groups[1].Value);
            // Every parameter is reported as input, and no @RETURN_VALUE row is sent; SQL Server
            // lists @RETURN_VALUE and marks OUTPUT parameters as output, so DeriveParameters
            // against this stub yields neither of them.
            rows.Add(new object[] { proc.Names[i], (short)1, sqlDbType, length });
        }
        session.Result(new[] { "PARAMETER_NAME", "PARAMETER_TYPE", "MANAGED_DATA_TYPE", "CHARACTER_MAXIMUM_LENGTH" }, rows);
        session.Done(0x11, rows.Count);
    }
}

/// <summary>
/// One client connection: reads TDS messages, answers with token streams, and keeps its own SQLite connection,
/// so the transaction that a client begins holds for its later requests.
/// </summary>
class TdsSession
{
    readonly TcpClient Client;
    Stream Net;
    SqliteConnection Db;
    readonly MemoryStream Out = new MemoryStream();
    long TransactionId;

    public TdsSession(TcpClient client) { Client = client; }

    public void Serve()
    {
        try
        {
            Net = Client.GetStream();
            Db = SqlServer.Open();
            byte type;
            byte[] message;
            while ((message = Read(out type)) != null)
            {
                Out.SetLength(0);
                try
                {
                    if (type == 0x12) PreLogin();
                    else if (type == 0x10) Login(message);
                    else if (type == 0x01) Batch(Encoding.Unicode.GetString(message, Headers(message), message.Length - Headers(message)));
                    else if (type == 0x03) Rpc(message, Headers(message));
                    else if (type == 0x0E) Transaction(message, Headers(message));
                    else if (type == 0x06) Done(0x20, 0);
                }
                catch (Exception ex)
                {
                    Error(ex.Message);
                }
                Send();
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
        }
        finally
        {
            if (Db != null) Db.Dispose();
            Client.Close();
        }
    }

    // A message: packets (8 byte header, big-endian length) up to the one whose status has end-of-message
    byte[] Read(out byte type)
    {
        MemoryStream message = new MemoryStream();
        byte[] header = new byte[8];
        type = 0;
        do
        {
            if (!Fill(header)) return null;
            type = header[0];
            byte[] body = new byte[(header[2] << 8 | header[3]) - 8];
            if (!Fill(body)) return null;
            message.Write(body, 0, body.Length);
        } while ((header[1] & 1) == 0);
        return message.ToArray();
    }

    bool Fill(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
        {
            if ((n = Net.Read(buffer, read, buffer.Length - read)) == 0) return false;
        }
        return true;
    }

    void Send()
    {
        byte[] data = Out.ToArray();
        int offset = 0;
        byte packet = 1;
        do
        {
            int length = Math.Min(4088, data.Length - offset);
            bool last = offset + length == data.Length;
            Net.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((length + 8) >> 8), (byte)(length + 8), 0, 0, packet++, 0 }, 0, 8);
            Net.Write(data, offset, length);
            offset += length;
        } while (offset < data.Length);
    }

    // ALL_HEADERS before a batch, RPC or transaction request: skipped
    static int Headers(byte[] message)
    {
        return BitConverter.ToInt32(message, 0);
    }

    void B(params byte[] bytes) { Out.Write(bytes, 0, bytes.Length); }
    void U16(int value) { B((byte)value, (byte)(value >> 8)); }
    void U32(long value) { B(BitConverter.GetBytes((uint)value)); }
    void BVarChar(string text) { B((byte)text.Length); B(Encoding.Unicode.GetBytes(text)); }

    // Options VERSION, ENCRYPTION (2: not supported, so no TLS) and MARS (off)
    void PreLogin()
    {
        B(0, 0, 16, 0, 6, 1, 0, 22, 0, 1, 4, 0, 23, 0, 1, 0xFF);
        B(15, 0, 0x07, 0xD0, 0, 0, 2, 0);
    }

    void Login(byte[] login)
    {
        // Any login is accepted and the user name and password are never read, whereas SQL Server
        // authenticates them and refuses a bad login; only the database name is taken from the
        // record.
        string database = Encoding.Unicode.GetString(login, BitConverter.ToUInt16(login, 68), BitConverter.ToUInt16(login, 70) * 2);
        EnvChange(1, database == "" ? "master" : database);
        // default collation: Latin1_General, code page 1252
        B(0xE3); U16(8); B(7, 5, 0x09, 0x04, 0xD0, 0x00, 0x34, 0);
        string program = "SQLite TDS";
        B(0xAD); U16(10 + program.Length * 2);
        B(1, 0x74, 0x00, 0x00, 0x04);
        BVarChar(program);
        B(15, 0, 0x07, 0xD0);
        Done(0, 0);
    }

    void EnvChange(byte type, string value)
    {
        B(0xE3); U16(3 + value.Length * 2);
        B(type); BVarChar(value); B(0);
    }

    public void Done(int status, long rows)
    {
        B(0xFD); U16(status); U16(0); U32(rows); U32(rows >> 32);
    }

    void Error(string text)
    {
        string server = "SqlServer";
        B(0xAA); U16(4 + 1 + 1 + 2 + text.Length * 2 + 1 + server.Length * 2 + 1 + 4);
        U32(50000); B(1, 16);
        U16(text.Length); B(Encoding.Unicode.GetBytes(text));
        BVarChar(server); BVarChar(""); U32(1);
        Done(0x02, 0);
    }

    void Batch(string sql)
    {
        Match exec = Regex.Match(sql.Trim(), @"^EXEC(?:UTE)?\s+([\w.\[\]]+)\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
        if (exec.Success)
        {
            List<object> args = new List<object>();
            foreach (Match arg in Regex.Matches(exec.Groups[2].Value, @"N?'(?:[^']|'')*'|[^,\s][^,]*")) args.Add(SqlServer.Literal(arg.Value));
            SqlServer.Call(Db, exec.Groups[1].Value, new Dictionary<string, object>(), args, this);
        }
        else SqlServer.Run(Db, sql, new Dictionary<string, object>(), this);
        Done(0, 0);
    }

    void Rpc(byte[] message, int at)
    {
        // by name, or by id: 10 is sp_executesql (statement and declarations unnamed, then the named values)
        int nameLength = BitConverter.ToUInt16(message, at);
        string name = nameLength == 0xFFFF ? "#" + BitConverter.ToUInt16(message, at + 2) : Encoding.Unicode.GetString(message, at + 2, nameLength * 2);
        at += (nameLength == 0xFFFF ? 4 : 2 + nameLength * 2) + 2;
        Dictionary<string, object> named = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        List<object> positional = new List<object>();
        while (at < message.Length && message[at] != 0x80 && message[at] != 0xFF)
        {
            string parameter = Encoding.Unicode.GetString(message, at + 1, message[at] * 2);
            at += 1 + message[at] * 2 + 1;
            if (parameter == "") positional.Add(Value(message, ref at));
            else named[parameter] = Value(message, ref at);
        }
        if (name == "#10") SqlServer.Run(Db, (string)positional[0], named, this);
        else if (name.StartsWith("#")) throw new NotSupportedException("RPC procedure id " + name.Substring(1) + " is not supported");
        else SqlServer.Call(Db, name, named, positional, this);
        // The return status is always 0, whereas SQL Server sends the value given by the
        // procedure's RETURN statement.
        B(0x79); U32(0);
        B(0xFE); U16(0); U16(0); U32(0); U32(0);
    }

    // A parameter value: TYPE_INFO, then the value (INTN, BITN, FLTN and NVARCHAR, as SqlClient sends them)
    static object Value(byte[] m, ref int at)
    {
        byte type = m[at++];
        if (type == 0xE7)
        {
            bool plp = BitConverter.ToUInt16(m, at) == 0xFFFF;
            at += 7;
            MemoryStream text = new MemoryStream();
            if (plp)
            {
                if (BitConverter.ToUInt64(m, at) == ulong.MaxValue) { at += 8; return DBNull.Value; }
                for (at += 8; BitConverter.ToUInt32(m, at) > 0; at += 4 + BitConverter.ToInt32(m, at)) text.Write(m, at + 4, BitConverter.ToInt32(m, at));
                at += 4;
            }
            else
            {
                int length = BitConverter.ToUInt16(m, at);
                at += 2;
                if (length == 0xFFFF) return DBNull.Value;
                text.Write(m, at, length);
                at += length;
            }
            return Encoding.Unicode.GetString(text.ToArray());
        }
        if (type != 0x26 && type != 0x68 && type != 0x6D) throw new NotSupportedException("Parameter type 0x" + type.ToString("X2") + " is not supported");
        int size = m[at + 1];
        at += 2 + size;
        if (size == 0) return DBNull.Value;
        int start = at - size;
        if (type == 0x68) return m[start] != 0;
        if (type == 0x6D) return size == 4 ? BitConverter.ToSingle(m, start) : BitConverter.ToDouble(m, start);
        return size == 1 ? m[start] : size == 2 ? BitConverter.ToInt16(m, start) : size == 4 ? BitConverter.ToInt32(m, start) : BitConverter.ToInt64(m, start);
    }

    // Begin (5), commit (7) and rollback (8) of a transaction, acknowledged with its descriptor
    void Transaction(byte[] message, int at)
    {
        int request = BitConverter.ToUInt16(message, at);
        SqlServer.Run(Db, request == 5 ? "BEGIN IMMEDIATE" : request == 7 ? "COMMIT" : "ROLLBACK", new Dictionary<string, object>(), null);
        if (request == 5) TransactionId++;
        byte[] id = BitConverter.GetBytes(TransactionId);
        B(0xE3); U16(11);
        if (request == 5) { B(8, 8); B(id); B(0); }
        else { B((byte)(request == 7 ? 9 : 10), 0, 8); B(id); }
        Done(0, 0);
    }

    // COLMETADATA and ROW tokens: whole numbers as INTN (by their size), fractions as FLTN, the rest as nvarchar(max)
    public void Result(string[] names, List<object[]> rows)
    {
        char[] kinds = new char[names.Length];
        B(0x81); U16(names.Length);
        for (int c = 0; c < names.Length; c++)
        {
            object sample = rows.Select(r => r[c]).FirstOrDefault(v => !(v is DBNull));
            // Column types are guessed from the first non-NULL value of each column, so a column
            // that is empty or all NULL becomes nvarchar(max) and dates go out as text; SQL Server
            // sends each column's declared type.
            kinds[c] = sample is short ? '2' : sample is int ? '4' : sample is long || sample is byte || sample is bool ? '8'
                : sample is double || sample is float || sample is decimal ? 'F' : 'S';
            U32(0); U16(1);
            if (kinds[c] == 'S') { B(0xE7); U16(0xFFFF); B(0x09, 0x04, 0xD0, 0x00, 0x34); }
            else if (kinds[c] == 'F') B(0x6D, 8);
            else B(0x26, (byte)(kinds[c] - '0'));
            BVarChar(names[c]);
        }
        foreach (object[] row in rows)
        {
            B(0xD1);
            for (int c = 0; c < names.Length; c++)
            {
                object value = row[c];
                if (kinds[c] == 'S')
                {
                    if (value is DBNull) { U32(uint.MaxValue); U32(uint.MaxValue); continue; }
                    byte[] text = Encoding.Unicode.GetBytes(value is DateTime ? ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss") : Convert.ToString(value));
                    U32(text.Length); U32(0);
                    if (text.Length > 0) { U32(text.Length); B(text); }
                    U32(0);
                }
                else if (value is DBNull) B(0);
                else if (kinds[c] == 'F') { B(8); B(BitConverter.GetBytes(Convert.ToDouble(value))); }
                else
                {
                    int size = kinds[c] - '0';
                    B((byte)size);
                    B(BitConverter.GetBytes(Convert.ToInt64(value)).Take(size).ToArray());
                }
            }
        }
    }
}
