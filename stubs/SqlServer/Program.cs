/*
 * Stand-in for Microsoft SQL Server, which can't be had here: a small TDS endpoint on 127.0.0.1
 * that SqlClient connects to (PRELOGIN without encryption, LOGIN7, SQL batches, RPC sp_executesql
 * with named parameters, attention) and that hands each statement to SQLite, with the few
 * rewrites the project's own T-SQL needs: (NOLOCK), TOP n, ISNULL, GETDATE(), CONVERT(type, x),
 * DECLARE / SET / IF on variables, SELECT @variable = column, WHILE and IF over BEGIN ... END
 * blocks, WAITFOR DELAY, RETURN, RAISERROR (error 50000), DATEDIFF, "+" between strings (in SET
 * on a string variable, and beside a string literal anywhere),
 * SET CONTEXT_INFO (accepted) and the scalar function dbo.FIELD_EXISTS(table, field) answered from
 * SQLite's own schema.
 * Results go back as COLMETADATA / ROW / DONE, failures as ERROR tokens (number, message).
 * A login is checked against the table "logins" (name, password) when the database has one;
 * sp_addlogin, sp_droplogin and sp_password keep that table, and USE and the procedures that
 * grant access and roles are accepted without effect (one database, no roles).
 *
 * Usage: SqlServer <port> <database file> [schema file]
 *   The schema file (SQL run once on a new database file) creates the tables the jobs read.
 *   It prints "listening <port>" once it accepts connections.
 */
using System.Buffers.Binary;
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

// Serves SQL Server's TDS protocol from one SQLite database file. Each accepted connection gets
// its own Session and SQLite connection. Messages are read packet by packet, and logins, batches
// and sp_executesql calls are answered with token streams built in memory and sent in 4096-byte
// packets. A batch is split into statements and walked through BEGIN ... END, IF and WHILE; each
// statement is either handled here (variables, login procedures, accepted settings) or rewritten
// and run by SQLite. Variables live in the session and last past the batch that declared them,
// unlike SQL Server, where a variable ends with its batch.
int port = int.Parse(args[0]);
string databaseFile = args[1];
bool isNew = !File.Exists(databaseFile);
using (var setup = Session.Open(databaseFile))
    if (isNew && args.Length > 2)
        using (var command = new SqliteCommand(File.ReadAllText(args[2]), setup))
            command.ExecuteNonQuery();

var listener = new TcpListener(IPAddress.Loopback, port);
listener.Start();
Console.WriteLine("listening " + ((IPEndPoint)listener.LocalEndpoint).Port);
while (true)
{
    TcpClient client = await listener.AcceptTcpClientAsync();
    _ = Task.Run(() => new Session(client, databaseFile).Run());
}

class Session
{
    const byte Prelogin = 0x12, Login7 = 0x10, SqlBatch = 0x01, Rpc = 0x03, Attention = 0x06, TransactionManager = 0x0E, Reply = 0x04;
    const ushort DoneMore = 0x0001, DoneError = 0x0002, DoneCount = 0x0010, DoneAttention = 0x0020;
    static readonly byte[] Collation = { 0x09, 0x04, 0xD0, 0x00, 0x34 };   // Latin1 general, CP1252
    static readonly Encoding Ansi = Encoding.Latin1;

    readonly TcpClient client;
    readonly NetworkStream stream;
    readonly SqliteConnection db;
    readonly Dictionary<string, object> variables = new(StringComparer.OrdinalIgnoreCase);
    readonly Dictionary<string, string> variableTypes = new(StringComparer.OrdinalIgnoreCase);

    public Session(TcpClient client, string databaseFile)
    {
        this.client = client;
        stream = client.GetStream();
        db = Open(databaseFile);
    }

    public static SqliteConnection Open(string databaseFile)
    {
        var connection = new SqliteConnection("Data Source=" + databaseFile);
        connection.Open();
        connection.CreateFunction("FIELD_EXISTS", (string table, string field) =>
        {
            using var schema = new SqliteConnection("Data Source=" + databaseFile);
            schema.Open();
            using var command = new SqliteCommand("select count(*) from pragma_table_info(@t) where name = @f collate nocase", schema);
            command.Parameters.AddWithValue("@t", table);
            command.Parameters.AddWithValue("@f", field);
            return Convert.ToInt32(command.ExecuteScalar());
        });
        return connection;
    }

