// Stand-in for SQL Server, which these machines lack: a TDS 7.4 listener on 127.0.0.1 that keeps
// its data in SQLite. It handles the statements BelroLio.Data sends (and SqlBulkCopy's) and no
// others, accepts any login, and offers no encryption.
// Usage: SqlServer PORT DATABASE_FILE
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

var db = new SqliteConnection("Data Source=" + args[1]);
db.Open();
// Lets the project's "IF NOT EXISTS (SELECT * FROM sysobjects ...)" run as it is written.
new SqliteCommand("CREATE VIEW IF NOT EXISTS sysobjects AS SELECT name, 'U' AS xtype FROM sqlite_master WHERE type = 'table'", db).ExecuteNonQuery();
var listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
listener.Start();
Console.WriteLine("SQL Server stand-in listening on 127.0.0.1:" + args[0]);
while (true)
{
    var client = listener.AcceptTcpClient();
    new Thread(() => new Session(client.GetStream(), db).Run()) { IsBackground = true }.Start();
}

/// <summary>One client connection: reads each message, answers it with a token stream.</summary>
class Session(NetworkStream stream, SqliteConnection db)
{
    const int PacketSize = 4096;
    static readonly byte[] Collation = [0x09, 0x04, 0xD0, 0x00, 0x34]; // SQL_Latin1_General_CP1_CI_AS
    readonly MemoryStream answer = new();
    BinaryWriter w;
    byte[] msg;
    int pos;
    string bulkTable;

    public void Run()
    {
        try
        {
            while (Receive() is int type)
            {
                answer.SetLength(0);
                w = new BinaryWriter(answer, Encoding.Unicode);
                lock (db)
                {
                    switch (type)
                    {
                        case 0x12: PreLogin(); break;
                        case 0x10: Login(); break;
                        case 0x01: pos = BitConverter.ToInt32(msg, 0); Run(Encoding.Unicode.GetString(msg, pos, msg.Length - pos), [], 0xFD); break;
                        case 0x03: Rpc(); break;
                        case 0x07: BulkLoad(); break;
                        default: Done(0xFD, 0x20, 0); break; // attention
                    }
                }
                Send();
            }
        }
        catch (Exception ex) when (ex is not IOException) { Console.Error.WriteLine(ex); }
        catch (IOException) { }
        stream.Dispose();
    }

    // A message may span several packets; status bit 1 marks the last.
    int? Receive()
    {
        var body = new MemoryStream();
        var header = new byte[8];
        do
        {
            if (!ReadFully(header)) return null;
            var part = new byte[(header[2] << 8 | header[3]) - 8];
            if (!ReadFully(part)) return null;
            body.Write(part);
        } while ((header[1] & 1) == 0);
        msg = body.ToArray();
        return header[0];
    }

    bool ReadFully(byte[] buffer)
    {
        for (int read = 0, n; read < buffer.Length; read += n)
            if ((n = stream.Read(buffer, read, buffer.Length - read)) == 0) return false;
        return true;
    }

    void Send()
    {
        var data = answer.ToArray();
        byte id = 1;
        for (int at = 0; at < data.Length || at == 0; at += PacketSize - 8)
        {
            int n = Math.Min(PacketSize - 8, data.Length - at);
            bool last = at + n >= data.Length;
            stream.Write([4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 0, id++, 0]);
            stream.Write(data, at, n);
            if (last) break;
        }
    }

    void PreLogin()
    {
        // VERSION at offset 11 (6 bytes), ENCRYPTION at offset 17 (1 byte: NOT_SUP), terminator.
        w.Write(new byte[] { 0, 0, 11, 0, 6, 1, 0, 17, 0, 1, 0xFF, 16, 0, 0, 0, 0, 0, 2 });
    }

    void Login()
    {
        EnvChange(1, Text("BelroLio"), Text("master"));
        EnvChange(7, [5, .. Collation], [0]);
        EnvChange(4, Text(PacketSize.ToString()), Text(PacketSize.ToString()));
        Token(0xAD, [1, 0x74, 0, 0, 4, .. Text("SQL Server stand-in"), 16, 0, 0, 0]);
        Done(0xFD, 0, 0);
    }

    static byte[] Text(string s) => [(byte)s.Length, .. Encoding.Unicode.GetBytes(s)];

    void EnvChange(byte type, byte[] newValue, byte[] oldValue) => Token(0xE3, [type, .. newValue, .. oldValue]);

    void Token(byte token, byte[] body)
    {
        w.Write(token);
        w.Write((ushort)body.Length);
        w.Write(body);
    }

    void Done(byte token, ushort status, long count)
    {
        w.Write(token);
        w.Write(status);
        w.Write((ushort)0);
        w.Write(count);
    }

