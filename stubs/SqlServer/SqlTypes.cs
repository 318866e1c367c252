// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: T-SQL types and how values
// are stored in SQLite (dates as ISO text, decimals/bits as numbers), the case-insensitive
// collation, LIKE, and the T-SQL functions registered on every SQLite connection.
using System.Globalization;
using System.Text.Json;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;

namespace SqlServerStandIn;

sealed class TsqlError : Exception
{
    public readonly int Number, Class;
    public TsqlError(int number, string message, int cls = 16) : base(message) { Number = number; Class = cls; }
}

// A T-SQL type as declared, e.g. nvarchar(100) (length -1 = max), decimal(18,2), datetime.
sealed record SqlType(string Base, int Len = 0, int Scale = 0)
{
    public static readonly SqlType Int = new("int"), BigInt = new("bigint"), Bit = new("bit"),
        DateTime = new("datetime"), NVarChar = new("nvarchar", 4000), Null = new("null");
    static readonly string[] Chars = { "nvarchar", "varchar", "nchar", "char", "ntext", "text", "sysname", "uniqueidentifier", "xml", "time" };
    public bool IsChar => Chars.Contains(Base);
    public bool IsInt => Base is "int" or "bigint" or "smallint" or "tinyint";
    public bool IsDecimal => Base is "decimal" or "numeric" or "money" or "smallmoney";
    public bool IsDate => Base is "datetime" or "smalldatetime" or "datetime2" or "date" or "datetimeoffset";
    public bool IsBinary => Base is "varbinary" or "binary" or "image";
    public bool IsNumeric => IsInt || IsDecimal || Base is "float" or "real" or "bit";

    public static SqlType Parse(string s)
    {
        var m = Regex.Match(s.Trim(), @"^\s*([A-Za-z_0-9]+)\s*(?:\(\s*(-?\d+|max)\s*(?:,\s*(\d+)\s*)?\))?", RegexOptions.IgnoreCase);
        if (!m.Success) return NVarChar;
        string b = m.Groups[1].Value.ToLowerInvariant();
        if (b is "integer") b = "int";
        if (b == "sysname") return new("nvarchar", 128);
        string a = m.Groups[2].Value;
        int len = a == "" ? -2 : a.Equals("max", StringComparison.OrdinalIgnoreCase) ? -1 : int.Parse(a);
        int sc = m.Groups[3].Success ? int.Parse(m.Groups[3].Value) : 0;
        var t = new SqlType(b, len, sc);
        // money and smallmoney both become decimal(19,4), so their type is reported as decimal,
        // not money.
        if (t.IsDecimal) return b.EndsWith("money") ? new("decimal", 19, 4) : new("decimal", len < 1 ? 18 : len, sc);
        // text, ntext and xml all become nvarchar(max). uniqueidentifier and time become
        // nvarchar(40). Columns and variables of these types therefore hold and report plain
        // strings.
        if (b is "ntext" or "text" or "xml") return new("nvarchar", -1);
        if (b is "uniqueidentifier" or "time") return new("nvarchar", 40);
        if (t.IsChar || t.IsBinary) return t with { Len = len == -2 ? (b.StartsWith("var") || b.StartsWith("nvar") ? 4000 : 1) : len };
        return t with { Len = 0 };
    }
    // The declaration written into SQLite's CREATE TABLE (max written as -1: SQLite wants a number).
    public string Decl => IsChar || IsBinary ? $"{Base}({Len})" : IsDecimal ? $"{Base}({Len},{Scale})" : Base;
    public override string ToString() => Decl;
}

static class Values
{
    const string DateFmt = "yyyy-MM-dd HH:mm:ss.fffffff";
    static readonly string[] DateFormats = { "yyyyMMdd", "yyyyMMdd HH:mm:ss", "yyyy-MM-dd'T'HH:mm:ss.FFFFFFF", "dd.MM.yyyy", "dd.MM.yyyy HH:mm:ss" };
    public static readonly CultureInfo Inv = CultureInfo.InvariantCulture;

    public static string FormatDate(DateTime d) => d.ToString(DateFmt, Inv);