    public void Run()
    {
        try
        {
            while (true)
            {
                var (type, message) = ReadMessage();
                if (message == null) break;
                switch (type)
                {
                    case Prelogin: Send(PreloginReply()); break;
                    case Login7: if (!Login(message)) return; break;
                    case SqlBatch: Send(Batch(Encoding.Unicode.GetString(message, HeadersLength(message), message.Length - HeadersLength(message)), false)); break;
                    case Rpc: Send(RpcCall(message)); break;
                    case Attention: Send(Done(0xFD, DoneAttention, 0)); break;
                    // A transaction manager request gets a bare DONE here, so no transaction is
                    // begun; SQL Server begins one and sends the transaction descriptor in an
                    // ENVCHANGE.
                    case TransactionManager: Send(Done(0xFD, 0, 0)); break;
                }
            }
        }
        catch (IOException) { }
        finally
        {
            db.Dispose();
            client.Dispose();
        }
    }

    #region packets

    (byte type, byte[] message) ReadMessage()
    {
        var message = new MemoryStream();
        byte type = 0;
        while (true)
        {
            byte[] header = ReadExactly(8);
            if (header == null) return (0, null);
            type = header[0];
            int length = BinaryPrimitives.ReadUInt16BigEndian(header.AsSpan(2));
            byte[] body = ReadExactly(length - 8);
            if (body == null) return (0, null);
            message.Write(body);
            if ((header[1] & 0x01) != 0) return (type, message.ToArray());
        }
    }

