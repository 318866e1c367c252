// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: the TCP listener (127.0.0.1
// only) and one TDS conversation per connection: PRELOGIN, LOGIN7, SQL batch, RPC sp_executesql,
// transaction manager requests and attention.
//   dotnet SqlServer.dll --port 1433 --data DIR      (DIR/<database>.db; DIR/master.db is the server's own)
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace SqlServerStandIn;

static class Program
{
    static int Main(string[] args)
    {
        int port = 1433;
        string dir = "data";
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--port") port = int.Parse(args[i + 1]);
            else if (args[i] == "--data") dir = args[i + 1];
            else { Console.Error.WriteLine("usage: SqlServer --port N --data DIR"); return 2; }
        }
        var server = new Server(dir);
        using (var s = new Session(server, 0)) s.Use("master");
        var listener = new TcpListener(IPAddress.Loopback, port);
        listener.Start();
        Console.Out.WriteLine($"Listening on 127.0.0.1:{((IPEndPoint)listener.LocalEndpoint).Port}");
        Console.Out.Flush();
        int spid = 50;
        while (true)
        {
            var client = listener.AcceptTcpClient();
            int id = Interlocked.Increment(ref spid);
            new Thread(() => new Connection(client, server, id).Run()) { IsBackground = true }.Start();
        }
    }
}

sealed class Connection
{
    const byte Batch = 1, Rpc = 3, Attention = 6, TransactionManager = 14, Login7 = 16, PreLogin = 18;
    readonly TcpClient client;
    readonly NetworkStream net;
    readonly Session session;
    int packetSize = 4096;
    string loginDb = "master";

    public Connection(TcpClient c, Server server, int spid)
    {
        client = c;
        client.NoDelay = true;
        net = c.GetStream();
        session = new Session(server, spid);
    }

    public void Run()
    {
        try
        {
            while (Read(out byte type, out byte status, out byte[] data))
            {
                var w = session.W = new TdsWriter();
                if ((status & 0x08) != 0) Reset(w);
                switch (type)
                {
                    case PreLogin: PreLoginReply(w); break;
                    case Login7: if (!Login(data, w)) { Send(w); return; } break;
                    case Batch:
                        var r = new TdsReader(data);
                        r.SkipAllHeaders();
                        session.RunBatch(Encoding.Unicode.GetString(data, r.Pos, data.Length - r.Pos), null, false);
                        break;
                    case Rpc: RunRpc(data, w); break;
                    case TransactionManager: Transaction(data, w); break;
                    case Attention: w.Done(TdsWriter.DoneTok, TdsWriter.DoneAttn, 0, 0); break;
                    default: return;
                }
                Send(w);
            }
        }
        catch (Exception e) when (e is IOException or SocketException or ObjectDisposedException) { }
        catch (Exception e) { Console.Error.WriteLine(e); }
        finally { session.Dispose(); client.Close(); }
    }

    // Reads one message (all its packets).
    bool Read(out byte type, out byte status, out byte[] data)
    {
        var ms = new MemoryStream();
        var h = new byte[8];
        type = status = 0;
        bool first = true;
        while (true)
        {
            if (!Fill(h)) { data = null; return false; }
            if (first) { type = h[0]; status = h[1]; first = false; }
            var body = new byte[(h[2] << 8 | h[3]) - 8];
            if (!Fill(body)) { data = null; return false; }
            ms.Write(body);
            if ((h[1] & 0x01) != 0) break;
        }
        data = ms.ToArray();
        return true;
    }

    bool Fill(byte[] buf)
    {
        for (int got = 0, n; got < buf.Length; got += n)
            if ((n = net.Read(buf, got, buf.Length - got)) == 0) return false;
        return true;
    }

    void Send(TdsWriter w)
    {
        var data = w.ToArray();
        int max = packetSize - 8, id = 1;
        for (int off = 0; off < data.Length || off == 0; off += max)
        {
            int n = Math.Min(max, data.Length - off);
            bool last = off + n >= data.Length;
            var p = new byte[n + 8];
            p[0] = 4; p[1] = (byte)(last ? 1 : 0); p[2] = (byte)((n + 8) >> 8); p[3] = (byte)(n + 8);
            p[4] = (byte)(session.Spid >> 8); p[5] = (byte)session.Spid; p[6] = (byte)id++;
            Array.Copy(data, off, p, 8, n);
            net.Write(p);
            if (last) break;
        }
    }

    void PreLoginReply(TdsWriter w)
    {
        // VERSION, ENCRYPTION = NOT_SUP, INSTOPT, THREADID, MARS = off
        var opts = new (byte token, byte[] value)[]
        {
            (0, new byte[] { 15, 0, 0x07, 0xD0, 0, 0 }), (1, new byte[] { 2 }), (2, new byte[] { 0 }),
            (3, BitConverter.GetBytes(session.Spid)), (4, new byte[] { 0 }),
        };
        int off = opts.Length * 5 + 1;
        foreach (var (token, value) in opts) { w.U8(token); w.U8(off >> 8); w.U8(off); w.U8(0); w.U8(value.Length); off += value.Length; }
        w.U8(0xFF);
        foreach (var (_, value) in opts) w.Bytes(value);
    }