    // SQL Server's datetime keeps 1/300 s; the client shows that rounded to whole milliseconds.
    public static DateTime RoundDatetime(DateTime d)
    {
        long ms = (long)Math.Round((d.TimeOfDay.Ticks % TimeSpan.TicksPerDay) / 10000.0 * 0.3, MidpointRounding.AwayFromZero);
        return d.Date.AddTicks((long)Math.Round(ms / 0.3, MidpointRounding.AwayFromZero) * TimeSpan.TicksPerMillisecond);
    }

    public static DateTime? ParseDate(object v)
    {
        if (v is DateTime dt) return dt;
        if (v is not string s) return null;
        s = s.Trim();
        if (DateTime.TryParseExact(s, DateFormats, Inv, DateTimeStyles.None, out dt)) return dt;
        if (DateTime.TryParse(s, Inv, DateTimeStyles.None, out dt)) return dt;
        return null;
    }

    static string Show(object v) => v is double d ? d.ToString("R", Inv) : Convert.ToString(v, Inv);

    // Converts a value to how a column/variable of type t stores it in SQLite (long, double,
    // string, byte[] or null); throws SQL Server's conversion error, or gives null for TRY_CONVERT.
    public static object Norm(object v, SqlType t, bool tryOnly = false, bool strict = false)
    {
        if (v is null or DBNull) return null;
        if (v is bool b) v = b ? 1L : 0L;
        // Decimal values are kept as double here and in ToSqlite. This means digits beyond double
        // precision are lost, whereas SQL Server's decimal is exact up to 38 digits.
        if (v is decimal m) v = (double)m;
        if (v is int or short or byte) v = Convert.ToInt64(v);
        if (v is DateTime dtv) v = FormatDate(dtv);
        try
        {
            if (t.IsChar)
            {
                string str = v is byte[] ? null : Show(v);
                if (str == null || t.Len <= 0 || str.TrimEnd(' ').Length <= t.Len) return str;
                if (strict) throw new TsqlError(8152, "String or binary data would be truncated.");
                return str[..t.Len];
            }
            if (t.IsBinary) return v is string bs ? System.Text.Encoding.Unicode.GetBytes(bs) : v;
            if (t.IsDate)
            {
                var d = ParseDate(v) ?? throw new TsqlError(241, "Conversion failed when converting date and/or time from character string.");
                if (t.Base is "datetime" or "smalldatetime") d = RoundDatetime(d);
                if (t.Base == "date") d = d.Date;
                return FormatDate(d);
            }
            if (t.Base == "bit")
            {
                if (v is string bt && bool.TryParse(bt.Trim(), out var bb)) return bb ? 1L : 0L;
                return Convert.ToDouble(v is string ? ((string)v).Trim() : v, Inv) != 0 ? 1L : 0L;
            }
            if (t.IsInt)
            {
                long l = v is double dv ? (long)Math.Truncate(dv) : v is string sv ? long.Parse(sv.Trim(), NumberStyles.AllowLeadingSign, Inv) : Convert.ToInt64(v, Inv);
                long max = t.Base switch { "int" => int.MaxValue, "smallint" => short.MaxValue, "tinyint" => 255, _ => long.MaxValue };
                if (l > max || l < (t.Base == "tinyint" ? 0 : -max - 1)) throw new TsqlError(8115, $"Arithmetic overflow error converting expression to data type {t.Base}.");
                return l;
            }
            if (t.IsDecimal || t.Base is "float" or "real")
            {
                double d = v is string ds ? double.Parse(ds.Trim(), NumberStyles.Float, Inv) : Convert.ToDouble(v, Inv);
                if (!t.IsDecimal) return d;
                d = Math.Round(d, t.Scale, MidpointRounding.AwayFromZero);
                return t.Scale == 0 ? (object)(long)d : d;
            }
            return v;
        }
        catch (Exception e) when (e is FormatException or InvalidCastException or OverflowException or TsqlError)
        {
            if (tryOnly) return null;
            if (e is TsqlError) throw;
            if (t.IsDecimal) throw new TsqlError(8114, $"Error converting data type nvarchar to numeric.");
            throw new TsqlError(245, $"Conversion failed when converting the nvarchar value '{Show(v)}' to data type {t.Base}.");
        }
    }

    // How a stored SQLite value is handed to the client for a result column of type t.
    public static object ToClient(object v, SqlType t)
    {
        v = Norm(v, t);
        if (v == null) return null;
        if (t.IsDate) return System.DateTime.ParseExact((string)v, DateFmt, Inv);
        if (t.Base == "bit") return (long)v != 0;
        if (t.IsDecimal) return Math.Round(Convert.ToDecimal(v, Inv), t.Scale);
        return v;
    }

