// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: the T-SQL tokenizer and the
// splitting of a batch into statements and IF/ELSE/BEGIN…END blocks.
using System.Text;

namespace SqlServerStandIn;

enum K { Id, QId, Var, Num, Str, Op, Raw }

sealed class Tok
{
    public readonly K Kind;
    public readonly string Text;
    public Tok(K kind, string text) { Kind = kind; Text = text; }
    public bool Is(string kw) => Kind == K.Id && string.Equals(Text, kw, StringComparison.OrdinalIgnoreCase);
    public bool IsAny(params string[] kws) => kws.Any(Is);
    public bool IsOp(string o) => Kind == K.Op && Text == o;
    public bool IsName => Kind == K.Id || Kind == K.QId;
    public override string ToString() => Kind == K.Str ? "'" + Text + "'" : Text;
}

static class Lexer
{
    public static List<Tok> Lex(string s)
    {
        var r = new List<Tok>();
        int i = 0, n = s.Length;
        while (i < n)
        {
            char c = s[i];
            if (char.IsWhiteSpace(c)) { i++; continue; }
            if (c == '-' && i + 1 < n && s[i + 1] == '-') { while (i < n && s[i] != '\n') i++; continue; }
            if (c == '/' && i + 1 < n && s[i + 1] == '*')
            {
                int depth = 0;
                do
                {
                    if (s.AsSpan(i).StartsWith("/*")) { depth++; i += 2; }
                    else if (s.AsSpan(i).StartsWith("*/")) { depth--; i += 2; }
                    else i++;
                } while (depth > 0 && i < n);
                continue;
            }
            if ((c == 'N' || c == 'n') && i + 1 < n && s[i + 1] == '\'') { i++; c = '\''; }
            if (c == '\'') { r.Add(new Tok(K.Str, Quoted(s, ref i, '\''))); continue; }
            if (c == '[') { r.Add(new Tok(K.QId, Quoted(s, ref i, ']'))); continue; }
            // Double-quoted text is always read as an identifier here, whereas SQL Server reads it
            // as a string literal when QUOTED_IDENTIFIER is OFF.
            if (c == '"') { r.Add(new Tok(K.QId, Quoted(s, ref i, '"'))); continue; }
            int st = i;
            if (c == '@')
            {
                i++;
                while (i < n && (char.IsLetterOrDigit(s[i]) || "_@#$".Contains(s[i]))) i++;
                r.Add(new Tok(K.Var, s[st..i]));
                continue;
            }
            if (char.IsDigit(c) || (c == '.' && i + 1 < n && char.IsDigit(s[i + 1])))
            {
                if (c == '0' && i + 1 < n && (s[i + 1] == 'x' || s[i + 1] == 'X'))
                {
                    i += 2;
                    while (i < n && Uri.IsHexDigit(s[i])) i++;
                }
                else
                {
                    while (i < n && (char.IsDigit(s[i]) || s[i] == '.')) i++;
                    if (i < n && (s[i] == 'e' || s[i] == 'E')) { i++; if (i < n && (s[i] == '+' || s[i] == '-')) i++; while (i < n && char.IsDigit(s[i])) i++; }
                }
                r.Add(new Tok(K.Num, s[st..i]));
                continue;
            }
            if (char.IsLetter(c) || c == '_' || c == '#')
            {
                while (i < n && (char.IsLetterOrDigit(s[i]) || "_@#$".Contains(s[i]))) i++;
                r.Add(new Tok(K.Id, s[st..i]));
                continue;
            }
            string two = i + 1 < n ? s.Substring(i, 2) : "";
            // T-SQL's compound operators %=, &=, ^= and |= are not in this list, so here they come
            // out as two one-character tokens.
            if (two is "<=" or ">=" or "<>" or "!=" or "!<" or "!>" or "+=" or "-=" or "*=" or "/=")
            { r.Add(new Tok(K.Op, two)); i += 2; continue; }
            r.Add(new Tok(K.Op, c.ToString()));
            i++;
        }
        return r;
    }

    static string Quoted(string s, ref int i, char close)
    {
        var sb = new StringBuilder();
        i++;
        while (true)
        {
            if (i >= s.Length) throw new TsqlError(105, $"Unclosed quotation mark after the character string '{sb}'.");
            if (s[i] == close)
            {
                if (i + 1 < s.Length && s[i + 1] == close) { sb.Append(close); i += 2; continue; }
                i++;
                return sb.ToString();
            }
            sb.Append(s[i++]);
        }
    }
}

