// Stand-in for SQL Server used for running and testing B2BPanel: speaks just the TDS and T-SQL
// the program uses and hands storage/queries to SQLite. This file: TDS 7.4 token writing
// (ENVCHANGE, LOGINACK, COLMETADATA, ROW, DONE…, ERROR) and reading of RPC parameter values.
using System.Text;

namespace SqlServerStandIn;

sealed record OutCol(string Name, SqlType Type);

sealed class TdsWriter
{
    public const byte DoneTok = 0xFD, DoneProc = 0xFE, DoneInProc = 0xFF;
    public const ushort DoneMore = 0x1, DoneError = 0x2, DoneCount = 0x10, DoneAttn = 0x20;
    // Turkish_CI_AS: LCID 0x041F with IgnoreCase, IgnoreKanaType and IgnoreWidth.
    public static readonly byte[] Collation = { 0x1F, 0x04, 0xD0, 0x00, 0x00 };
    readonly MemoryStream ms = new();
    int lastDone = -1;

    public void U8(int v) => ms.WriteByte((byte)v);
    public void U16(int v) { U8(v); U8(v >> 8); }
    public void I32(int v) { U16(v); U16(v >> 16); }
    public void I64(long v) { I32((int)v); I32((int)(v >> 32)); }
    public void Bytes(byte[] b) => ms.Write(b);
    void BVarchar(string s) { U8(s.Length); Bytes(Encoding.Unicode.GetBytes(s)); }
    public byte[] ToArray() => ms.ToArray();
    public int Length => (int)ms.Length;

    public void EnvChange(byte type, string nv, string ov)
    {
        U8(0xE3); U16(3 + 2 * (nv.Length + ov.Length)); U8(type); BVarchar(nv); BVarchar(ov);
    }

    public void EnvChangeBytes(byte type, byte[] nv, byte[] ov)
    {
        U8(0xE3); U16(3 + nv.Length + ov.Length); U8(type); U8(nv.Length); Bytes(nv); U8(ov.Length); Bytes(ov);
    }

    public void LoginAck()
    {
        const string prog = "Microsoft SQL Server";
        U8(0xAD); U16(1 + 4 + 1 + 2 * prog.Length + 4);
        U8(1); Bytes(new byte[] { 0x74, 0x00, 0x00, 0x04 }); BVarchar(prog); Bytes(new byte[] { 15, 0, 0x07, 0xD0 });
    }

    public void Error(int number, int cls, string msg)
    {
        string server = "B2BPANEL-STANDIN";
        if (msg.Length > 4000) msg = msg[..4000];
        U8(0xAA); U16(4 + 1 + 1 + 2 + 2 * msg.Length + 1 + 2 * server.Length + 1 + 4);
        I32(number); U8(1); U8(cls); U16(msg.Length); Bytes(Encoding.Unicode.GetBytes(msg)); BVarchar(server); U8(0); I32(1);
    }

    public void ReturnStatus(int v) { U8(0x79); I32(v); }

    public void Done(byte token, ushort status, ushort cmd, long count)
    {
        lastDone = (int)ms.Length;
        U8(token); U16(status); U16(cmd); I64(count);
    }

    // Clears DONE_MORE on the last DONE written, making it the batch's final token (false: there is none).
    public bool EndLastDone()
    {
        if (lastDone < 0) return false;
        var buf = ms.GetBuffer();
        buf[lastDone + 1] &= unchecked((byte)~DoneMore);
        buf[lastDone] = DoneTok;
        return true;
    }

    static bool Plp(SqlType t) => t.Len < 0 || t.Len > (t.IsBinary ? 8000 : 4000);

    public void ColMetadata(List<OutCol> cols)
    {
        U8(0x81); U16(cols.Count);
        foreach (var c in cols)
        {
            // Every column is flagged nullable whatever the table declares; SQL Server reports
            // each column's real nullability.
            I32(0); U16(0x0001 | 0x0008);  // user type; flags: nullable, updatable-unknown
            var t = c.Type;
            // This mapping is coarser than SQL Server's. Decimal always takes 17 bytes whatever
            // its precision, and real goes out as an 8-byte float. Smalldatetime goes out as an
            // 8-byte datetime. Datetime2 and datetimeoffset both go out as datetime2 at scale 7,
            // without an offset. Every character column goes out as nvarchar with the fixed
            // Turkish_CI_AS collation. SQL Server sizes each type by its precision or scale, sends
            // varchar as varchar and uses each column's own collation.
            if (t.IsInt) { U8(0x26); U8(IntSize(t)); }
            else if (t.Base == "bit") { U8(0x68); U8(1); }
            else if (t.IsDecimal) { U8(0x6A); U8(17); U8(Math.Clamp(t.Len, 1, 38)); U8(t.Scale); }
            else if (t.Base is "float" or "real") { U8(0x6D); U8(8); }
            else if (t.Base is "datetime" or "smalldatetime") { U8(0x6F); U8(8); }
            else if (t.Base is "datetime2" or "datetimeoffset") { U8(0x2A); U8(7); }
            else if (t.Base == "date") U8(0x28);
            else if (t.IsBinary) { U8(0xA5); U16(Plp(t) ? 0xFFFF : Math.Max(t.Len, 1)); }
            else { U8(0xE7); U16(Plp(t) ? 0xFFFF : Math.Max(t.Len, 1) * 2); Bytes(Collation); }
            BVarchar(c.Name);
        }
    }