    // Value bound as a SQLite parameter.
    public static object ToSqlite(object v) => v switch
    {
        null or DBNull => null,
        bool b => b ? 1L : 0L,
        decimal m => (double)m,
        DateTime d => FormatDate(d),
        Guid g => g.ToString(),
        int or short or byte => Convert.ToInt64(v),
        float f => (double)f,
        _ => v,
    };

    // ---- text comparison as SQL Server's case-insensitive default collations do ----
    static readonly CompareInfo Ci = CultureInfo.InvariantCulture.CompareInfo;
    static string Turk(string s) => s.Replace('İ', 'I').Replace('ı', 'i');
    static string Fold(string s) => Turk(s.TrimEnd(' '));
    public static int Compare(string a, string b, bool ignoreAccents) =>
        Ci.Compare(Fold(a), Fold(b), CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth
                                     | (ignoreAccents ? CompareOptions.IgnoreNonSpace : 0));

    static readonly Dictionary<string, Regex> LikeCache = new();
    public static bool Like(string value, string pattern, char? escape)
    {
        Regex re;
        string key = pattern + "\0" + escape;
        lock (LikeCache)
            if (!LikeCache.TryGetValue(key, out re))
            {
                var sb = new System.Text.StringBuilder("^");
                pattern = Turk(pattern);
                for (int i = 0; i < pattern.Length; i++)
                {
                    char c = pattern[i];
                    if (escape == c && i + 1 < pattern.Length) sb.Append(Regex.Escape(pattern[++i].ToString()));
                    else if (c == '%') sb.Append(".*");
                    else if (c == '_') sb.Append('.');
                    else if (c == '[' && pattern.IndexOf(']', i + 1) > i)
                    {
                        int e = pattern.IndexOf(']', i + 1);
                        string set = pattern.Substring(i + 1, e - i - 1);
                        sb.Append('[').Append(set.StartsWith('^') ? "^" + set[1..].Replace("\\", "\\\\") : set.Replace("\\", "\\\\")).Append(']');
                        i = e;
                    }
                    else sb.Append(Regex.Escape(c.ToString()));
                }
                re = LikeCache[key] = new Regex(sb.Append('$').ToString(), RegexOptions.IgnoreCase | RegexOptions.CultureInvariant | RegexOptions.Singleline);
            }
        return re.IsMatch(Turk(value));
    }

    static object Json(string json, string path)
    {
        try
        {
            var e = JsonDocument.Parse(json).RootElement;
            foreach (Match m in Regex.Matches(path.Trim().TrimStart('$'), @"\.(?:""([^""]*)""|([^.\[]+))|\[(\d+)\]"))
            {
                if (m.Groups[3].Success)
                {
                    if (e.ValueKind != JsonValueKind.Array || e.GetArrayLength() <= int.Parse(m.Groups[3].Value)) return null;
                    e = e[int.Parse(m.Groups[3].Value)];
                }
                else if (e.ValueKind != JsonValueKind.Object || !e.TryGetProperty(m.Groups[1].Success ? m.Groups[1].Value : m.Groups[2].Value, out e)) return null;
            }
            return e.ValueKind switch
            {
                JsonValueKind.String => e.GetString(),
                JsonValueKind.Number or JsonValueKind.True or JsonValueKind.False => e.GetRawText(),
                _ => null,
            };
        }
        catch (JsonException) { throw new TsqlError(13609, "JSON text is not properly formatted. Unexpected character is found at position 0."); }
    }

    static bool IsJson(string s)
    {
        try { var k = JsonDocument.Parse(s).RootElement.ValueKind; return k is JsonValueKind.Object or JsonValueKind.Array; }
        catch (JsonException) { return false; }
    }

    static string Str(object v) => v is null or DBNull ? null : Show(v);

