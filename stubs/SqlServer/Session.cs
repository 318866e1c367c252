// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: the databases (one SQLite file
// each) and a connection's session: runs a batch statement by statement (DECLARE/SET/IF/BEGIN…END,
// variables, @@ROWCOUNT, transactions) and writes each statement's results as TDS tokens.
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

sealed class ColInfo { public string Name; public SqlType Type; public bool Identity; }
sealed class Var { public SqlType Type; public object Value; }
sealed class ReturnSignal : Exception { }

sealed class Server
{
    public readonly string Dir;
    static readonly string[] System = { "master", "tempdb", "model", "msdb" };
    public Server(string dir) { Dir = Path.GetFullPath(dir); Directory.CreateDirectory(Dir); }

    // The file of a database, or null when it does not exist (master always does).
    public string DbFile(string name)
    {
        if (string.IsNullOrEmpty(name) || name.IndexOfAny(new[] { '/', '\\', ':', '\0' }) >= 0 || name.StartsWith('.')) return null;
        if (name.Equals("master", StringComparison.OrdinalIgnoreCase)) return Path.Combine(Dir, "master.db");
        return Directory.GetFiles(Dir, "*.db").FirstOrDefault(f => Path.GetFileNameWithoutExtension(f).Equals(name, StringComparison.OrdinalIgnoreCase));
    }

    public List<string> UserDatabases() => Directory.GetFiles(Dir, "*.db").Select(f => Path.GetFileNameWithoutExtension(f))
        .Where(n => !System.Contains(n, StringComparer.OrdinalIgnoreCase)).OrderBy(n => n, StringComparer.OrdinalIgnoreCase).ToList();

    public void CreateDatabase(string name)
    {
        if (DbFile(name) != null || System.Contains(name, StringComparer.OrdinalIgnoreCase))
            throw new TsqlError(1801, $"Database '{name}' already exists. Choose a different database name.");
        if (name.IndexOfAny(new[] { '/', '\\', ':', '\0' }) >= 0 || name.StartsWith('.') || name.Length > 128)
            throw new TsqlError(102, $"Incorrect syntax near '{name}'.");
        using var c = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = Path.Combine(Dir, name + ".db"), Pooling = false }.ToString());
        c.Open();
        using var cmd = c.CreateCommand();
        cmd.CommandText = "PRAGMA journal_mode=WAL";
        cmd.ExecuteNonQuery();
    }
}

sealed class Session : IDisposable
{
    const byte CmdSelect = 0xC1, CmdInsert = 0xC3, CmdDelete = 0xC4, CmdUpdate = 0xC5;
    public readonly Server Server;
    public readonly int Spid;
    public string Database;
    public SqliteConnection Conn;
    public Dictionary<string, Var> Vars = new(StringComparer.OrdinalIgnoreCase);
    public bool NoCount, InTran;
    public long RowCount;
    public TsqlError PendingError;
    public TdsWriter W;
    public byte[] TranDescriptor = new byte[8];
    static long tranIds;
    Dictionary<string, List<ColInfo>> schema;
    bool rpc;
    string batchText;

    public Session(Server server, int spid) { Server = server; Spid = spid; }

    public void Use(string db)
    {
        string file = Server.DbFile(db) ?? throw new TsqlError(911, $"Database '{db}' does not exist. Make sure that the name is entered correctly.");
        // Unlike SQL Server, where USE leaves an open transaction running, switching databases
        // here rolls back any open transaction, because each database is a separate SQLite
        // connection.
        if (InTran) Rollback();
        Conn?.Dispose();
        Conn = new SqliteConnection(new SqliteConnectionStringBuilder { DataSource = file, Pooling = false, DefaultTimeout = 30 }.ToString());
        Conn.Open();
        Values.Register(Conn, this);
        Run("PRAGMA journal_mode=WAL; PRAGMA busy_timeout=30000;");
        Database = Path.GetFileNameWithoutExtension(file) is var n && n.Equals("master", StringComparison.OrdinalIgnoreCase) ? "master" : n;
        schema = null;
    }

    public void Dispose() => Conn?.Dispose();

    int Run(string sql)
    {
        using var c = Conn.CreateCommand();
        c.CommandText = sql;
        return c.ExecuteNonQuery();
    }