    static int IntSize(SqlType t) => t.Base switch { "bigint" => 8, "smallint" => 2, "tinyint" => 1, _ => 4 };

    public void Row(List<OutCol> cols, object[] row)
    {
        U8(0xD1);
        for (int i = 0; i < cols.Count; i++)
        {
            var t = cols[i].Type;
            object v = Values.ToClient(row[i], t);
            if (t.IsChar || t.IsBinary)
            {
                byte[] b = v == null ? null : v as byte[] ?? Encoding.Unicode.GetBytes((string)v);
                if (Plp(t))
                {
                    if (b == null) { I64(-1); continue; }
                    I64(b.Length);
                    if (b.Length > 0) { I32(b.Length); Bytes(b); }
                    I32(0);
                }
                else if (b == null) U16(0xFFFF);
                else { U16(b.Length); Bytes(b); }
                continue;
            }
            if (v == null) { U8(0); continue; }
            if (t.IsInt)
            {
                long l = (long)v;
                int n = IntSize(t);
                U8(n);
                for (int k = 0; k < n; k++) U8((int)(l >> (8 * k)));
            }
            else if (t.Base == "bit") { U8(1); U8((bool)v ? 1 : 0); }
            else if (t.IsDecimal)
            {
                decimal m = (decimal)v;
                var bits = decimal.GetBits(Math.Abs(m) * Pow10(t.Scale) is var sc ? decimal.Truncate(sc) : 0);
                U8(17); U8(m >= 0 ? 1 : 0); I32(bits[0]); I32(bits[1]); I32(bits[2]); I32(0);
            }
            else if (t.Base is "float" or "real") { U8(8); Bytes(BitConverter.GetBytes(Convert.ToDouble(v))); }
            else
            {
                var d = (DateTime)v;
                int days = (d.Date - new DateTime(1900, 1, 1)).Days;
                if (t.Base is "datetime" or "smalldatetime")
                {
                    U8(8); I32(days); I32((int)Math.Round(d.TimeOfDay.Ticks / 10000.0 * 0.3, MidpointRounding.AwayFromZero));
                }
                else
                {
                    int date = (d.Date - DateTime.MinValue).Days;
                    if (t.Base != "date") { U8(8); long tk = d.TimeOfDay.Ticks; for (int k = 0; k < 5; k++) U8((int)(tk >> (8 * k))); }
                    else U8(3);
                    U8(date); U8(date >> 8); U8(date >> 16);
                }
            }
        }
    }

    static decimal Pow10(int n) { decimal r = 1; while (n-- > 0) r *= 10; return r; }
}

// Reads the values of an RPC request's parameters.
sealed class TdsReader
{
    readonly byte[] b;
    public int Pos;
    public TdsReader(byte[] data, int pos = 0) { b = data; Pos = pos; }
    public bool More => Pos < b.Length;
    public int U8() => b[Pos++];
    public int U16() { int v = b[Pos] | b[Pos + 1] << 8; Pos += 2; return v; }
    public int I32() { int v = BitConverter.ToInt32(b, Pos); Pos += 4; return v; }
    public long I64() { long v = BitConverter.ToInt64(b, Pos); Pos += 8; return v; }
    public byte[] Bytes(int n) { var r = b.AsSpan(Pos, n).ToArray(); Pos += n; return r; }
    public string BVarchar() => Encoding.Unicode.GetString(Bytes(2 * U8()));
    public string UsVarchar() => Encoding.Unicode.GetString(Bytes(2 * U16()));
    public void SkipAllHeaders() => Pos += BitConverter.ToInt32(b, Pos);

    byte[] ReadPlp()
    {
        long total = I64();
        if (total == -1) return null;
        var ms = new MemoryStream();
        for (int n; (n = I32()) != 0;) ms.Write(Bytes(n));
        return ms.ToArray();
    }

    static DateTime Time(DateTime date, long units, int scale)
    {
        for (int i = scale; i < 7; i++) units *= 10;
        return date.AddTicks(units);
    }

    long UInt(int n) { long v = 0; for (int i = 0; i < n; i++) v |= (long)U8() << (8 * i); return v; }