// A parsed batch: simple statements (token lists), IF/ELSE and BEGIN…END blocks.
abstract class Stmt { }
sealed class Simple : Stmt { public List<Tok> T; }
sealed class Block : Stmt { public List<Stmt> Body = new(); }
sealed class IfStmt : Stmt { public List<Tok> Cond; public Stmt Then, Else; }

sealed class BatchParser
{
    /// <summary>
    /// Only these words end a statement that has no semicolon. SQL Server also starts a new
    /// statement at words such as RAISERROR or WAITFOR, which here stay in the tokens of the
    /// statement before them.
    /// </summary>
    static readonly string[] Starters =
    {
        "SELECT", "INSERT", "UPDATE", "DELETE", "DECLARE", "SET", "IF", "ELSE", "END", "BEGIN", "WHILE",
        "CREATE", "DROP", "ALTER", "PRINT", "RETURN", "EXEC", "EXECUTE", "TRUNCATE", "WITH", "COMMIT",
        "ROLLBACK", "USE", "MERGE",
    };
    readonly List<Tok> t;
    int p;
    BatchParser(List<Tok> toks) { t = toks; }

    public static List<Stmt> Parse(List<Tok> toks)
    {
        var bp = new BatchParser(toks);
        var list = new List<Stmt>();
        while (true)
        {
            bp.SkipSemis();
            if (bp.p >= toks.Count) return list;
            list.Add(bp.One());
        }
    }

    void SkipSemis() { while (p < t.Count && t[p].IsOp(";")) p++; }
    Tok At(int i) => i < t.Count ? t[i] : new Tok(K.Raw, "");
    static TsqlError Near(Tok x) => new(102, $"Incorrect syntax near '{x?.Text}'.");

    Stmt One()
    {
        SkipSemis();
        if (p >= t.Count) throw new TsqlError(102, "Incorrect syntax near the end of the batch.");
        var x = t[p];
        if (x.Is("BEGIN") && !At(p + 1).IsAny("TRAN", "TRANSACTION"))
        {
            p++;
            var b = new Block();
            while (true)
            {
                SkipSemis();
                if (p >= t.Count) throw new TsqlError(102, "Incorrect syntax near 'BEGIN'.");
                if (t[p].Is("END")) { p++; return b; }
                b.Body.Add(One());
            }
        }
        if (x.Is("IF"))
        {
            int s = ++p;
            p = ScanEnd(s, true);
            if (p == s) throw Near(x);
            var st = new IfStmt { Cond = t.GetRange(s, p - s), Then = One() };
            SkipSemis();
            if (p < t.Count && t[p].Is("ELSE")) { p++; st.Else = One(); }
            return st;
        }
        if (x.IsAny("ELSE", "END")) throw Near(x);
        int start = p;
        p = ScanEnd(start + 1, false);
        return new Simple { T = t.GetRange(start, p - start) };
    }

    // Where the statement (or IF condition) starting before i ends: at ';' or the first keyword
    // at nesting depth 0 that starts another statement.
    int ScanEnd(int i, bool cond)
    {
        string verb = cond ? "IF" : t[i - 1].Text.ToUpperInvariant(), main = verb == "WITH" ? null : verb;
        bool seenSet = false, seenSelect = false, seenValues = false;
        int depth = 0, cases = 0;
        for (; i < t.Count; i++)
        {
            var x = t[i];
            if (x.IsOp("(")) { depth++; continue; }
            if (x.IsOp(")")) { depth--; continue; }
            if (depth > 0) continue;
            if (x.IsOp(";")) return i;
            if (x.Is("CASE")) { cases++; continue; }
            if (x.Is("END") && cases > 0) { cases--; continue; }
            if (cases > 0 || x.Kind != K.Id) continue;
            if (x.Is("VALUES")) seenValues = true;
            if (!Starters.Any(x.Is)) continue;
            string u = x.Text.ToUpperInvariant();
            if (u == "SELECT" && t[i - 1].IsAny("UNION", "ALL", "EXCEPT", "INTERSECT")) continue;
            if (u == "WITH" && At(i + 1).IsOp("(")) continue;            // table hint
            if (cond) return i;
            if (main == null && u is "SELECT" or "INSERT" or "UPDATE" or "DELETE" or "MERGE") { main = u; continue; }
            if (u == "SELECT" && main == "INSERT" && !seenSelect && !seenValues) { seenSelect = true; continue; }
            if (u == "SET" && main == "UPDATE" && !seenSet) { seenSet = true; continue; }
            return i;
        }
        return i;
    }
}