    // sp_executesql: ALL_HEADERS, proc id, flags, then @stmt, @params and the parameters themselves.
    void Rpc()
    {
        pos = BitConverter.ToInt32(msg, 0);
        int nameLength = U16();
        pos += nameLength == 0xFFFF ? 4 : 2 + 2 * nameLength; // proc id or name, then option flags
        var values = new List<(string, object)>();
        while (pos < msg.Length)
        {
            var name = ReadText();
            pos++; // status flags
            values.Add((name, Value(TypeInfo())));
        }
        bool ok = Run((string)values[0].Item2, values.Skip(2), 0xFF);
        w.Write((byte)0x79);
        w.Write(0);
        Done(0xFE, (ushort)(ok ? 0 : 0x02), 0);
    }

    ushort U16() { pos += 2; return BitConverter.ToUInt16(msg, pos - 2); }

    // B_VARCHAR: a length in characters, then UTF-16LE.
    string ReadText()
    {
        int length = msg[pos++] * 2;
        pos += length;
        return Encoding.Unicode.GetString(msg, pos - length, length);
    }

    // Returns the type and its maximum length: INTN, or NVARCHAR (0xFFFF for MAX).
    (byte, int) TypeInfo()
    {
        byte type = msg[pos++];
        if (type == 0x26) return (type, msg[pos++]);
        if (type != 0xE7) throw new NotSupportedException($"type 0x{type:X2}");
        int max = U16();
        pos += 5; // collation
        return (type, max);
    }

    object Value((byte type, int max) info)
    {
        if (info.type == 0x26)
        {
            int length = msg[pos++];
            pos += length;
            return length == 0 ? null : length == 4 ? BitConverter.ToInt32(msg, pos - 4) : BitConverter.ToInt64(msg, pos - 8);
        }
        if (info.max != 0xFFFF)
        {
            int length = U16();
            if (length == 0xFFFF) return null;
            pos += length;
            return Encoding.Unicode.GetString(msg, pos - length, length);
        }
        // PLP: total length (all ones for NULL), then chunks up to a zero-length one.
        if (BitConverter.ToUInt64(msg, pos) == ulong.MaxValue) { pos += 8; return null; }
        var text = new StringBuilder();
        for (pos += 8; BitConverter.ToInt32(msg, pos) is int chunk and > 0; pos += chunk)
        {
            pos += 4;
            text.Append(Encoding.Unicode.GetString(msg, pos, chunk));
        }
        pos += 4;
        return text.ToString();
    }

    bool Run(string sql, IEnumerable<(string, object)> parameters, byte doneToken)
    {
        Match m;
        try
        {
            if ((m = Regex.Match(sql, @"^select @@trancount; SET FMTONLY ON select \* from (\w+)")).Success)
            {
                BulkMetadata(m.Groups[1].Value);
                return true;
            }
            if ((m = Regex.Match(sql, @"^insert bulk (\w+)")).Success)
            {
                bulkTable = m.Groups[1].Value;
                Done(doneToken, 0, 0);
                return true;
            }
            m = Regex.Match(sql, @"^\s*IF NOT EXISTS\s*\(([^()]*)\)\s*(?:BEGIN(.*)END|(.*))\s*$", RegexOptions.Singleline | RegexOptions.IgnoreCase);
            if (m.Success)
            {
                if (Query("SELECT EXISTS (" + m.Groups[1].Value + ")", []).Rows[0][0] is 1L)
                {
                    Done(doneToken, 0, 0);
                    return true;
                }
                sql = m.Groups[2].Value + m.Groups[3].Value;
            }
            sql = Regex.Replace(sql, @"\(max\)", "", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"INT IDENTITY\(1,1\) PRIMARY KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", RegexOptions.IgnoreCase);
            sql = Regex.Replace(sql, @"OUTPUT INSERTED\.(\w+)\s+(VALUES\s*\(.*\))", "$2 RETURNING $1", RegexOptions.Singleline);
            var result = Query(sql, parameters);
            if (result.Names.Count > 0) ResultSet(result, IntColumns(result), [0x05]);
            Done(doneToken, 0x10, result.Names.Count > 0 ? result.Rows.Count : result.Changes);
            return true;
        }
        catch (Exception ex)
        {
            // class 16, as SQL Server raises a failed statement; the client throws SqlException.
            Token(0xAA, [.. BitConverter.GetBytes(50000), 1, 16, .. BitConverter.GetBytes((ushort)ex.Message.Length),
                .. Encoding.Unicode.GetBytes(ex.Message), .. Text("standin"), 0, 1, 0, 0, 0]);
            if (doneToken == 0xFD) Done(doneToken, 0x02, 0); // an RPC's DONEPROC carries the flag
            return false;
        }
    }