    // Registers the collations and T-SQL functions the translated SQL calls.
    public static void Register(SqliteConnection c, Session s)
    {
        c.CreateCollation("TSQL", (a, b) => Compare(a, b, false));
        c.CreateCollation("TSQL_AI", (a, b) => Compare(a, b, true));
        void F(string name, int args, Func<object[], object> f)
        {
            object Call(params object[] a)
            {
                try { return f(a.Select(x => x is DBNull ? null : x).ToArray()) ?? DBNull.Value; }
                catch (TsqlError e) { s.PendingError = e; throw; }
            }
            switch (args) // fixed arities, so that like/lower/upper replace SQLite's built-ins
            {
                case 0: c.CreateFunction<object>(name, () => Call()); break;
                case 1: c.CreateFunction<object, object>(name, x => Call(x)); break;
                case 2: c.CreateFunction<object, object, object>(name, (x, y) => Call(x, y)); break;
                default: c.CreateFunction<object, object, object, object>(name, (x, y, z) => Call(x, y, z)); break;
            }
        }
        foreach (int n in new[] { 2, 3 })
            F("like", n, a => a[0] == null || a[1] == null ? null : Like(Str(a[1]), Str(a[0]), n == 3 ? Str(a[2])?[0] : null) ? 1L : 0L);
        F("lower", 1, a => Str(a[0])?.ToLowerInvariant());
        F("upper", 1, a => Str(a[0])?.ToUpperInvariant());
        F("tsql_norm", 2, a => Norm(a[0], SqlType.Parse((string)a[1]), strict: true));
        F("tsql_convert", 2, a => Norm(a[1], SqlType.Parse((string)a[0])));
        F("tsql_try_convert", 2, a => Norm(a[1], SqlType.Parse((string)a[0]), true));
        F("tsql_getdate", 0, a => FormatDate(RoundDatetime(System.DateTime.Now)));
        F("tsql_sysdatetime", 0, a => FormatDate(System.DateTime.Now));
        F("tsql_len", 1, a => Str(a[0]) is string x ? (long)x.TrimEnd(' ').Length : null);
        F("tsql_left", 2, a => Str(a[0]) is string x ? x[..Math.Min(x.Length, Convert.ToInt32(a[1]))] : null);
        F("tsql_right", 2, a => Str(a[0]) is string x ? x[Math.Max(0, x.Length - Convert.ToInt32(a[1]))..] : null);
        foreach (int n in new[] { 2, 3 })
        F("tsql_charindex", n, a =>
        {
            if (a[0] == null || a[1] == null) return null;
            string find = Fold(Str(a[0])), within = Str(a[1]);
            int start = Math.Max(0, Convert.ToInt32(a.Length > 2 ? a[2] ?? 1L : 1L) - 1);
            if (find.Length == 0 || start > within.Length) return 0L;
            return (long)Ci.IndexOf(Turk(within), find, start, CompareOptions.IgnoreCase) + 1;
        });
        F("tsql_json_value", 2, a => a[0] == null || a[1] == null ? null : Json(Str(a[0]), Str(a[1])));
        F("tsql_isjson", 1, a => a[0] == null ? null : IsJson(Str(a[0])) ? 1L : 0L);
        F("tsql_col_length", 2, a =>
        {
            var col = s.Column(Str(a[0]), Str(a[1]));
            if (col == null) return null;
            var t = col.Type;
            return t.IsChar || t.IsBinary ? (t.Len < 0 ? -1L : t.Base.StartsWith('n') ? 2L * t.Len : t.Len)
                : t.IsDecimal ? (t.Len <= 9 ? 5L : t.Len <= 19 ? 9L : t.Len <= 28 ? 13L : 17L)
                : t.Base switch { "bigint" or "datetime" or "float" or "datetime2" => 8L, "smallint" => 2L, "tinyint" or "bit" => 1L, "date" => 3L, _ => 4L };
        });
        // This OBJECT_ID returns a hash of the upper-cased name, not a catalog id. It also finds
        // only tables, whereas SQL Server resolves any schema object.
        F("tsql_object_id", 1, a => Str(a[0]) is string n && s.Table(n) != null ? (long)(uint)n.ToUpperInvariant().GetHashCode() % 2000000000 : null);
        // Here HAS_DBACCESS gives 1 whenever the database file exists, with no permission check,
        // and 0 for an unknown name. SQL Server checks the caller's access and returns NULL for a
        // name that is not valid.
        F("tsql_has_dbaccess", 1, a => Str(a[0]) is string n ? (s.Server.DbFile(n) != null ? 1L : 0L) : null);
        F("tsql_db_name", 0, a => s.Database);
        F("tsql_newid", 0, a => Guid.NewGuid().ToString().ToUpperInvariant());
    }
}