    // One parameter value: the T-SQL type it was sent as and its .NET value (null for NULL).
    public (SqlType type, object value) Value()
    {
        int ty = U8();
        switch (ty)
        {
            case 0x30: return (new SqlType("tinyint"), (long)U8());
            case 0x34: return (new SqlType("smallint"), (long)(short)U16());
            case 0x38: return (SqlType.Int, (long)I32());
            case 0x7F: return (SqlType.BigInt, I64());
            case 0x32: return (SqlType.Bit, U8() != 0);
            case 0x26:
            {
                int len = U8(), n = U8();
                var t = len switch { 8 => SqlType.BigInt, 2 => new SqlType("smallint"), 1 => new SqlType("tinyint"), _ => SqlType.Int };
                return (t, n switch { 0 => null, 1 => (long)U8(), 2 => (long)(short)U16(), 4 => (long)I32(), _ => I64() });
            }
            case 0x68: { U8(); int n = U8(); return (SqlType.Bit, n == 0 ? null : U8() != 0); }
            case 0x6A: case 0x6C:
            {
                U8(); int prec = U8(), scale = U8(), n = U8();
                var t = new SqlType("decimal", prec, scale);
                if (n == 0) return (t, null);
                bool pos = U8() == 1;
                var mag = Bytes(n - 1);
                var words = new int[4];
                for (int i = 0; i < Math.Min(mag.Length, 12); i++) words[i / 4] |= mag[i] << (8 * (i % 4));
                return (t, new decimal(words[0], words[1], words[2], !pos, (byte)scale));
            }
            case 0x6D: { U8(); int n = U8(); return (new SqlType("float"), n == 0 ? null : n == 4 ? (double)BitConverter.ToSingle(Bytes(4)) : BitConverter.ToDouble(Bytes(8))); }
            // Money and smallmoney parameters are taken as decimal(19,4), while SQL Server keeps
            // them as money or smallmoney.
            case 0x6E: { U8(); int n = U8(); return (new SqlType("decimal", 19, 4), n == 0 ? null : n == 4 ? I32() / 10000m : (((long)I32() << 32) | (uint)I32()) / 10000m); }
            case 0x6F:
            {
                U8(); int n = U8();
                if (n == 0) return (SqlType.DateTime, null);
                var d0 = new DateTime(1900, 1, 1);
                if (n == 4) { int days = U16(), mins = U16(); return (new SqlType("smalldatetime"), d0.AddDays(days).AddMinutes(mins)); }
                int dd = I32(); long t300 = (uint)I32();
                return (SqlType.DateTime, d0.AddDays(dd).AddMilliseconds(Math.Round(t300 / 0.3)));
            }
            case 0x28: { int n = U8(); return (new SqlType("date"), n == 0 ? null : DateTime.MinValue.AddDays(UInt(3))); }
            case 0x29: { int sc = U8(), n = U8(); return (new SqlType("time"), n == 0 ? null : Time(DateTime.MinValue, UInt(n), sc).TimeOfDay.ToString()); }
            case 0x2A: case 0x2B:
            {
                int sc = U8(), n = U8();
                var t = new SqlType("datetime2", 0, sc);
                if (n == 0) return (t, null);
                long units = UInt(n - (ty == 0x2B ? 5 : 3));
                var d = Time(DateTime.MinValue.AddDays(UInt(3)), units, sc);
                // For datetimeoffset the offset is added into the value and then dropped, and the
                // type is given as datetime2, whereas SQL Server keeps a datetimeoffset.
                if (ty == 0x2B) d = d.AddMinutes((short)U16());
                return (t, d);
            }
            case 0x24: { U8(); int n = U8(); return (new SqlType("uniqueidentifier"), n == 0 ? null : new Guid(Bytes(16)).ToString()); }
            case 0xE7: case 0xA7: case 0xEF: case 0xAF: case 0xA5: case 0xAD:
            {
                int max = U16();
                bool text = ty is not (0xA5 or 0xAD), wide = ty is 0xE7 or 0xEF;
                // The five collation bytes are read past and ignored, and single-byte text is
                // always decoded as Latin-1. SQL Server decodes varchar data with the code page of
                // the collation that was sent.
                if (text) Bytes(5);
                byte[] data;
                if (max == 0xFFFF) data = ReadPlp();
                else { int n = U16(); data = n == 0xFFFF ? null : Bytes(n); }
                var t = text ? new SqlType("nvarchar", max == 0xFFFF ? -1 : wide ? max / 2 : max) : new SqlType("varbinary", max == 0xFFFF ? -1 : max);
                return (t, data == null ? null : !text ? data : wide ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            case 0x63: case 0x23: case 0x22:
            {
                I32();
                if (ty != 0x22) Bytes(5);
                int n = I32();
                var data = n == -1 ? null : Bytes(n);
                if (ty == 0x22) return (new SqlType("varbinary", -1), data);
                return (new SqlType("nvarchar", -1), data == null ? null : ty == 0x63 ? Encoding.Unicode.GetString(data) : Encoding.Latin1.GetString(data));
            }
            default: throw new TsqlError(8009, $"The incoming tabular data stream (TDS) remote procedure call (RPC) protocol stream is incorrect. Type 0x{ty:X2} is unknown.");
        }
    }
}