    record Result(List<string> Names, List<object[]> Rows, int Changes);

    Result Query(string sql, IEnumerable<(string, object)> parameters)
    {
        using var cmd = new SqliteCommand(sql, db);
        foreach (var (name, value) in parameters) cmd.Parameters.AddWithValue(name, value ?? DBNull.Value);
        using var reader = cmd.ExecuteReader();
        var names = Enumerable.Range(0, reader.FieldCount).Select(reader.GetName).ToList();
        var rows = new List<object[]>();
        while (reader.Read())
        {
            var row = new object[reader.FieldCount];
            reader.GetValues(row);
            rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
        }
        reader.Close();
        return new Result(names, rows, reader.RecordsAffected);
    }

    // INT columns (SQLite hands back longs) go out as INTN 4, all others as NVARCHAR(MAX).
    static bool[] IntColumns(Result result) => Enumerable.Range(0, result.Names.Count).Select(i => result.Rows.Any(r => r[i] is long)).ToArray();

    void ResultSet(Result result, bool[] isInt, ushort[] flags)
    {
        w.Write((byte)0x81);
        w.Write((ushort)result.Names.Count);
        for (int i = 0; i < result.Names.Count; i++)
        {
            w.Write(0);
            w.Write(flags.Length > i ? flags[i] : flags[0]);
            w.Write(isInt[i] ? [0x26, 4] : [0xE7, 0xFF, 0xFF, .. Collation]);
            w.Write(Text(result.Names[i]));
        }
        foreach (var row in result.Rows)
        {
            w.Write((byte)0xD1);
            for (int i = 0; i < row.Length; i++)
            {
                if (isInt[i])
                {
                    w.Write((byte)(row[i] == null ? 0 : 4));
                    if (row[i] != null) w.Write((int)(long)row[i]);
                }
                else if (row[i] == null) w.Write(ulong.MaxValue);
                else
                {
                    var bytes = Encoding.Unicode.GetBytes(Convert.ToString(row[i]));
                    w.Write((long)bytes.Length);
                    if (bytes.Length > 0) { w.Write(bytes.Length); w.Write(bytes); }
                    w.Write(0);
                }
            }
        }
    }

    // SqlBulkCopy asks first for @@trancount, the table's columns and their collations.
    void BulkMetadata(string table)
    {
        var columns = Query($"SELECT name, type LIKE '%INT%', pk FROM pragma_table_info('{table}')", []).Rows;
        ResultSet(new Result([""], [[0L]], 0), [true], [0x01]);
        Done(0xFD, 0x11, 1);
        // Every column is flagged nullable (the client reads a non-nullable INTN as a fixed INT); the identity
        // column is flagged so that the client leaves it out, the others read/write.
        ResultSet(new Result(columns.Select(c => (string)c[0]).ToList(), [], 0), columns.Select(c => (long)c[1] == 1).ToArray(),
            columns.Select(c => (ushort)((long)c[2] == 1 ? 0x11 : 0x05)).ToArray());
        Done(0xFD, 0x11, 0);
        // One row per column; a NULL collation name leaves COLLATE out of "insert bulk".
        var collations = new Result(["colid", "name", "tds_collation", "collation_name"], columns.Select((c, i) => new object[] { i + 1L, c[0], null, null }).ToList(), 0);
        ResultSet(collations, [true, false, false, false], [0x01]);
        Done(0xFD, 0x10, columns.Count);
    }

    // BULK LOAD: COLMETADATA, ROW tokens and DONE, inserted into the table of the last "insert bulk".
    void BulkLoad()
    {
        pos = 1;
        var columns = new List<(string name, (byte, int) type)>();
        for (int count = U16(); columns.Count < count;)
        {
            pos += 6; // user type and flags
            var type = TypeInfo();
            columns.Add((ReadText(), type));
        }
        var insert = $"INSERT INTO {bulkTable} ({string.Join(", ", columns.Select(c => c.name))}) VALUES ({string.Join(", ", columns.Select((c, i) => "@p" + i))})";
        int rows = 0;
        Query("BEGIN", []);
        try
        {
            for (; msg[pos] == 0xD1; rows++)
            {
                pos++;
                Query(insert, columns.Select((c, i) => ("@p" + i, Value(c.type))).ToList());
            }
            Query("COMMIT", []);
        }
        catch
        {
            Query("ROLLBACK", []); // the connection is shared: leave no transaction open
            throw;
        }
        Done(0xFD, 0x10, rows);
    }
}
