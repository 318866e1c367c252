// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: turns one T-SQL statement into
// SQLite SQL (dbo./hints removed, TOP → LIMIT, OUTER APPLY → correlated subqueries, DELETE alias
// FROM … JOIN → DELETE … WHERE rowid IN, CAST/CONVERT and T-SQL functions → registered functions,
// string + → ||, text compared with the case-insensitive collation), and works out the names and
// T-SQL types of a SELECT's result columns.
using System.Text;

namespace SqlServerStandIn;

sealed record Item(string Name, List<Tok> Expr, bool Star);

sealed class Translator
{
    static readonly HashSet<string> Keywords = new(StringComparer.OrdinalIgnoreCase)
    {
        "SELECT", "FROM", "WHERE", "AND", "OR", "NOT", "NULL", "IS", "IN", "EXISTS", "LIKE", "BETWEEN", "CASE", "WHEN",
        "THEN", "ELSE", "END", "AS", "ON", "JOIN", "INNER", "LEFT", "RIGHT", "OUTER", "CROSS", "FULL", "GROUP", "BY",
        "ORDER", "ASC", "DESC", "HAVING", "UNION", "ALL", "DISTINCT", "INSERT", "INTO", "VALUES", "UPDATE", "SET",
        "DELETE", "WITH", "OVER", "PARTITION", "ROWS", "RANGE", "UNBOUNDED", "PRECEDING", "FOLLOWING", "CURRENT", "ROW",
        "LIMIT", "OFFSET", "COLLATE", "ESCAPE", "EXCEPT", "INTERSECT", "DEFAULT", "CREATE", "TABLE", "DROP", "INDEX",
        "UNIQUE", "PRIMARY", "KEY", "IF", "APPLY", "TOP", "OUTPUT",
    };
    static readonly HashSet<string> Hints = new(StringComparer.OrdinalIgnoreCase)
    { "NOLOCK", "UPDLOCK", "HOLDLOCK", "ROWLOCK", "READPAST", "TABLOCK", "TABLOCKX", "XLOCK", "PAGLOCK", "SERIALIZABLE", "READCOMMITTED", "READUNCOMMITTED", "REPEATABLEREAD", "NOWAIT" };
    /// <summary>
    /// GETUTCDATE maps to the same function as GETDATE, so both give the same value, whereas SQL
    /// Server returns UTC time for GETUTCDATE.
    /// </summary>
    static readonly Dictionary<string, string> Funcs = new(StringComparer.OrdinalIgnoreCase)
    {
        ["ISNULL"] = "ifnull", ["LEN"] = "tsql_len", ["SUBSTRING"] = "substr", ["GETDATE"] = "tsql_getdate",
        ["GETUTCDATE"] = "tsql_getdate", ["SYSDATETIME"] = "tsql_sysdatetime", ["JSON_VALUE"] = "tsql_json_value",
        ["ISJSON"] = "tsql_isjson", ["COL_LENGTH"] = "tsql_col_length", ["HAS_DBACCESS"] = "tsql_has_dbaccess",
        ["DB_NAME"] = "tsql_db_name", ["NEWID"] = "tsql_newid", ["LEFT"] = "tsql_left", ["RIGHT"] = "tsql_right",
        ["SCOPE_IDENTITY"] = "last_insert_rowid", ["COUNT_BIG"] = "count", ["OBJECT_ID"] = "tsql_object_id",
        ["CHARINDEX"] = "tsql_charindex",
    };
    static readonly HashSet<string> StringFuncs = new(StringComparer.OrdinalIgnoreCase)
    { "LTRIM", "RTRIM", "TRIM", "LOWER", "UPPER", "SUBSTRING", "LEFT", "RIGHT", "REPLACE", "JSON_VALUE", "CONCAT", "DB_NAME" };
    static readonly string[] Compares = { "=", "<>", "!=", "<", ">", "<=", ">=" };

    readonly Session s;
    public readonly List<Tok> T;                 // the statement, dbo./hints removed
    readonly Dictionary<string, string> alias = new(StringComparer.OrdinalIgnoreCase);
    readonly List<string> tables = new();
    public readonly HashSet<string> Params = new(StringComparer.OrdinalIgnoreCase);
    public bool UsesSysDatabases;