    byte[] ReadExactly(int count)
    {
        byte[] buffer = new byte[count];
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n == 0) return null;
            read += n;
        }
        return buffer;
    }

    void Send(byte[] payload)
    {
        const int size = 4096 - 8;
        int offset = 0;
        byte packetId = 1;
        do
        {
            int length = Math.Min(size, payload.Length - offset);
            byte[] packet = new byte[length + 8];
            packet[0] = Reply;
            packet[1] = (byte)(offset + length >= payload.Length ? 1 : 0);
            BinaryPrimitives.WriteUInt16BigEndian(packet.AsSpan(2), (ushort)packet.Length);
            packet[6] = packetId++;
            Array.Copy(payload, offset, packet, 8, length);
            stream.Write(packet);
            offset += length;
        } while (offset < payload.Length);
    }

    static int HeadersLength(byte[] message) => message.Length >= 4 ? (int)BinaryPrimitives.ReadUInt32LittleEndian(message) : 0;

    #endregion

    #region login

    static byte[] PreloginReply()
    {
        // VERSION, ENCRYPTION (not supported), INSTOPT, THREADID, MARS, terminator; data after.
        var options = new (byte token, byte[] data)[] { (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }), (3, new byte[0]), (4, new byte[] { 0 }) };
        var ms = new MemoryStream();
        int offset = options.Length * 5 + 1;
        foreach (var (token, data) in options)
        {
            ms.WriteByte(token);
            ms.Write(BE16(offset));
            ms.Write(BE16(data.Length));
            offset += data.Length;
        }
        ms.WriteByte(0xFF);
        foreach (var (_, data) in options) ms.Write(data);
        return ms.ToArray();
    }

    bool Login(byte[] login)
    {
        string Field(int at) => Encoding.Unicode.GetString(login, BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at)), BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(at + 2)) * 2);
        string user = Field(40);
        int passwordAt = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(44)), passwordLength = BinaryPrimitives.ReadUInt16LittleEndian(login.AsSpan(46)) * 2;
        byte[] password = new byte[passwordLength];
        for (int i = 0; i < passwordLength; i++)
        {
            byte b = (byte)(login[passwordAt + i] ^ 0xA5);
            password[i] = (byte)((b << 4) | (b >> 4));
        }
        string database = Field(68);
        if (database == "") database = "master";

        var reply = new MemoryStream();
        if (!LoginAllowed(user, Encoding.Unicode.GetString(password)))
        {
            reply.Write(Error(18456, 14, $"Login failed for user '{user}'."));
            reply.Write(Done(0xFD, DoneError, 0));
            Send(reply.ToArray());
            return false;
        }
        // The database the client names is reported as the current one without any check; SQL
        // Server refuses a login to a database that doesn't exist or that the login can't open.
        reply.Write(EnvChange(1, BVarChar(database), BVarChar("master")));
        reply.Write(EnvChange(7, BVarByte(Collation), BVarByte(new byte[0])));
        // The packet size is always 4096, whatever LOGIN7 asks for; SQL Server answers with the
        // size it grants, which may be the one requested.
        reply.Write(EnvChange(4, BVarChar("4096"), BVarChar("4096")));
        var ack = new MemoryStream();
        ack.WriteByte(1);
        ack.Write(new byte[] { 0x74, 0x00, 0x00, 0x04 });
        ack.Write(BVarChar("Microsoft SQL Server"));
        ack.Write(new byte[] { 15, 0, 0x07, 0xD0 });
        reply.WriteByte(0xAD);
        reply.Write(LE16((int)ack.Length));
        reply.Write(ack.ToArray());
        // A client that asks for feature extensions reads their acknowledgement: none here.
        if ((login[27] & 0x10) != 0) reply.Write(new byte[] { 0xAE, 0xFF });
        reply.Write(Done(0xFD, 0, 0));
        Send(reply.ToArray());
        return true;
    }

    bool LoginAllowed(string user, string password)
    {
        using var check = new SqliteCommand("select count(*) from sqlite_master where name = 'logins'", db);
        // With no logins table every name and password is accepted, and with one, a name that
        // isn't in it is accepted too (stored is null); SQL Server rejects an unknown login with
        // error 18456.
        if (Convert.ToInt32(check.ExecuteScalar()) == 0) return true;
        using var command = new SqliteCommand("select password from logins where name = @n collate nocase", db);
        command.Parameters.AddWithValue("@n", user);
        object stored = command.ExecuteScalar();
        return stored == null || stored.ToString() == password;
    }

    #endregion

    #region RPC

    byte[] RpcCall(byte[] message)
    {
        var reader = new BinaryReader(new MemoryStream(message));
        reader.BaseStream.Position = HeadersLength(message);
        ushort nameLength = reader.ReadUInt16();
        string procedure = nameLength == 0xFFFF ? (reader.ReadUInt16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(reader.ReadBytes(nameLength * 2));
        reader.ReadUInt16();
        var parameters = new List<(string name, object value)>();
        while (reader.BaseStream.Position < reader.BaseStream.Length)
        {
            string name = Encoding.Unicode.GetString(reader.ReadBytes(reader.ReadByte() * 2));
            reader.ReadByte();
            parameters.Add((name, ReadValue(reader)));
        }
        // Only sp_executesql is served; any other procedure gets error 2812 here, where SQL Server
        // would run it if it exists.
        if (!procedure.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) || parameters.Count == 0)
            return Concat(Error(2812, 16, $"Could not find stored procedure '{procedure}'."), Done(0xFE, DoneError, 0));
        // The parameters after the statement and its parameter list become session variables that
        // stay for later batches, unlike SQL Server, where they exist only for the call.
        for (int i = 2; i < parameters.Count; i++)
            variables[parameters[i].name] = parameters[i].value;
        return Batch(parameters[0].value?.ToString() ?? "", true);
    }

    static object ReadValue(BinaryReader r)
    {
        byte type = r.ReadByte();
        switch (type)
        {
            case 0xE7: case 0xEF: case 0xA7: case 0xAF: case 0xA5: case 0xAD:
                {
                    ushort maxLength = r.ReadUInt16();
                    bool text = type != 0xA5 && type != 0xAD;
                    if (text) r.ReadBytes(5);
                    byte[] data;
                    if (maxLength == 0xFFFF)
                    {
                        ulong total = r.ReadUInt64();
                        if (total == ulong.MaxValue) return null;
                        var ms = new MemoryStream();
                        for (uint chunk = r.ReadUInt32(); chunk != 0; chunk = r.ReadUInt32()) ms.Write(r.ReadBytes((int)chunk));
                        data = ms.ToArray();
                    }
                    else
                    {
                        ushort length = r.ReadUInt16();
                        if (length == 0xFFFF) return null;
                        data = r.ReadBytes(length);
                    }
                    if (!text) return data;
                    // Trailing spaces are cut from text parameters here; SQL Server keeps them in
                    // the value it is given.
                    return (type == 0xE7 || type == 0xEF ? Encoding.Unicode.GetString(data) : Ansi.GetString(data)).TrimEnd(' ');
                }
            case 0x6A: case 0x6C:
                {
                    r.ReadByte(); r.ReadByte();
                    byte scale = r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return null;
                    bool positive = r.ReadByte() == 1;
                    byte[] bytes = r.ReadBytes(length - 1);
                    byte[] full = new byte[16];
                    Array.Copy(bytes, full, Math.Min(12, bytes.Length));
                    var value = new decimal(BitConverter.ToInt32(full, 0), BitConverter.ToInt32(full, 4), BitConverter.ToInt32(full, 8), !positive, scale);
                    // A decimal or numeric parameter becomes a double, so digits past a double's
                    // precision are lost, unlike SQL Server's exact decimal.
                    return (double)value;
                }
            case 0x2A: case 0x29: case 0x2B:
                {
                    byte scale = r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return null;
                    byte[] bytes = r.ReadBytes(length);
                    // time and datetimeoffset parameters arrive as null here; SQL Server keeps
                    // their values.
                    if (type != 0x2A) return null;
                    int timeLength = length - 3;
                    ulong time = 0;
                    for (int i = timeLength - 1; i >= 0; i--) time = (time << 8) | bytes[i];
                    int days = bytes[timeLength] | (bytes[timeLength + 1] << 8) | (bytes[timeLength + 2] << 16);
                    return DateText(new DateTime(1, 1, 1).AddDays(days).AddTicks((long)(time * Math.Pow(10, 7 - scale))));
                }
            case 0x28:
                {
                    byte length = r.ReadByte();
                    if (length == 0) return null;
                    byte[] bytes = r.ReadBytes(3);
                    return DateText(new DateTime(1, 1, 1).AddDays(bytes[0] | (bytes[1] << 8) | (bytes[2] << 16)));
                }
            default:
                {
                    r.ReadByte();
                    byte length = r.ReadByte();
                    if (length == 0) return null;
                    byte[] b = r.ReadBytes(length);
                    switch (type)
                    {
                        case 0x26: return length == 1 ? b[0] : length == 2 ? BitConverter.ToInt16(b) : length == 4 ? BitConverter.ToInt32(b) : BitConverter.ToInt64(b);
                        case 0x68: return b[0] != 0 ? 1 : 0;
                        case 0x6D: return length == 4 ? BitConverter.ToSingle(b) : BitConverter.ToDouble(b);
                        case 0x6E: return length == 4 ? BitConverter.ToInt32(b) / 10000.0 : (((long)BitConverter.ToInt32(b, 0) << 32) | BitConverter.ToUInt32(b, 4)) / 10000.0;
                        case 0x6F: return length == 4
                                ? DateText(new DateTime(1900, 1, 1).AddDays(BitConverter.ToUInt16(b)).AddMinutes(BitConverter.ToUInt16(b, 2)))
                                : DateText(new DateTime(1900, 1, 1).AddDays(BitConverter.ToInt32(b)).AddMilliseconds(BitConverter.ToUInt32(b, 4) * 10 / 3.0));
                        case 0x24: return new Guid(b).ToString();
                        default: throw new NotSupportedException("parameter type 0x" + type.ToString("X2"));
                    }
                }
        }
    }

    static string DateText(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture);

    #endregion

    #region batches

    static readonly Regex StatementStart = new(@"^\s*(declare|set|if|select|insert|update|delete|create|drop|alter|exec|execute|begin|end|print|with|while|waitfor|return)\b", RegexOptions.IgnoreCase);

    /// <summary>
    /// Splits a batch on semicolons and on line breaks followed by a statement keyword, outside
    /// quoted text.
    /// </summary>
    static List<string> Split(string batch)
    {
        var statements = new List<string>();
        var current = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < batch.Length; i++)
        {
            char c = batch[i];
            if (c == '\'') quoted = !quoted;
            if (!quoted && c == ';') { statements.Add(current.ToString()); current.Clear(); continue; }
            if (!quoted && c == '\n' && StatementStart.IsMatch(batch.Substring(i + 1, Math.Min(20, batch.Length - i - 1))))
            {
                statements.Add(current.ToString()); current.Clear(); continue;
            }
            current.Append(c);
        }
        statements.Add(current.ToString());
        return statements.Where(s => s.Trim() != "").ToList();
    }

    byte[] Batch(string batch, bool inProcedure)
    {
        var results = new List<byte[]>();
        bool failed = false;
        List<string> statements = Split(batch).Select(st => st.Trim()).ToList();
        returned = false;
        try
        {
            for (int i = 0; i < statements.Count && !returned;)
                Block(statements, ref i, true, results, inProcedure);
        }
        catch (SqliteException ex)
        {
            // Errors always go out with severity 16, numbered from SQLite's message (208 for a
            // missing table, 207 for a missing column, 2627 for a unique conflict, else 102), and
            // the rest of the batch is skipped.
            results.Add(Concat(Error(ex.SqliteErrorCode == RaisedError ? RaisedError : ErrorNumber(ex.Message), 16, ex.Message), Done(inProcedure ? (byte)0xFF : (byte)0xFD, DoneError, 0)));
            failed = true;
        }
        var reply = new MemoryStream();
        for (int i = 0; i < results.Count; i++)
        {
            // every DONE but the last one of a plain batch announces more results
            if (i < results.Count - 1 || inProcedure) results[i][^12] |= (byte)DoneMore;
            reply.Write(results[i]);
        }
        if (inProcedure)
        {
            reply.WriteByte(0x79);
            reply.Write(BitConverter.GetBytes(0));
            reply.Write(Done(0xFE, failed ? DoneError : (ushort)0, 0));
        }
        else if (results.Count == 0)
            reply.Write(Done(0xFD, 0, 0));
        return reply.ToArray();
    }

    const int RaisedError = 50000;

    static int ErrorNumber(string message) =>
        message.Contains("no such table") ? 208 : message.Contains("no such column") ? 207 : message.Contains("UNIQUE") ? 2627 : 102;

    bool returned;

    /// <summary>
    /// Runs (or, when run is false, steps over) the statement at i, or the BEGIN ... END block
    /// that starts there, and moves i past it.
    /// </summary>
    void Block(List<string> statements, ref int i, bool run, List<byte[]> results, bool inProcedure)
    {
        if (!Regex.IsMatch(statements[i], @"^begin\b", RegexOptions.IgnoreCase))
        {
            One(statements, ref i, run, results, inProcedure);
            return;
        }
        for (i++; i < statements.Count && !Regex.IsMatch(statements[i], @"^end\b", RegexOptions.IgnoreCase);)
            Block(statements, ref i, run && !returned, results, inProcedure);
        i++;
    }

    void One(List<string> statements, ref int i, bool run, List<byte[]> results, bool inProcedure)
    {
        string statement = statements[i];
        Match m;
        if ((m = Regex.Match(statement, @"^while\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
        {
            int body = ++i;
            while (run && !returned && Condition(m.Groups[1].Value))
            {
                int j = body;
                Block(statements, ref j, true, results, inProcedure);
            }
            Block(statements, ref i, false, results, inProcedure);
            return;
        }
        if ((m = Regex.Match(statement, @"^if\s+(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success && !Regex.IsMatch(statement, @"^if\s+(.*?)\s+((set|select|insert|update|delete|raiserror)\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
        {
            i++;
            Block(statements, ref i, run && Condition(m.Groups[1].Value), results, inProcedure);
            return;
        }
        i++;
        if (!run)
            return;
        if (Regex.IsMatch(statement, @"^return\b", RegexOptions.IgnoreCase))
            returned = true;
        else if ((m = Regex.Match(statement, @"^waitfor\s+delay\s+'([^']*)'", RegexOptions.IgnoreCase)).Success)
            Thread.Sleep(TimeSpan.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture));
        else
            Execute(statement, results, inProcedure);
    }

    bool Condition(string condition) => Convert.ToInt32(Scalar("case when " + condition + " then 1 else 0 end")) == 1;

    void Execute(string statement, List<byte[]> results, bool inProcedure)
    {
        Match m;
        if ((m = Regex.Match(statement, @"^declare\s+(@\w+\s+\w+(\s*\([^)]*\))?(\s*,\s*@\w+\s+\w+(\s*\([^)]*\))?)+)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
        {
            foreach (string declaration in m.Groups[1].Value.Split(','))
                Execute("declare " + declaration.Trim(), results, inProcedure);
            return;
        }
        if ((m = Regex.Match(statement, @"^select\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
        {
            using var select = Command(Rewrite("select " + m.Groups[2].Value));
            using var rows = select.ExecuteReader();
            while (rows.Read())
                variables[m.Groups[1].Value] = rows.IsDBNull(0) ? null : rows.GetValue(0);
            return;
        }
        if ((m = Regex.Match(statement, @"^declare\s+(@\w+)\s+(\w+)", RegexOptions.IgnoreCase)).Success)
        {
            variables[m.Groups[1].Value] = null;
            variableTypes[m.Groups[1].Value] = m.Groups[2].Value.ToLowerInvariant();
            return;
        }
        if (Regex.IsMatch(statement, @"^set\s+(context_info|nocount|ansi_\w+|quoted_identifier|arithabort|concat_null_yields_null|transaction|language|dateformat|textsize|lock_timeout|deadlock_priority|implicit_transactions|xact_abort)\b", RegexOptions.IgnoreCase))
            return;
        if ((m = Regex.Match(statement, @"^set\s+(@\w+)\s*=\s*(.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
        {
            variables[m.Groups[1].Value] = Scalar(StringVariable(m.Groups[1].Value) ? StringPlus(m.Groups[2].Value) : m.Groups[2].Value);
            return;
        }
        if ((m = Regex.Match(statement, @"^if\s+(.*?)\s+((set|select|insert|update|delete|raiserror)\b.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline)).Success)
        {
            if (Convert.ToInt32(Scalar("case when " + m.Groups[1].Value + " then 1 else 0 end")) == 1)
                Execute(m.Groups[2].Value, results, inProcedure);
            return;
        }
        if ((m = Regex.Match(statement, @"^raiserror\s*\(\s*'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
            throw new SqliteException(m.Groups[1].Value.Replace("''", "'"), RaisedError);
        // one database and no roles: USE and the access procedures change nothing; the login
        // procedures keep the table logins
        if (Regex.IsMatch(statement, @"^(use\s|sp_(revokedbaccess|addsrvrolemember|grantdbaccess|addrolemember|changedbowner)\b)", RegexOptions.IgnoreCase))
            return;
        if ((m = Regex.Match(statement, @"^sp_(droplogin|addlogin)\s+@loginame\s*=\s*\[?([^\],]+)\]?(\s*,\s*@passwd\s*=\s*'((?:[^']|'')*)')?", RegexOptions.IgnoreCase)).Success
            || (m = Regex.Match(statement, @"^sp_(password)\s+\S+\s*,\s*'((?:[^']|'')*)'\s*,\s*'((?:[^']|'')*)'", RegexOptions.IgnoreCase)).Success)
        {
            string procedure = m.Groups[1].Value.ToLowerInvariant();
            using var login = new SqliteCommand(procedure == "droplogin" ? "delete from logins where name = @n collate nocase"
                : procedure == "addlogin" ? "insert into logins (name, password) values (@n, @p)" : "update logins set password = @n where name = @p collate nocase", db);
            login.Parameters.AddWithValue("@n", m.Groups[2].Value.Replace("''", "'"));
            login.Parameters.AddWithValue("@p", (procedure == "addlogin" ? m.Groups[4].Value : m.Groups[3].Value).Replace("''", "'"));
            results.Add(Done(inProcedure ? (byte)0xFF : (byte)0xFD, DoneCount, login.ExecuteNonQuery(), 0xC5));
            return;
        }
        using var command = Command(Rewrite(statement));
        using var reader = command.ExecuteReader();
        byte done = inProcedure ? (byte)0xFF : (byte)0xFD;
        if (reader.FieldCount == 0)
        {
            results.Add(Done(done, DoneCount, Math.Max(0, reader.RecordsAffected), 0xC5));
            return;
        }
        results.Add(ResultSet(reader, done));
    }

    bool StringVariable(string name) => variableTypes.TryGetValue(name, out string type) && type.Contains("char");

    object Scalar(string expression)
    {
        using var command = Command("select " + Rewrite(expression));
        object value = command.ExecuteScalar();
        return value is DBNull ? null : value;
    }

    /// <summary>
    /// "+" between the terms of a string expression becomes SQLite's "||"; with besideLiteralsOnly,
    /// only a "+" beside a string literal ('%'+@p+'|%', @a+' ('+@b+')').
    /// </summary>
    static string StringPlus(string expression, bool besideLiteralsOnly = false)
    {
        var sb = new StringBuilder();
        bool quoted = false;
        char last = ' ';
        for (int i = 0; i < expression.Length; i++)
        {
            char c = expression[i];
            if (c == '\'') quoted = !quoted;
            sb.Append(!quoted && c == '+' && (!besideLiteralsOnly || last == '\'' || expression.Substring(i + 1).TrimStart().StartsWith("'")) ? "||" : c.ToString());
            if (!char.IsWhiteSpace(c)) last = c;
        }
        return sb.ToString();
    }

    static string Rewrite(string sql)
    {
        sql = StringPlus(DateDiff(sql), true);
        sql = Regex.Replace(sql, @"(with\s*)?\(\s*nolock\s*\)", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bdbo\.", "", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bisnull\s*\(", "ifnull(", RegexOptions.IgnoreCase);
        // GETDATE() becomes SQLite's local time as text, so SELECT GETDATE() comes back as an
        // nvarchar column rather than SQL Server's datetime.
        sql = Regex.Replace(sql, @"\bgetdate\s*\(\s*\)", "datetime('now','localtime')", RegexOptions.IgnoreCase);
        sql = Regex.Replace(sql, @"\bconvert\s*\(\s*\w+\s*(\(\s*\w+\s*\))?\s*,", "(", RegexOptions.IgnoreCase);
        Match top = Regex.Match(sql, @"^(\s*select\s+(distinct\s+)?)top\s*\(?\s*(\d+)\s*\)?", RegexOptions.IgnoreCase);
        if (top.Success)
            sql = top.Groups[1].Value + sql.Substring(top.Length) + " limit " + top.Groups[3].Value;
        return sql;
    }

    /// <summary>
    /// DATEDIFF(unit, a, b): the whole units from a to b, from SQLite's julian days.
    /// </summary>
    static string DateDiff(string sql)
    {
        Match m = Regex.Match(sql, @"\bdatediff\s*\(\s*(second|minute|hour|day)\s*,", RegexOptions.IgnoreCase);
        if (!m.Success)
            return sql;
        int depth = 1, end = m.Index + m.Length, comma = -1;
        for (; depth > 0; end++)
        {
            if (sql[end] == '(') depth++;
            else if (sql[end] == ')') depth--;
            else if (sql[end] == ',' && depth == 1) comma = end;
        }
        string from = sql.Substring(m.Index + m.Length, comma - m.Index - m.Length), to = sql.Substring(comma + 1, end - comma - 2);
        int perDay = m.Groups[1].Value.ToLowerInvariant() switch { "second" => 86400, "minute" => 1440, "hour" => 24, _ => 1 };
        return DateDiff(sql.Substring(0, m.Index) + $"cast((julianday({to}) - julianday({from})) * {perDay} as integer)" + sql.Substring(end));
    }

    SqliteCommand Command(string sql)
    {
        var command = new SqliteCommand(sql, db);
        foreach (Match m in Regex.Matches(sql, @"@\w+"))
            if (variables.TryGetValue(m.Value, out object value) && !command.Parameters.Contains(m.Value))
                command.Parameters.AddWithValue(m.Value, value ?? DBNull.Value);
        return command;
    }

    #endregion

    #region results

    enum Kind { Int, SmallInt, TinyInt, BigInt, Bit, Float, Decimal, DateTime, Guid, Binary, Text }

    static Kind KindOf(string declared, IEnumerable<object> values)
    {
        string d = (declared ?? "").ToLowerInvariant();
        // An int column holding a value past the int range is sent as bigint; SQL Server's column
        // types don't depend on the rows.
        if (d == "int" || d == "integer") return values.Any(v => v is long l && (l > int.MaxValue || l < int.MinValue)) ? Kind.BigInt : Kind.Int;
        if (d == "smallint") return Kind.SmallInt;
        if (d == "tinyint") return Kind.TinyInt;
        if (d == "bigint") return Kind.BigInt;
        if (d == "bit") return Kind.Bit;
        if (d == "float" || d == "real" || d == "double") return Kind.Float;
        if (d == "decimal" || d == "numeric" || d == "money") return Kind.Decimal;
        if (d.StartsWith("date") || d == "smalldatetime") return Kind.DateTime;
        if (d == "uniqueidentifier") return Kind.Guid;
        if (d.Contains("binary") || d == "image" || (d == "blob" && values.Any(v => v is byte[]))) return Kind.Binary;
        if (d.Contains("char") || d.Contains("text")) return Kind.Text;
        // an expression: typed by its first value
        object first = values.FirstOrDefault(v => v != null);
        return first is long l2 ? (l2 > int.MaxValue || l2 < int.MinValue ? Kind.BigInt : Kind.Int) : first is double ? Kind.Float : first is byte[] ? Kind.Binary : Kind.Text;
    }

    static byte[] ResultSet(SqliteDataReader reader, byte done)
    {
        var declared = new string[reader.FieldCount];
        for (int i = 0; i < declared.Length; i++)
        {
            try { declared[i] = reader.GetDataTypeName(i); } catch (InvalidOperationException) { declared[i] = ""; }
        }
        var rows = new List<object[]>();
        while (reader.Read())
        {
            object[] row = new object[reader.FieldCount];
            for (int i = 0; i < row.Length; i++) row[i] = reader.IsDBNull(i) ? null : reader.GetValue(i);
            rows.Add(row);
        }
        var kinds = new Kind[reader.FieldCount];
        var ms = new MemoryStream();
        ms.WriteByte(0x81);
        ms.Write(LE16(reader.FieldCount));
        for (int i = 0; i < reader.FieldCount; i++)
        {
            kinds[i] = KindOf(declared[i], rows.Select(r => r[i]));
            ms.Write(new byte[4]);
            ms.Write(LE16(0x0001));
            ms.Write(TypeInfo(kinds[i]));
            ms.Write(BVarChar(reader.GetName(i)));
        }
        foreach (object[] row in rows)
        {
            ms.WriteByte(0xD1);
            for (int i = 0; i < row.Length; i++) ms.Write(ValueBytes(kinds[i], row[i]));
        }
        ms.Write(Done(done, DoneCount, rows.Count));
        return ms.ToArray();
    }

    /// <summary>
    /// Every decimal goes out as decimal(38, 6) and every text as nvarchar(max), whatever the
    /// column was declared as; SQL Server sends each column's declared type, length and scale.
    /// </summary>
    static byte[] TypeInfo(Kind kind) => kind switch
    {
        Kind.Int => new byte[] { 0x26, 4 },
        Kind.SmallInt => new byte[] { 0x26, 2 },
        Kind.TinyInt => new byte[] { 0x26, 1 },
        Kind.BigInt => new byte[] { 0x26, 8 },
        Kind.Bit => new byte[] { 0x68, 1 },
        Kind.Float => new byte[] { 0x6D, 8 },
        Kind.Decimal => new byte[] { 0x6A, 17, 38, 6 },
        Kind.DateTime => new byte[] { 0x6F, 8 },
        Kind.Guid => new byte[] { 0x24, 16 },
        Kind.Binary => new byte[] { 0xA5, 0xFF, 0xFF },
        _ => Concat(new byte[] { 0xE7, 0xFF, 0xFF }, Collation),
    };

    static byte[] ValueBytes(Kind kind, object value)
    {
        if (value == null)
            return kind == Kind.Binary || kind == Kind.Text ? BitConverter.GetBytes(ulong.MaxValue) : new byte[] { 0 };
        switch (kind)
        {
            case Kind.Int: return Concat(new byte[] { 4 }, BitConverter.GetBytes(Convert.ToInt32(value)));
            case Kind.SmallInt: return Concat(new byte[] { 2 }, BitConverter.GetBytes(Convert.ToInt16(value)));
            case Kind.TinyInt: return new byte[] { 1, Convert.ToByte(value) };
            case Kind.BigInt: return Concat(new byte[] { 8 }, BitConverter.GetBytes(Convert.ToInt64(value)));
            case Kind.Bit: return new byte[] { 1, (byte)(Convert.ToInt64(value) != 0 ? 1 : 0) };
            case Kind.Float: return Concat(new byte[] { 8 }, BitConverter.GetBytes(Convert.ToDouble(value, CultureInfo.InvariantCulture)));
            case Kind.Decimal:
                {
                    decimal d = Math.Round(Convert.ToDecimal(value, CultureInfo.InvariantCulture), 6);
                    decimal scaled = Math.Abs(d) * 1000000m;
                    int[] bits = decimal.GetBits(decimal.Truncate(scaled));
                    var bytes = new List<byte> { 17, (byte)(d < 0 ? 0 : 1) };
                    bytes.AddRange(BitConverter.GetBytes(bits[0]));
                    bytes.AddRange(BitConverter.GetBytes(bits[1]));
                    bytes.AddRange(BitConverter.GetBytes(bits[2]));
                    bytes.AddRange(new byte[4]);
                    return bytes.ToArray();
                }
            case Kind.DateTime:
                {
                    DateTime d = value is DateTime dt ? dt : DateTime.Parse(value.ToString(), CultureInfo.InvariantCulture);
                    var start = new DateTime(1900, 1, 1);
                    int days = (d.Date - start).Days;
                    uint ticks = (uint)Math.Round((d - d.Date).TotalMilliseconds * 3 / 10);
                    return Concat(new byte[] { 8 }, BitConverter.GetBytes(days), BitConverter.GetBytes(ticks));
                }
            case Kind.Guid: return Concat(new byte[] { 16 }, (value is byte[] g ? new Guid(g) : Guid.Parse(value.ToString())).ToByteArray());
            case Kind.Binary: return Plp(value as byte[] ?? Encoding.UTF8.GetBytes(Convert.ToString(value, CultureInfo.InvariantCulture)));
            default: return Plp(Encoding.Unicode.GetBytes(value is byte[] b ? Encoding.UTF8.GetString(b) : Convert.ToString(value, CultureInfo.InvariantCulture)));
        }
    }

    static byte[] Plp(byte[] data) => data.Length == 0
        ? Concat(BitConverter.GetBytes((ulong)0), BitConverter.GetBytes(0u))
        : Concat(BitConverter.GetBytes((ulong)data.Length), BitConverter.GetBytes((uint)data.Length), data, BitConverter.GetBytes(0u));

    #endregion

    #region tokens

    /// <summary>
    /// A DONE, DONEPROC or DONEINPROC token; command 0xC1 (select) keeps its count out of the
    /// client's rows affected.
    /// </summary>
    static byte[] Done(byte token, ushort status, long rowCount, ushort command = 0xC1) => Concat(new byte[] { token }, LE16(status), LE16(command), BitConverter.GetBytes(rowCount));

    static byte[] Error(int number, byte severity, string message)
    {
        byte[] body = Concat(BitConverter.GetBytes(number), new byte[] { 1, severity }, LE16(message.Length), Encoding.Unicode.GetBytes(message), BVarChar("SQLSTANDIN"), BVarChar(""), BitConverter.GetBytes(1));
        return Concat(new byte[] { 0xAA }, LE16(body.Length), body);
    }

    static byte[] EnvChange(byte type, byte[] newValue, byte[] oldValue)
    {
        byte[] body = Concat(new byte[] { type }, newValue, oldValue);
        return Concat(new byte[] { 0xE3 }, LE16(body.Length), body);
    }

    static byte[] BVarChar(string s) => Concat(new byte[] { (byte)s.Length }, Encoding.Unicode.GetBytes(s));
    static byte[] BVarByte(byte[] b) => Concat(new byte[] { (byte)b.Length }, b);
    static byte[] LE16(int v) => BitConverter.GetBytes((ushort)v);
    static byte[] BE16(int v) { var b = new byte[2]; BinaryPrimitives.WriteUInt16BigEndian(b, (ushort)v); return b; }
    static byte[] Concat(params byte[][] parts) => parts.SelectMany(p => p).ToArray();

    #endregion
}