    // ---- schema (read from SQLite, where each column keeps its declared T-SQL type) ----
    static readonly List<ColInfo> SysDatabases = new()
    {
        new() { Name = "name", Type = new SqlType("nvarchar", 128) }, new() { Name = "database_id", Type = SqlType.Int },
        new() { Name = "state_desc", Type = new SqlType("nvarchar", 60) },
    };

    public List<ColInfo> Table(string name)
    {
        if (name == null) return null;
        int dot = name.LastIndexOf('.');
        if (dot >= 0) name = name[(dot + 1)..];
        name = name.Trim('[', ']');
        if (name.Equals("sys_databases", StringComparison.OrdinalIgnoreCase)) return SysDatabases;
        if (schema == null)
        {
            schema = new(StringComparer.OrdinalIgnoreCase);
            var names = new List<string>();
            using (var c = Conn.CreateCommand())
            {
                c.CommandText = "SELECT name FROM sqlite_master WHERE type = 'table' AND substr(name, 1, 7) <> 'sqlite_'";
                using var r = c.ExecuteReader();
                while (r.Read()) names.Add(r.GetString(0));
            }
            foreach (var t in names)
            {
                using var c = Conn.CreateCommand();
                c.CommandText = $"PRAGMA table_info(\"{t.Replace("\"", "\"\"")}\")";
                using var r = c.ExecuteReader();
                var cols = schema[t] = new List<ColInfo>();
                while (r.Read())
                {
                    bool id = r.GetString(2) == "INTEGER" && r.GetInt64(5) == 1;
                    cols.Add(new ColInfo { Name = r.GetString(1), Type = SqlType.Parse(r.GetString(2)), Identity = id });
                }
            }
        }
        return schema.TryGetValue(name, out var l) ? l : null;
    }

    public ColInfo Column(string table, string col) =>
        col == null ? null : Table(table)?.FirstOrDefault(c => c.Name.Equals(col.Trim('[', ']'), StringComparison.OrdinalIgnoreCase));

    // ---- transactions ----
    public byte[] BeginTran()
    {
        // A nested BEGIN TRANSACTION is not counted here, so the first COMMIT commits all the
        // work. In SQL Server, each BEGIN raises @@TRANCOUNT and only the outermost COMMIT
        // commits.
        if (!InTran) { Run("BEGIN IMMEDIATE"); InTran = true; }
        TranDescriptor = BitConverter.GetBytes(Interlocked.Increment(ref tranIds) + ((long)Spid << 32));
        return TranDescriptor;
    }
    public void Commit()
    {
        if (!InTran) throw new TsqlError(3902, "The COMMIT TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        Run("COMMIT"); InTran = false;
    }
    public void Rollback()
    {
        if (!InTran) throw new TsqlError(3903, "The ROLLBACK TRANSACTION request has no corresponding BEGIN TRANSACTION.");
        InTran = false;
        try { Run("ROLLBACK"); } catch (SqliteException) { /* already rolled back by SQLite */ }
    }

    // ---- batches ----
    public void RunBatch(string sql, Dictionary<string, Var> parameters, bool isRpc)
    {
        rpc = isRpc;
        batchText = sql;
        bool savedNoCount = NoCount;
        Vars = parameters ?? new(StringComparer.OrdinalIgnoreCase);
        schema = null;
        ushort errStatus = 0;
        try
        {
            foreach (var st in BatchParser.Parse(Lexer.Lex(sql))) Exec(st);
        }
        catch (ReturnSignal) { }
        catch (Exception e) when (e is TsqlError or SqliteException)
        {
            var err = Map(e);
            W.Error(err.Number, err.Class, err.Message);
            errStatus = TdsWriter.DoneError;
        }
        if (rpc) { NoCount = savedNoCount; W.ReturnStatus(errStatus == 0 ? 0 : -6); W.Done(TdsWriter.DoneProc, errStatus, 0, 0); }
        else if (errStatus != 0 || !W.EndLastDone()) W.Done(TdsWriter.DoneTok, errStatus, 0, 0);
    }

    TsqlError Map(Exception e)
    {
        if (e is TsqlError t) return t;
        var pending = PendingError;
        PendingError = null;
        if (pending != null) return pending;
        string m = (e as SqliteException)?.Message ?? e.Message;
        int q = m.IndexOf("'"), q2 = m.LastIndexOf("'");
        if (q >= 0 && q2 > q) m = m[(q + 1)..q2];
        string After(string p) => m[(m.IndexOf(p) + p.Length)..].Trim();
        var nm = System.Text.RegularExpressions.Regex.Match(m, @"no such (table|column): ""?([^""\s]+)""?");
        if (nm.Success && nm.Groups[1].Value == "table")
        {
            string name = nm.Groups[2].Value.Replace("main.", "");
            bool dbo = batchText != null && System.Text.RegularExpressions.Regex.IsMatch(batchText, @"\bdbo\s*\.\s*\[?" + System.Text.RegularExpressions.Regex.Escape(name) + @"\b", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
            return new TsqlError(208, $"Invalid object name '{(dbo ? "dbo." : "")}{name}'.");
        }
        if (nm.Success) return new TsqlError(207, $"Invalid column name '{nm.Groups[2].Value.Split('.').Last()}'.");
        if (m.Contains("NOT NULL constraint failed:"))
        {
            var tc = After("NOT NULL constraint failed:").Split('.');
            return new TsqlError(515, $"Cannot insert the value NULL into column '{tc.Last()}', table '{Database}.dbo.{tc[0]}'; column does not allow nulls. INSERT fails.");
        }
        // Every SQLite UNIQUE failure is reported as a PRIMARY KEY violation 2627 with no
        // constraint name or duplicate value. SQL Server names the constraint and the key, calls
        // it a UNIQUE KEY violation when that kind of constraint fails, and raises 2601 for a
        // unique index.
        if (m.Contains("UNIQUE constraint failed:"))
            return new TsqlError(2627, $"Violation of PRIMARY KEY constraint. Cannot insert duplicate key in object 'dbo.{After("UNIQUE constraint failed:").Split('.')[0]}'.", 14);
        if (m.Contains("syntax error") || m.Contains("incomplete input"))
        {
            int near = m.IndexOf("near \"");
            return new TsqlError(102, near >= 0 ? $"Incorrect syntax near '{m[(near + 6)..].TrimEnd('"', ':', ' ').Split('"')[0]}'." : "Incorrect syntax near the end of the statement.", 15);
        }
        if (m.Contains("database is locked")) return new TsqlError(1222, "Lock request time out period exceeded.");
        return new TsqlError(50000, m);
    }

    void Exec(Stmt st)
    {
        switch (st)
        {
            case Block b: foreach (var s in b.Body) Exec(s); return;
            case IfStmt i:
                if (Eval(Concat("SELECT CASE WHEN", i.Cond, "THEN 1 ELSE 0 END"), SqlType.Int) is long l && l == 1) Exec(i.Then);
                else if (i.Else != null) Exec(i.Else);
                return;
        }
        var t = ((Simple)st).T;
        Tok At(int k) => k < t.Count ? t[k] : new Tok(K.Raw, "");
        switch (t[0].Text.ToUpperInvariant())
        {
            case "DECLARE":
                foreach (var d in Translator.SplitCommas(t.GetRange(1, t.Count - 1)))
                {
                    if (d.Count < 2 || d[0].Kind != K.Var) throw new TsqlError(102, $"Incorrect syntax near '{(d.Count > 0 ? d[0].Text : "DECLARE")}'.");
                    int ty = d[1].Is("AS") ? 2 : 1, eq = d.FindIndex(x => x.IsOp("="));
                    if (At(ty).Is("TABLE") || d[ty].Is("TABLE")) throw new TsqlError(102, "Table variables are not supported by this stand-in.");
                    var type = SqlType.Parse(string.Concat(d.GetRange(ty, (eq < 0 ? d.Count : eq) - ty).Select(x => x.Text)));
                    if (Vars.ContainsKey(d[0].Text)) throw new TsqlError(134, $"The variable name '{d[0].Text}' has already been declared. Variable names must be unique within a query batch or stored procedure.", 15);
                    Vars[d[0].Text] = new Var { Type = type, Value = eq < 0 ? null : Eval(Concat("SELECT", d.GetRange(eq + 1, d.Count - eq - 1), ""), type) };
                }
                return;
            case "SET":
                if (At(1).Kind == K.Var)
                {
                    if (!Vars.TryGetValue(t[1].Text, out var v)) throw new TsqlError(137, $"Must declare the scalar variable \"{t[1].Text}\".", 15);
                    var expr = t.GetRange(3, t.Count - 3);
                    if (At(2).Text is "+=" or "-=" or "*=" or "/=")
                        expr = Concat("", new List<Tok> { t[1], new(K.Op, t[2].Text[..1]), new(K.Op, "(") }.Concat(expr).Append(new Tok(K.Op, ")")).ToList(), "");
                    else if (!At(2).IsOp("=")) throw new TsqlError(102, $"Incorrect syntax near '{At(2).Text}'.");
                    v.Value = Eval(Concat("SELECT", expr, ""), v.Type);
                    RowCount = 1;
                }
                else
                {
                    if (At(1).Is("NOCOUNT")) NoCount = At(2).Is("ON");
                    RowCount = 0;  // other SET options (IDENTITY_INSERT, XACT_ABORT, ANSI_*, isolation level) change nothing here
                }
                return;
            case "USE":
                string db = At(1).Text;
                Use(db);
                W.EnvChange(1, Database, db);
                return;
            // PRINT sends nothing here. SQL Server sends the printed text to the client as an
            // informational message.
            case "PRINT": return;
            case "RETURN": throw new ReturnSignal();
            case "BEGIN":
                W.EnvChangeBytes(8, BeginTran(), Array.Empty<byte>()); RowCount = 0; return;
            case "COMMIT":
                Commit(); W.EnvChangeBytes(9, Array.Empty<byte>(), TranDescriptor); RowCount = 0; return;
            case "ROLLBACK":
                Rollback(); W.EnvChangeBytes(10, Array.Empty<byte>(), TranDescriptor); RowCount = 0; return;
            // Of the CREATE forms, only DATABASE, TABLE and INDEX are handled; CREATE VIEW,
            // PROCEDURE and the rest fail with error 102, unlike SQL Server.
            case "CREATE":
                if (At(1).Is("DATABASE")) { Server.CreateDatabase(At(2).Text); RowCount = 0; return; }
                if (At(1).Is("TABLE")) { foreach (var sql in new Translator(this, t).CreateTable()) Run(sql); schema = null; return; }
                if (t.Any(x => x.Is("INDEX")))
                {
                    var tr = new Translator(this, t.Where(x => !x.IsAny("CLUSTERED", "NONCLUSTERED")).ToList());
                    Run(tr.Emit(tr.T)); return;
                }
                throw new TsqlError(102, $"Incorrect syntax near '{At(1).Text}'.");
            case "DROP":
                if (At(1).Is("TABLE")) { var tr = new Translator(this, t); Run(tr.Emit(tr.T)); schema = null; return; }
                throw new TsqlError(102, $"Incorrect syntax near '{At(1).Text}'.");
            case "TRUNCATE":
                var tt = new Translator(this, t.Skip(2).ToList());
                string name = tt.Emit(tt.T);
                Run($"DELETE FROM {name}; DELETE FROM sqlite_sequence WHERE name = '{tt.T[0].Text.Replace("'", "''")}'");
                return;
            case "SELECT": case "WITH": case "INSERT": case "UPDATE": case "DELETE": case "MERGE":
                Query(t);
                return;
            default:
                throw new TsqlError(102, $"Incorrect syntax near '{t[0].Text}'.");
        }
    }

    static List<Tok> Concat(string before, List<Tok> mid, string after) =>
        Lexer.Lex(before).Concat(mid).Concat(Lexer.Lex(after)).ToList();

    SqliteCommand Command(Translator tr, string sql)
    {
        if (tr.UsesSysDatabases)
        {
            Run("CREATE TEMP TABLE IF NOT EXISTS sys_databases (name nvarchar(128) COLLATE TSQL, database_id int, state_desc nvarchar(60) COLLATE TSQL); DELETE FROM sys_databases;");
            var dbs = new[] { "master", "tempdb", "model", "msdb" }.Concat(Server.UserDatabases()).ToList();
            // User databases get database_id values from their place in name order rather than
            // from creation, and every row reports ONLINE.
            for (int i = 0; i < dbs.Count; i++)
                Run($"INSERT INTO sys_databases VALUES ('{dbs[i].Replace("'", "''")}', {i + 1}, 'ONLINE')");
        }
        var c = Conn.CreateCommand();
        c.CommandText = sql;
        foreach (var p in tr.Params) c.Parameters.AddWithValue(p, Vars[p].Value ?? DBNull.Value);
        return c;
    }

    // Runs SELECT <expr> and gives its value as type t stores it.
    object Eval(List<Tok> select, SqlType t)
    {
        var tr = new Translator(this, select);
        using var c = Command(tr, tr.Sql());
        return Values.Norm(c.ExecuteScalar(), t);
    }

    static string MainVerb(List<Tok> t)
    {
        for (int i = 0, d = 0; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")")) d--;
            else if (d == 0 && t[i].IsAny("SELECT", "INSERT", "UPDATE", "DELETE", "MERGE")) return t[i].Text.ToUpperInvariant();
        }
        return "SELECT";
    }

    void Done(byte cmd, long count, bool countIt) =>
        W.Done(rpc ? TdsWriter.DoneInProc : TdsWriter.DoneTok, (ushort)(TdsWriter.DoneMore | (countIt && !NoCount ? TdsWriter.DoneCount : 0)), cmd, count);

    void Query(List<Tok> t)
    {
        var tr = new Translator(this, t);
        string verb = MainVerb(tr.T);
        if (verb != "SELECT")
        {
            using var c = Command(tr, tr.Sql());
            RowCount = c.ExecuteNonQuery();
            Done(verb switch { "INSERT" => CmdInsert, "DELETE" => CmdDelete, _ => CmdUpdate }, RowCount, true);
            return;
        }
        var assign = tr.StripAssignments();
        var items = tr.Items();
        using var cmd = Command(tr, tr.Sql());
        using var r = cmd.ExecuteReader();
        var rows = new List<object[]>();
        while (r.Read())
        {
            var row = new object[r.FieldCount];
            r.GetValues(row);
            rows.Add(row.Select(v => v is DBNull ? null : v).ToArray());
        }
        RowCount = rows.Count;
        if (assign != null)
        {
            foreach (var row in rows)
                for (int i = 0; i < assign.Count; i++)
                    Vars[assign[i]].Value = Values.Norm(row[i], Vars[assign[i]].Type);
            Done(CmdSelect, rows.Count, true);
            return;
        }
        bool byItem = items != null && items.Count == r.FieldCount && !items.Any(x => x.Star);
        var cols = new List<OutCol>();
        for (int i = 0; i < r.FieldCount; i++)
        {
            var it = byItem ? items[i] : null;
            string name = it?.Name ?? r.GetName(i);
            var type = it != null ? tr.Infer(it.Expr) : tr.Col(null, name)?.Type;
            bool plain = it == null || (it.Expr.Count == 1 && it.Expr[0].IsName) || (it.Expr.Count == 3 && it.Expr[1].IsOp("."));
            var vals = rows.Select(x => x[i]).Where(x => x != null).ToList();
            if (type == null || type == SqlType.Null)
                type = vals.Count == 0 ? SqlType.Int : vals.Any(v => v is string) ? SqlType.NVarChar : vals.Any(v => v is double) ? new SqlType("float")
                     : vals.Any(v => v is byte[]) ? new SqlType("varbinary", -1) : vals.All(v => v is long n && n >= int.MinValue && n <= int.MaxValue) ? SqlType.Int : SqlType.BigInt;
            if (type.IsChar && !plain && type.Len >= 0)
            {
                int max = vals.Select(v => Convert.ToString(v, Values.Inv).Length).DefaultIfEmpty(0).Max();
                if (max > type.Len) type = type with { Len = max > 4000 ? -1 : 4000 };
            }
            cols.Add(new OutCol(name, type));
        }
        W.ColMetadata(cols);
        foreach (var row in rows) W.Row(cols, row);
        Done(CmdSelect, rows.Count, true);
    }
}