    public Translator(Session session, List<Tok> toks)
    {
        s = session;
        T = new List<Tok>();
        for (int i = 0; i < toks.Count; i++)
        {
            var x = toks[i];
            if (x.IsName && x.Text.Equals("dbo", StringComparison.OrdinalIgnoreCase) && At(toks, i + 1).IsOp(".")) { i++; continue; }
            if (x.IsName && x.Text.Equals("sys", StringComparison.OrdinalIgnoreCase) && At(toks, i + 1).IsOp(".") && At(toks, i + 2).Text.Equals("databases", StringComparison.OrdinalIgnoreCase))
            { T.Add(new Tok(K.Id, "sys_databases")); UsesSysDatabases = true; i += 2; continue; }
            // Locking and isolation hints in WITH (…) are dropped and have no effect here, unlike
            // SQL Server, which applies them.
            if (x.Is("WITH") && At(toks, i + 1).IsOp("(") && Hints.Contains(At(toks, i + 2).Text)) { i = Match(toks, i + 1); continue; }
            T.Add(x);
        }
        var from = new[] { "FROM", "JOIN", "INTO", "UPDATE", "DELETE", "," };
        for (int i = 1; i < T.Count; i++)
        {
            if (!T[i].IsName || !from.Any(f => T[i - 1].Is(f) || T[i - 1].IsOp(f)) || At(T, i + 1).IsOp(".")) continue;
            string name = T[i].Text == "sys_databases" ? "sys_databases" : s.Table(T[i].Text) != null ? T[i].Text : null;
            if (name == null) continue;
            tables.Add(name);
            alias[name] = name;
            int k = At(T, i + 1).Is("AS") ? i + 2 : i + 1;
            if (At(T, k).IsName && !Keywords.Contains(T[k].Text)) alias[T[k].Text] = name;
        }
    }

    static Tok At(List<Tok> t, int i) => i >= 0 && i < t.Count ? t[i] : new Tok(K.Raw, "");
    static TsqlError Syntax(Tok x) => new(102, x.Text == "" ? "Incorrect syntax near the end of the statement." : $"Incorrect syntax near '{x.Text}'.");

    public static int Match(List<Tok> t, int open)
    {
        for (int d = 0, i = open; i < t.Count; i++)
        {
            if (t[i].IsOp("(")) d++;
            else if (t[i].IsOp(")") && --d == 0) return i;
        }
        throw new TsqlError(102, "Incorrect syntax near '('.");
    }

    internal static List<List<Tok>> SplitCommas(List<Tok> t)
    {
        var r = new List<List<Tok>> { new() };
        int d = 0;
        foreach (var x in t)
        {
            if (x.IsOp("(")) d++;
            if (x.IsOp(")")) d--;
            if (d == 0 && x.IsOp(",")) r.Add(new());
            else r[^1].Add(x);
        }
        return r;
    }

    static string Quote(string name) => "\"" + name.Replace("\"", "\"\"") + "\"";
    static string TypeText(IEnumerable<Tok> t) => string.Concat(t.Select(x => x.Text));

    // ---- columns and types ----
    public ColInfo Col(string qual, string name)
    {
        if (qual != null && alias.TryGetValue(qual, out var tb)) return s.Column(tb, name);
        foreach (var t in tables) if (s.Column(t, name) is ColInfo c) return c;
        return null;
    }

    // Where the main SELECT's list starts and ends in T (false when there is none).
    bool SelectList(out int start, out int end)
    {
        int i = 0, d = 0;
        start = end = 0;
        for (; i < T.Count; i++)
        {
            if (T[i].IsOp("(")) d++;
            else if (T[i].IsOp(")")) d--;
            else if (d == 0 && T[i].Is("SELECT")) break;
        }
        if (i >= T.Count) return false;
        i++;
        if (At(T, i).IsAny("DISTINCT", "ALL")) i++;
        if (At(T, i).Is("TOP")) i = At(T, i + 1).IsOp("(") ? Match(T, i + 1) + 1 : i + 2;
        int e = i;
        for (d = 0; e < T.Count; e++)
        {
            if (T[e].IsOp("(")) d++;
            else if (T[e].IsOp(")")) d--;
            else if (d == 0 && T[e].IsAny("FROM", "INTO", "WHERE", "GROUP", "ORDER", "UNION", "HAVING", "EXCEPT", "INTERSECT")) break;
        }
        start = i; end = e;
        return true;
    }