    bool Login(byte[] d, TdsWriter w)
    {
        packetSize = Math.Clamp(BitConverter.ToInt32(d, 8), 512, 32767);
        string Field(int at) => Encoding.Unicode.GetString(d, BitConverter.ToUInt16(d, at), 2 * BitConverter.ToUInt16(d, at + 2));
        // Only the user name and database are read. The password is never checked, so any login
        // succeeds for an existing database, unlike SQL Server, which rejects wrong credentials
        // with error 18456.
        string user = Field(40), db = Field(68);
        if (string.IsNullOrEmpty(db)) db = "master";
        if (session.Server.DbFile(db) == null)
        {
            w.Error(4060, 11, $"Cannot open database \"{db}\" requested by the login. The login failed.");
            w.Error(18456, 14, $"Login failed for user '{user}'.");
            w.Done(TdsWriter.DoneTok, TdsWriter.DoneError, 0, 0);
            return false;
        }
        session.Use(db);
        loginDb = session.Database;
        w.EnvChange(1, session.Database, "master");
        w.EnvChangeBytes(7, TdsWriter.Collation, Array.Empty<byte>());
        w.LoginAck();
        w.EnvChange(4, packetSize.ToString(), "4096");
        w.Done(TdsWriter.DoneTok, 0, 0, 0);
        return true;
    }

    // A pooled connection being reused: back to the state right after login.
    void Reset(TdsWriter w)
    {
        string old = session.Database;
        if (session.InTran || !string.Equals(old, loginDb, StringComparison.OrdinalIgnoreCase)) session.Use(loginDb);
        session.NoCount = false;
        w.EnvChangeBytes(18, Array.Empty<byte>(), Array.Empty<byte>());
        if (old != session.Database) w.EnvChange(1, session.Database, old);
    }

    void RunRpc(byte[] data, TdsWriter w)
    {
        try
        {
            var r = new TdsReader(data);
            r.SkipAllHeaders();
            int nameLen = r.U16();
            string proc = nameLen == 0xFFFF ? (r.U16() == 10 ? "sp_executesql" : "?") : Encoding.Unicode.GetString(r.Bytes(2 * nameLen));
            r.U16();  // option flags
            // Every procedure other than sp_executesql fails here with error 2812, while SQL
            // Server runs any existing stored procedure, by name or by its well-known id.
            if (!proc.Equals("sp_executesql", StringComparison.OrdinalIgnoreCase) && !proc.EndsWith(".sp_executesql", StringComparison.OrdinalIgnoreCase))
                throw new TsqlError(2812, $"Could not find stored procedure '{proc}'.");
            var ps = new List<(string name, SqlType type, object value)>();
            while (r.More && r.U8() is var peek && peek != 0xFF && peek != 0x80 && peek != 0xFE)
            {
                r.Pos--;
                string name = r.BVarchar();
                // The status byte is skipped, so output parameters never get values sent back,
                // whereas SQL Server returns their values after the call.
                r.U8();  // status flags
                var (type, value) = r.Value();
                ps.Add((name, type, value));
            }
            if (ps.Count == 0 || ps[0].value is not string sql) throw new TsqlError(214, "Procedure expects parameter '@statement' of type 'ntext/nchar/nvarchar'.");
            var vars = new Dictionary<string, Var>(StringComparer.OrdinalIgnoreCase);
            foreach (var (name, type, value) in ps.Skip(1))
                if (name.StartsWith('@') && !name.Equals("@params", StringComparison.OrdinalIgnoreCase))
                    vars[name] = new Var { Type = type, Value = Values.ToSqlite(value) };
            session.RunBatch(sql, vars, true);
        }
        catch (TsqlError e)
        {
            w.Error(e.Number, e.Class, e.Message);
            w.Done(TdsWriter.DoneProc, TdsWriter.DoneError, 0, 0);
        }
    }

    void Transaction(byte[] data, TdsWriter w)
    {
        var r = new TdsReader(data);
        r.SkipAllHeaders();
        int request = r.U16();
        try
        {
            switch (request)
            {
                case 5:  // begin
                    w.EnvChangeBytes(8, session.BeginTran(), Array.Empty<byte>());
                    break;
                case 7: case 8:  // commit / rollback, possibly beginning a new transaction
                    r.BVarchar();
                    bool again = r.More && (r.U8() & 1) != 0;
                    if (request == 7) session.Commit(); else session.Rollback();
                    w.EnvChangeBytes((byte)(request == 7 ? 9 : 10), Array.Empty<byte>(), session.TranDescriptor);
                    if (again) w.EnvChangeBytes(8, session.BeginTran(), Array.Empty<byte>());
                    break;
                // A savepoint request is answered with DONE but no savepoint is made, unlike SQL
                // Server, which records one that a later rollback can return to.
                case 9: break;  // save point
                default: throw new TsqlError(8009, $"Transaction manager request {request} is not supported.");
            }
            w.Done(TdsWriter.DoneTok, 0, 0, 0);
        }
        catch (Exception e) when (e is TsqlError or Microsoft.Data.Sqlite.SqliteException)
        {
            w.Error((e as TsqlError)?.Number ?? 1222, 16, e.Message);
            w.Done(TdsWriter.DoneTok, TdsWriter.DoneError, 0, 0);
        }
    }
}