    // SELECT @a = x, @b = y …: removes the "@v =" parts and gives the variables (null when not an assignment).
    public List<string> StripAssignments()
    {
        if (!SelectList(out int i, out _) || At(T, i).Kind != K.Var || !At(T, i + 1).IsOp("=")) return null;
        var vars = new List<string>();
        for (int d = 0; i < T.Count; i++)
        {
            if (T[i].IsOp("(")) d++;
            else if (T[i].IsOp(")")) d--;
            else if (d == 0 && T[i].IsAny("FROM", "WHERE", "GROUP", "ORDER", "UNION", "HAVING")) break;
            if (d == 0 && T[i].Kind == K.Var && At(T, i + 1).IsOp("=") && (T[i - 1].IsOp(",") || vars.Count == 0))
            {
                if (!s.Vars.ContainsKey(T[i].Text)) throw new TsqlError(137, $"Must declare the scalar variable \"{T[i].Text}\".", 15);
                vars.Add(T[i].Text);
                T.RemoveRange(i, 2);
                i--;
            }
        }
        return vars;
    }

    // The main SELECT's items (null when the statement has no SELECT list of its own).
    public List<Item> Items()
    {
        if (!SelectList(out int i, out int e)) return null;
        var items = new List<Item>();
        foreach (var it in SplitCommas(T.GetRange(i, e - i)))
        {
            if (it.Count == 0) throw Syntax(At(T, e));
            if (it[^1].IsOp("*")) { items.Add(new Item(null, it, true)); continue; }
            if (it.Count >= 3 && it[^2].Is("AS")) { items.Add(new Item(it[^1].Text, it.GetRange(0, it.Count - 2), false)); continue; }
            if (it.Count >= 3 && (it[0].IsName || it[0].Kind == K.Str) && it[1].IsOp("=")) { items.Add(new Item(it[0].Text, it.GetRange(2, it.Count - 2), false)); continue; }
            if (it.Count >= 2 && (it[^1].IsName || it[^1].Kind == K.Str) && !it[^1].Is("END") && !it[^2].IsOp(".") && (it[^2].Kind != K.Op || it[^2].IsOp(")")))
            { items.Add(new Item(it[^1].Text, it.GetRange(0, it.Count - 1), false)); continue; }
            string name = it.Count == 1 && it[0].IsName ? it[0].Text : it.Count == 3 && it[1].IsOp(".") && it[2].IsName ? it[2].Text : "";
            items.Add(new Item(name, it, false));
        }
        return items;
    }

    static List<Tok> Unwrap(List<Tok> e)
    {
        while (e.Count >= 2 && e[0].IsOp("(") && Match(e, 0) == e.Count - 1 && !At(e, 1).Is("SELECT")) e = e.GetRange(1, e.Count - 2);
        return e;
    }

    // The T-SQL type of an expression, as SQL Server would report it (null: unknown).
    public SqlType Infer(List<Tok> e)
    {
        e = Unwrap(e);
        if (e.Count == 0) return null;
        if (e[0].Is("CASE"))
        {
            var types = new List<SqlType>();
            int d = 0, cases = 0, start = -1;
            for (int i = 0; i < e.Count; i++)
            {
                var x = e[i];
                if (x.IsOp("(")) d++;
                else if (x.IsOp(")")) d--;
                if (d != 0) continue;
                if (x.Is("CASE")) { cases++; continue; }
                bool end = x.Is("END") && --cases == 0, mark = cases == 1 && x.IsAny("WHEN", "ELSE");
                if ((end || mark) && start >= 0) { types.Add(Infer(e.GetRange(start, i - start))); start = -1; }
                if (cases == 1 && x.IsAny("THEN", "ELSE")) start = i + 1;
            }
            types.RemoveAll(t => t == null || t == SqlType.Null);
            if (types.Any(t => t.IsChar)) return types.Any(t => t.IsChar && (t.Len < 0 || t.Len > 4000)) ? new SqlType("nvarchar", -1) : SqlType.NVarChar;
            return types.FirstOrDefault(t => t.IsDecimal) ?? types.FirstOrDefault();
        }
        for (int i = e.Count - 1, d = 0; i > 0; i--)
        {
            if (e[i].IsOp(")")) d++;
            else if (e[i].IsOp("(")) d--;
            else if (d == 0 && e[i].Kind == K.Op && e[i].Text.Length == 1 && "+-*/%".Contains(e[i].Text) && (e[i - 1].Kind != K.Op || e[i - 1].IsOp(")")))
            {
                var l = Infer(e.GetRange(0, i)); var r = Infer(e.GetRange(i + 1, e.Count - i - 1));
                if (l?.IsChar == true || r?.IsChar == true) return SqlType.NVarChar;
                if (l?.IsDecimal == true || r?.Base is "float") return r?.Base == "float" ? r : l;
                return r?.IsDecimal == true ? r : l ?? r;
            }
        }
        var f = e[0];
        // Every string literal is typed nvarchar here, while SQL Server types a plain '…' literal
        // as varchar of its own length and only N'…' as nvarchar.
        if (e.Count == 1)
            return f.Kind switch
            {
                K.Num when f.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) => new SqlType("varbinary", -1),
                K.Num when f.Text.Contains('.') => new SqlType("decimal", Math.Max(f.Text.Length - 1, 1), f.Text.Length - f.Text.IndexOf('.') - 1),
                K.Num => long.TryParse(f.Text, out var n) && n <= int.MaxValue ? SqlType.Int : new SqlType("decimal", f.Text.Length, 0),
                K.Str => SqlType.NVarChar,
                K.Var => f.Text.StartsWith("@@") ? SqlType.Int : s.Vars.TryGetValue(f.Text, out var v) ? v.Type : null,
                K.Id when f.Is("NULL") => SqlType.Null,
                K.Id or K.QId => Col(null, f.Text)?.Type,
                _ => null,
            };
        if (e.Count == 3 && f.IsName && e[1].IsOp(".") && e[2].IsName) return Col(f.Text, e[2].Text)?.Type;
        if (e.Count == 2 && f.IsOp("-")) return Infer(e.GetRange(1, 1));
        if (f.IsOp("(") && At(e, 1).Is("SELECT")) return new Translator(s, e.GetRange(1, Match(e, 0) - 1)) is var sub && sub.Items() is { Count: > 0 } its ? sub.Infer(its[0].Expr) : null;
        if (f.Kind != K.Id || !e[1].IsOp("(")) return null;
        int close = Match(e, 1);
        var args = SplitCommas(e.GetRange(2, close - 2));
        SqlType A(int i) => i < args.Count ? Infer(args[i]) : null;
        switch (f.Text.ToUpperInvariant())
        {
            case "COUNT": case "LEN": case "CHARINDEX": case "DATALENGTH": case "ISJSON": case "HAS_DBACCESS": case "OBJECT_ID":
            case "DATEDIFF": case "YEAR": case "MONTH": case "DAY": case "@@ROWCOUNT": return SqlType.Int;
            case "COUNT_BIG": case "ROW_NUMBER": case "RANK": case "DENSE_RANK": return SqlType.BigInt;
            case "COL_LENGTH": return new SqlType("smallint");
            case "GETDATE": case "GETUTCDATE": case "DATEADD": return SqlType.DateTime;
            case "SYSDATETIME": return new SqlType("datetime2");
            case "SCOPE_IDENTITY": return new SqlType("decimal", 38, 0);
            case "CAST": case "TRY_CAST":
                int asAt = args[0].FindLastIndex(x => x.Is("AS"));
                return asAt < 0 ? null : SqlType.Parse(TypeText(args[0].Skip(asAt + 1)));
            case "CONVERT": case "TRY_CONVERT": return SqlType.Parse(TypeText(args[0]));
            case "SUM": case "AVG":
                var st = A(0);
                return st?.IsDecimal == true ? st with { Len = 38 } : st;
            case "ISNULL": case "COALESCE": case "NULLIF": case "MIN": case "MAX": case "LTRIM": case "RTRIM": case "TRIM": case "LOWER":
            case "UPPER": case "FIRST_VALUE": case "LAST_VALUE": case "LAG": case "LEAD": case "ABS": case "ROUND":
                return args.Select(a => Infer(a)).FirstOrDefault(t => t != null && t != SqlType.Null);
            case "IIF": return A(1) ?? A(2);
            default: return StringFuncs.Contains(f.Text) ? SqlType.NVarChar : null;
        }
    }

    // ---- rewriting ----
    public string Sql()
    {
        var t = new List<Tok>(T);
        for (int i = 0; i < t.Count; i++)    // CAST(x AS t) / CONVERT(t, x) → tsql_convert('t', x)
        {
            if (!t[i].IsAny("CAST", "TRY_CAST", "CONVERT", "TRY_CONVERT") || !At(t, i + 1).IsOp("(")) continue;
            int close = Match(t, i + 1);
            bool cast = t[i].Text.EndsWith("CAST", StringComparison.OrdinalIgnoreCase);
            string fn = t[i].Text.StartsWith("TRY", StringComparison.OrdinalIgnoreCase) ? "tsql_try_convert" : "tsql_convert";
            var inner = t.GetRange(i + 2, close - i - 2);
            List<Tok> type, expr;
            if (cast)
            {
                int d = 0, asAt = -1;
                for (int k = 0; k < inner.Count; k++) { if (inner[k].IsOp("(")) d++; else if (inner[k].IsOp(")")) d--; else if (d == 0 && inner[k].Is("AS")) asAt = k; }
                if (asAt < 0) throw Syntax(t[i]);
                type = inner.GetRange(asAt + 1, inner.Count - asAt - 1); expr = inner.GetRange(0, asAt);
            }
            else
            {
                var parts = SplitCommas(inner);
                if (parts.Count < 2) throw Syntax(t[i]);
                type = parts[0]; expr = parts[1];
            }
            var rep = new List<Tok> { new(K.Raw, fn), new(K.Op, "("), new(K.Raw, "'" + SqlType.Parse(TypeText(type)).Decl + "'"), new(K.Op, ",") };
            rep.AddRange(expr); rep.Add(new Tok(K.Op, ")"));
            t.RemoveRange(i, close - i + 1); t.InsertRange(i, rep);
        }
        // The applied query becomes one scalar subquery per referenced column, so results match
        // SQL Server's OUTER APPLY only when the query gives at most one row per outer row, as
        // with TOP 1. SQL Server repeats the outer row once for each inner row. CROSS APPLY is not
        // rewritten at all.
        for (int i = 0; i < t.Count; i++)    // OUTER APPLY (SELECT TOP 1 a, b FROM …) m → m.a becomes (SELECT TOP 1 a FROM …)
        {
            if (!t[i].Is("OUTER") || !At(t, i + 1).Is("APPLY") || !At(t, i + 2).IsOp("(")) continue;
            int close = Match(t, i + 2), a = At(t, close + 1).Is("AS") ? close + 2 : close + 1;
            var sub = new Translator(s, t.GetRange(i + 3, close - i - 3));
            var items = sub.Items() ?? throw Syntax(t[i + 2]);
            int fromAt = sub.T.FindIndex(x => x.Is("FROM"));
            var head = sub.T.GetRange(0, sub.T.FindIndex(x => x.Is("SELECT")) + 1);
            if (At(sub.T, head.Count).Is("TOP")) head.AddRange(sub.T.GetRange(head.Count, At(sub.T, head.Count + 1).IsOp("(") ? Match(sub.T, head.Count + 1) - head.Count + 1 : 2));
            var rest = fromAt < 0 ? new List<Tok>() : sub.T.GetRange(fromAt, sub.T.Count - fromAt);
            string name = At(t, a).Text;
            t.RemoveRange(i, a - i + 1);
            for (int j = 0; j < t.Count; j++)
            {
                if (!(t[j].IsName && t[j].Text.Equals(name, StringComparison.OrdinalIgnoreCase) && At(t, j + 1).IsOp(".") && At(t, j + 2).IsName)) continue;
                var item = items.FirstOrDefault(x => string.Equals(x.Name, t[j + 2].Text, StringComparison.OrdinalIgnoreCase))
                           ?? throw new TsqlError(207, $"Invalid column name '{t[j + 2].Text}'.");
                var rep = new List<Tok> { new(K.Op, "(") };
                rep.AddRange(head); rep.AddRange(item.Expr); rep.AddRange(rest); rep.Add(new Tok(K.Op, ")"));
                t.RemoveRange(j, 3); t.InsertRange(j, rep);
                j += rep.Count - 1;
            }
            i--;
        }
        for (int i = 0, d = 0; i < t.Count; i++)   // DELETE alias FROM … → DELETE FROM table WHERE rowid IN (SELECT alias.rowid FROM …)
        {
            if (t[i].IsOp("(")) d++;
            if (t[i].IsOp(")")) d--;
            if (d != 0 || !t[i].Is("DELETE")) continue;
            if (At(t, i + 1).IsName && !t[i + 1].Is("FROM") && At(t, i + 2).Is("FROM"))
            {
                var rest = t.GetRange(i + 2, t.Count - i - 2);
                string a = t[i + 1].Text, table = null;
                for (int j = 1; j < rest.Count && table == null; j++)
                    if (rest[j].IsName && rest[j].Text.Equals(a, StringComparison.OrdinalIgnoreCase))
                        table = rest[j - 1].IsName && !Keywords.Contains(rest[j - 1].Text) ? rest[j - 1].Text : rest[j - 1].Is("AS") ? rest[j - 2].Text : a;
                var rep = new List<Tok> { t[i], new(K.Id, "FROM"), new(K.QId, table ?? a), new(K.Id, "WHERE"), new(K.Raw, "rowid"), new(K.Id, "IN"),
                                          new(K.Op, "("), new(K.Id, "SELECT"), new(K.QId, a), new(K.Op, "."), new(K.Raw, "rowid") };
                rep.AddRange(rest); rep.Add(new Tok(K.Op, ")"));
                t.RemoveRange(i, t.Count - i); t.AddRange(rep);
            }
            else if (!At(t, i + 1).Is("FROM")) t.Insert(i + 1, new Tok(K.Id, "FROM"));
            break;
        }
        int ins = t.FindIndex(x => x.Is("INSERT"));
        if (ins >= 0 && !At(t, ins + 1).Is("INTO")) t.Insert(ins + 1, new Tok(K.Id, "INTO"));
        for (int i = 0; i < t.Count; i++)    // SELECT TOP n … → SELECT … LIMIT n
        {
            if (!t[i].Is("SELECT")) continue;
            int j = At(t, i + 1).IsAny("DISTINCT", "ALL") ? i + 2 : i + 1;
            if (!At(t, j).Is("TOP")) continue;
            int end = At(t, j + 1).IsOp("(") ? Match(t, j + 1) + 1 : j + 2;
            var lim = t.GetRange(j + 1, end - j - 1);
            // TOP … PERCENT and TOP … WITH TIES are rejected as syntax errors, though SQL Server
            // accepts both.
            if (At(t, end).IsAny("PERCENT", "WITH")) throw new TsqlError(102, $"Incorrect syntax near '{t[end].Text}'.");
            t.RemoveRange(j, end - j);
            int k = j, d = 0;
            for (; k < t.Count; k++)
            {
                if (t[k].IsOp("(")) d++;
                else if (t[k].IsOp(")") && d-- == 0) break;
                else if (d == 0 && (t[k].IsOp(";") || t[k].IsAny("UNION", "EXCEPT", "INTERSECT"))) break;
            }
            var l = new List<Tok> { new(K.Id, "LIMIT"), new(K.Op, "(") };
            l.AddRange(lim); l.Add(new Tok(K.Op, ")"));
            t.InsertRange(k, l);
        }
        return Emit(t);
    }

    bool IsStringVar(Tok v) => s.Vars.TryGetValue(v.Text, out var x) && (x.Value is string || (x.Value == null && x.Type.IsChar));

    // Is the operand ending at (dir -1) / starting at (dir +1) index i a string, making + a concatenation?
    bool StringOperand(List<Tok> t, int i, int dir)
    {
        var x = At(t, i);
        if (x.Kind == K.Str) return true;
        if (x.Kind == K.Var) return IsStringVar(x);
        if (dir < 0 && x.IsOp(")"))
        {
            int d = 0, k = i;
            for (; k >= 0; k--) { if (t[k].IsOp(")")) d++; else if (t[k].IsOp("(") && --d == 0) break; }
            return k > 0 && StringFuncs.Contains(t[k - 1].Text);
        }
        if (dir > 0 && x.Kind == K.Id && At(t, i + 1).IsOp("(")) return StringFuncs.Contains(x.Text);
        if (x.IsName)
        {
            bool q = dir > 0 ? At(t, i + 1).IsOp(".") : At(t, i - 1).IsOp(".");
            var c = dir > 0 ? (q ? Col(x.Text, At(t, i + 2).Text) : Col(null, x.Text)) : (q ? Col(At(t, i - 2).Text, x.Text) : Col(null, x.Text));
            return c?.Type.IsChar == true;
        }
        return false;
    }

    // The date column compared with the string literal at i, if any (so the literal is written as a stored date).
    SqlType DateCompared(List<Tok> t, int i)
    {
        ColInfo c = null;
        if (Compares.Any(At(t, i - 1).IsOp) && At(t, i - 2).IsName)
            c = At(t, i - 3).IsOp(".") ? Col(At(t, i - 4).Text, t[i - 2].Text) : Col(null, t[i - 2].Text);
        else if (Compares.Any(At(t, i + 1).IsOp) && At(t, i + 2).IsName)
            c = At(t, i + 3).IsOp(".") ? Col(t[i + 2].Text, At(t, i + 4).Text) : Col(null, t[i + 2].Text);
        return c?.Type.IsDate == true ? c.Type : null;
    }

    public string Emit(List<Tok> t)
    {
        var sb = new StringBuilder();
        var parens = new Stack<bool>();
        for (int i = 0; i < t.Count; i++)
        {
            var x = t[i];
            bool collateNext = At(t, i + 1).Is("COLLATE");
            if (sb.Length > 0 && !x.IsOp(".") && !x.IsOp(")") && !x.IsOp(",") && !At(t, i - 1).IsOp(".") && !At(t, i - 1).IsOp("(")) sb.Append(' ');
            switch (x.Kind)
            {
                case K.Raw: sb.Append(x.Text); break;
                case K.Num:
                    // A hex literal with an odd digit count is padded with a trailing zero, so 0x1
                    // becomes X'10', whereas SQL Server reads 0x1 as 0x01.
                    sb.Append(x.Text.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? "X'" + x.Text[2..] + (x.Text.Length % 2 == 1 ? "0" : "") + "'" : x.Text);
                    break;
                case K.Str:
                    if (DateCompared(t, i) is SqlType dt && Values.ParseDate(x.Text) != null) { sb.Append('\'').Append(Values.Norm(x.Text, dt)).Append('\''); break; }
                    sb.Append('\'').Append(x.Text.Replace("'", "''")).Append('\'');
                    if (!collateNext) sb.Append(" COLLATE TSQL");
                    break;
                case K.QId: sb.Append(Quote(x.Text)); break;
                case K.Var:
                    switch (x.Text.ToUpperInvariant())
                    {
                        case "@@ROWCOUNT": sb.Append(s.RowCount); break;
                        case "@@IDENTITY": sb.Append("last_insert_rowid()"); break;
                        // @@TRANCOUNT is only ever 0 or 1 here, while SQL Server counts each
                        // nested BEGIN TRANSACTION.
                        case "@@TRANCOUNT": sb.Append(s.InTran ? 1 : 0); break;
                        case "@@SPID": sb.Append(s.Spid); break;
                        case "@@VERSION": sb.Append("'Microsoft SQL Server (B2BPanel stand-in on SQLite)'"); break;
                        default:
                            if (!s.Vars.ContainsKey(x.Text)) throw new TsqlError(137, $"Must declare the scalar variable \"{x.Text}\".", 15);
                            Params.Add(x.Text);
                            sb.Append(x.Text);
                            if (!collateNext && IsStringVar(x)) sb.Append(" COLLATE TSQL");
                            break;
                    }
                    break;
                case K.Op:
                    if (x.IsOp("(")) { parens.Push(StringFuncs.Contains(At(t, i - 1).Text) && At(t, i - 1).Kind != K.QId); sb.Append('('); }
                    else if (x.IsOp(")")) { sb.Append(')'); if (parens.Count > 0 && parens.Pop() && !collateNext) sb.Append(" COLLATE TSQL"); }
                    else if (x.IsOp("+") && (StringOperand(t, i - 1, -1) || StringOperand(t, i + 1, 1))) sb.Append("||");
                    else sb.Append(x.Text switch { "!<" => ">=", "!>" => "<=", _ => x.Text });
                    break;
                case K.Id:
                    // Collation names are reduced to three. Any _CI_AI name becomes TSQL_AI, any
                    // name containing _CS_ or BIN becomes BINARY, and all others become TSQL. SQL
                    // Server's distinctions between languages, and between case and accent
                    // sensitivity beyond these, are not kept.
                    if (At(t, i - 1).Is("COLLATE"))
                        sb.Append(x.Text.Contains("_CI_AI", StringComparison.OrdinalIgnoreCase) ? "TSQL_AI" : x.Text.Contains("_CS_") || x.Text.Contains("BIN") ? "BINARY" : "TSQL");
                    else if (At(t, i + 1).IsOp("(") && !At(t, i - 1).IsAny("INTO", "TABLE", "FROM", "JOIN")) sb.Append(Funcs.TryGetValue(x.Text, out var fn) ? fn : x.Text);
                    else if (x.Is("CURRENT_TIMESTAMP")) sb.Append("tsql_getdate()");
                    else if (Keywords.Contains(x.Text)) sb.Append(x.Text.ToUpperInvariant());
                    else sb.Append(Quote(x.Text));
                    break;
            }
        }
        return sb.ToString();
    }

    // ---- CREATE TABLE: the SQLite table (declared T-SQL types kept) and triggers that store dates/decimals as SQL Server would ----
    public List<string> CreateTable()
    {
        int open = T.FindIndex(x => x.IsOp("("));
        if (open < 3) throw Syntax(At(T, 2));
        string table = T[open - 1].Text;
        if (s.Table(table) != null) throw new TsqlError(2714, $"There is already an object named '{table}' in the database.");
        var defs = new List<string>();
        var norm = new List<(string col, SqlType type)>();
        string identity = null;
        long seed = 1;
        foreach (var d in SplitCommas(T.GetRange(open + 1, Match(T, open) - open - 1)))
        {
            if (d.Count == 0) throw Syntax(T[open]);
            // Table-level FOREIGN KEY, CHECK and INDEX entries, and CONSTRAINT entries that are
            // neither PRIMARY KEY nor UNIQUE, are dropped without effect, while SQL Server creates
            // and enforces them.
            if (d[0].IsAny("CONSTRAINT", "PRIMARY", "UNIQUE", "FOREIGN", "CHECK", "INDEX"))
            {
                int p = d.FindIndex(x => x.IsOp("("));
                bool pk = d.Any(x => x.Is("PRIMARY")), uq = d.Any(x => x.Is("UNIQUE"));
                if (p < 0 || !(pk || uq)) continue;
                var cols = SplitCommas(d.GetRange(p + 1, Match(d, p) - p - 1)).Select(c => c[0].Text).ToList();
                if (pk && cols.Count == 1 && cols[0].Equals(identity, StringComparison.OrdinalIgnoreCase)) continue;
                defs.Add((pk ? "PRIMARY KEY (" : "UNIQUE (") + string.Join(", ", cols.Select(Quote)) + ")");
                continue;
            }
            string col = d[0].Text;
            int i = 2;
            if (At(d, 2).IsOp("(")) i = Match(d, 2) + 1;
            var type = SqlType.Parse(TypeText(d.GetRange(1, i - 1)));
            var sb = new StringBuilder(Quote(col));
            bool isIdentity = false;
            var rest = new StringBuilder();
            string collate = type.IsChar ? " COLLATE TSQL" : "";
            // Column options other than IDENTITY, NOT NULL, PRIMARY KEY, UNIQUE, CONSTRAINT names,
            // COLLATE and DEFAULT are passed over token by token. A column-level CHECK or
            // REFERENCES therefore has no effect here, unlike in SQL Server.
            for (; i < d.Count; i++)
            {
                var x = d[i];
                if (x.Is("IDENTITY"))
                {
                    isIdentity = true;
                    // Only the identity seed is read. The increment in IDENTITY(seed, increment)
                    // has no effect here, whereas SQL Server steps identity values by it.
                    if (At(d, i + 1).IsOp("(")) { seed = long.Parse(d[i + 2].Text); i = Match(d, i + 1); }
                }
                else if (x.Is("NOT") && At(d, i + 1).Is("NULL")) { rest.Append(" NOT NULL"); i++; }
                else if (x.Is("PRIMARY") && At(d, i + 1).Is("KEY")) { rest.Append(" PRIMARY KEY"); i++; }
                else if (x.Is("UNIQUE")) rest.Append(" UNIQUE");
                else if (x.Is("CONSTRAINT")) i++;
                else if (x.Is("COLLATE")) collate = " COLLATE " + (At(d, ++i).Text.Contains("_CI_AI", StringComparison.OrdinalIgnoreCase) ? "TSQL_AI" : At(d, i).Text.Contains("_CS_") ? "BINARY" : "TSQL");
                else if (x.Is("DEFAULT"))
                {
                    int e = At(d, i + 1).IsOp("(") ? Match(d, i + 1) : At(d, i + 2).IsOp("(") ? Match(d, i + 2) : i + 1;
                    rest.Append(" DEFAULT (").Append(Emit(d.GetRange(i + 1, e - i))).Append(')');
                    i = e;
                }
            }
            // An identity column always becomes the SQLite INTEGER PRIMARY KEY, and a table-level
            // PRIMARY KEY naming only that column is skipped. In SQL Server, IDENTITY does not by
            // itself make a column the key.
            if (isIdentity) { identity = col; sb.Append(" INTEGER PRIMARY KEY AUTOINCREMENT NOT NULL"); }
            else sb.Append(' ').Append(type.Decl).Append(rest).Append(collate);
            defs.Add(sb.ToString());
            if (type.IsDate || type.IsDecimal || type.Base == "bit" || (type.IsChar && type.Len > 0)) norm.Add((col, type));
        }
        string q = Quote(table);
        var sql = new List<string> { $"CREATE TABLE {q} ({string.Join(", ", defs)})" };
        if (identity != null && seed != 1) sql.Add($"INSERT INTO sqlite_sequence (name, seq) VALUES ('{table.Replace("'", "''")}', {seed - 1})");
        if (norm.Count > 0)
        {
            string set = string.Join(", ", norm.Select(n => $"{Quote(n.col)} = tsql_norm({Quote(n.col)}, '{n.type.Decl}')"));
            string body = $"BEGIN UPDATE {q} SET {set} WHERE rowid = NEW.rowid; END";
            sql.Add($"CREATE TRIGGER {Quote(table + "__norm_i")} AFTER INSERT ON {q} {body}");
            sql.Add($"CREATE TRIGGER {Quote(table + "__norm_u")} AFTER UPDATE OF {string.Join(", ", norm.Select(n => Quote(n.col)))} ON {q} {body}");
        }
        return sql;
    }
}
