// Stands in for SQL Server: the project's small working replacement (TDS 7.4 subset in front of SQLite).
//   dotnet sqlserver.dll serve <port> <dataDir>                       listens on 127.0.0.1:<port>, <dataDir>/<catalog>.db; stops on SIGTERM/SIGINT
//   dotnet sqlserver.dll script <dataDir> <catalog> <file.sql> [...]   runs the scripts' batches (split at lines GO)
using System.Globalization;
using System.Net;
using System.Net.Sockets;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Text;
using System.Text.RegularExpressions;

static class Program
{
    enum K { I4, Bit, Flt, Dec, Dt, Nv, None }

    static readonly object Lock = new();
    static readonly byte[] Coll = { 0x15, 0x04, 0xD0, 0x00, 0x00 }; // Polish_CI_AS: LCID 1045, code page 1250
    static readonly Encoding U = Encoding.Unicode;
    static string dir;

    static int Main(string[] a)
    {
        if (a.Length == 3 && a[0] == "serve") return Serve(int.Parse(a[1]), a[2]);
        if (a.Length >= 4 && a[0] == "script") return Script(a);
        Console.Error.WriteLine("usage: sqlserver serve <port> <dataDir> | script <dataDir> <catalog> <file.sql> [...]");
        return 2;
    }

    static void Log(string s) => Console.Error.WriteLine(DateTime.Now.ToString("HH:mm:ss ") + s);

    static string Plik(string d, string cat)
    {
        Directory.CreateDirectory(d);
        return Path.Combine(d, cat + ".db");
    }

    static int Script(string[] a)
    {
        using var db = new Db(Plik(a[1], a[2]), r => { });
        foreach (var f in a.Skip(3))
        {
            int n = 0;
            foreach (var b in Regex.Split(File.ReadAllText(f), @"^[ \t]*GO[ \t]*\r?$", RegexOptions.Multiline | RegexOptions.IgnoreCase))
                try { n++; db.Batch(b); }
                catch (Exception e) { Console.Error.WriteLine(f + ": batch " + n + ": " + e.Message); return 1; }
        }
        return 0;
    }

    static int Serve(int port, string d)
    {
        dir = d;
        var l = new TcpListener(IPAddress.Loopback, port);
        try { l.Start(); }
        catch (SocketException e) { Log("cannot listen on 127.0.0.1:" + port + ": " + e.Message); return 1; }
        Log("listening on 127.0.0.1:" + port + ", data " + Path.GetFullPath(d));
        var stop = new ManualResetEventSlim();
        using var t = PosixSignalRegistration.Create(PosixSignal.SIGTERM, c => { c.Cancel = true; stop.Set(); });
        using var i = PosixSignalRegistration.Create(PosixSignal.SIGINT, c => { c.Cancel = true; stop.Set(); });
        new Thread(() =>
        {
            while (true)
            {
                TcpClient c;
                try { c = l.AcceptTcpClient(); }
                catch { return; }
                new Thread(() => Client(c)) { IsBackground = true }.Start();
            }
        }) { IsBackground = true }.Start();
        stop.Wait();
        l.Stop();
        lock (Lock) Log("stopped");
        return 0;
    }

    static byte[] Read(Stream s, out byte type)
    {
        var m = new MemoryStream();
        var h = new byte[8];
        type = 0;
        while (true)
        {
            s.ReadExactly(h);
            type = h[0];
            var b = new byte[(h[2] << 8 | h[3]) - 8];
            s.ReadExactly(b);
            m.Write(b);
            if ((h[1] & 1) != 0) return m.ToArray();
        }
    }

    static void Send(Stream s, byte[] d, int size)
    {
        int off = 0;
        byte id = 1;
        do
        {
            int n = Math.Min(size - 8, d.Length - off);
            bool last = off + n >= d.Length;
            s.Write(new byte[] { 4, (byte)(last ? 1 : 0), (byte)((n + 8) >> 8), (byte)(n + 8), 0, 51, id++, 0 }.Concat(d.Skip(off).Take(n)).ToArray());
            off += n;
        } while (off < d.Length);
    }

    static void Client(TcpClient tc)
    {
        string cat = "master";
        int size = 4096;
        try
        {
            using var _ = tc;
            tc.NoDelay = true;
            var s = tc.GetStream();
            while (true)
            {
                var m = Read(s, out var type);
                var w = new BinaryWriter(new MemoryStream());
                // Only prelogin, login, SQL batch and RPC messages are handled; any other type,
                // such as an attention or a transaction manager request, gets a plain DONE and has
                // no effect.
                if (type == 0x12) // PRELOGIN: VERSION, ENCRYPTION = not supported, INSTOPT, MARS
                    w.Write(new byte[] { 0, 0, 21, 0, 6, 1, 0, 27, 0, 1, 2, 0, 28, 0, 1, 4, 0, 29, 0, 1, 0xFF, 14, 0, 0x0F, 0xA0, 0, 0, 2, 0, 0 });
                else if (type == 0x10) // LOGIN7
                {
                    // The user name and password are never read or checked, so every login
                    // succeeds, unlike SQL Server.
                    size = BitConverter.ToInt32(m, 8) is var z and >= 512 and <= 32767 ? z : 4096;
                    int o = BitConverter.ToUInt16(m, 68), n = BitConverter.ToUInt16(m, 70);
                    if (n > 0) cat = U.GetString(m, o, n * 2);
                    Log("login to catalog " + cat);
                    Env(w, 1, BV(cat), BV("master"));
                    Env(w, 7, new byte[] { 5 }.Concat(Coll).ToArray(), new byte[] { 0 });
                    Env(w, 2, BV("us_english"), BV(""));
                    var pn = BV("Microsoft SQL Server");
                    w.Write((byte)0xAD);
                    w.Write((ushort)(9 + pn.Length));
                    w.Write(new byte[] { 1, 0x74, 0, 0, 4 });
                    w.Write(pn);
                    w.Write(new byte[] { 14, 0, 0x0F, 0xA0 });
                    Env(w, 4, BV(size.ToString()), BV("4096"));
                    Done(w, 0xFD, 0, 0, 0);
                }
                else if (type == 0x01) // SQL batch after ALL_HEADERS
                {
                    int h = BitConverter.ToInt32(m, 0);
                    var sql = U.GetString(m, h, m.Length - h);
                    Exec(w, cat, false, db => db.Batch(sql));
                }
                else if (type == 0x03) Rpc(w, m, cat);
                else Done(w, 0xFD, 0, 0, 0);
                w.Flush();
                Send(s, ((MemoryStream)w.BaseStream).ToArray(), type == 0x12 ? 4096 : size);
            }
        }
        catch (EndOfStreamException) { }
        catch (IOException) { }
        catch (Exception e) { Log("connection error: " + e); }
    }

    // RPC: sp_executesql (proc id 10) with @stmt, @params and the values.
    static void Rpc(BinaryWriter w, byte[] m, string cat)
    {
        int p = BitConverter.ToInt32(m, 0), id = BitConverter.ToUInt16(m, p) == 0xFFFF ? BitConverter.ToUInt16(m, p + 2) : -1;
        p += 6;
        var ps = new List<(string, object)>();
        Exec(w, cat, true, db =>
        {
            // Only sp_executesql called by procedure id is served; a named RPC or any other
            // procedure id returns an error.
            if (id != 10) throw new SqlErr("Unsupported RPC: only sp_executesql by procedure id");
            while (p < m.Length && m[p] != 0x80 && m[p] != 0xFF)
            {
                int l = m[p++];
                var n = U.GetString(m, p, l * 2);
                p += l * 2 + 1;
                ps.Add((n, Val(m, ref p)));
            }
            foreach (var (n, v) in ps) if (n != "") db.V[n] = v;
            db.Batch((string)ps[0].Item2);
        });
    }

    static decimal Pow10(int s) => (decimal)Math.Pow(10, s);

    static object Val(byte[] b, ref int p)
    {
        byte t = b[p++];
        int o, l;
        switch (t)
        {
            case 0x26: case 0x68: case 0x6D: case 0x6F: // INTN BITN FLTN DATETIMN
                l = b[p + 1];
                o = p + 2;
                p = o + l;
                if (l == 0) return null;
                var d0 = new DateTime(1900, 1, 1);
                return t switch
                {
                    0x26 => l == 1 ? b[o] : l == 2 ? BitConverter.ToInt16(b, o) : l == 4 ? BitConverter.ToInt32(b, o) : (object)BitConverter.ToInt64(b, o),
                    0x68 => b[o] != 0,
                    0x6D => l == 4 ? BitConverter.ToSingle(b, o) : (object)BitConverter.ToDouble(b, o),
                    _ => d0.AddDays(BitConverter.ToInt32(b, o)).AddMilliseconds(Math.Round(BitConverter.ToUInt32(b, o + 4) * 10 / 3.0))
                };
            case 0x6A: case 0x6C: // DECIMALN, NUMERICN
                int sc = b[p + 2];
                l = b[p + 3];
                o = p + 4;
                p = o + l;
                if (l == 0) return null;
                var v = (decimal)new BigInteger(b.AsSpan(o + 1, l - 1), true) / Pow10(sc);
                return b[o] == 1 ? v : -v;
            case 0xE7: // NVARCHAR
                int max = BitConverter.ToUInt16(b, p);
                p += 7;
                var ms = new MemoryStream();
                if (max == 0xFFFF) // PLP chunks
                {
                    ulong tl = BitConverter.ToUInt64(b, p);
                    p += 8;
                    if (tl == ulong.MaxValue) return null;
                    for (int n; (n = BitConverter.ToInt32(b, p)) != 0; p += 4 + n) ms.Write(b, p + 4, n);
                    p += 4;
                }
                else
                {
                    l = BitConverter.ToUInt16(b, p);
                    p += 2;
                    if (l == 0xFFFF) return null;
                    ms.Write(b, p, l);
                    p += l;
                }
                return U.GetString(ms.ToArray());
        }
        // Only the types listed above are accepted as parameters; varchar, varbinary, datetime2,
        // uniqueidentifier and others raise an error here.
        throw new SqlErr("Unsupported parameter type 0x" + t.ToString("X2"));
    }

    // Runs on the catalog's SQLite file (one at a time), writes each statement's tokens, then the final DONE.
    static void Exec(BinaryWriter w, string cat, bool rpc, Action<Db> act)
    {
        ushort st = 0;
        try
        {
            lock (Lock)
            {
                // A new Db is opened for every request, so state that SQL Server keeps across the
                // batches of a session, such as temporary tables, SET options and an open
                // transaction, does not carry over.
                using var db = new Db(Plik(dir, cat), r => Write(w, r, rpc));
                act(db);
            }
        }
        catch (Exception e)
        {
            Log("error in " + cat + ": " + e.Message);
            Error(w, e.Message);
            st = 2;
        }
        if (rpc)
        {
            w.Write((byte)0x79);
            w.Write(0);
        }
        Done(w, rpc ? 0xFE : 0xFD, st, 0, 0);
    }

    static byte[] BV(string s) => new[] { (byte)s.Length }.Concat(U.GetBytes(s)).ToArray();

    static void Env(BinaryWriter w, byte t, byte[] nv, byte[] ov)
    {
        w.Write((byte)0xE3);
        w.Write((ushort)(1 + nv.Length + ov.Length));
        w.Write(t);
        w.Write(nv);
        w.Write(ov);
    }

    static void Done(BinaryWriter w, int tok, int st, int cmd, long n)
    {
        w.Write((byte)tok);
        w.Write((ushort)st);
        w.Write((ushort)cmd);
        w.Write(n);
    }

    static void Error(BinaryWriter w, string msg)
    {
        if (msg.Length > 4000) msg = msg.Substring(0, 4000);
        var n = BV("sqlserver");
        w.Write((byte)0xAA);
        w.Write((ushort)(4 + 1 + 1 + 2 + msg.Length * 2 + n.Length + 1 + 4));
        // Every error is reported as number 50000, state 1, severity 16, not with the number SQL
        // Server would give for that failure.
        w.Write(50000);
        w.Write((byte)1);
        w.Write((byte)16);
        w.Write((ushort)msg.Length);
        w.Write(U.GetBytes(msg));
        w.Write(n);
        w.Write((byte)0);
        w.Write(1);
    }

    // Column type from the declared type when the values fit it, otherwise from the values.
    static K Kind(Res r, int i, out byte sc)
    {
        var d = (r.D[i] ?? "").ToUpperInvariant();
        var v = r.R.Select(x => x[i]).Where(x => x != null).ToList();
        bool all<T>() => v.All(x => x is T);
        bool num = v.All(x => x is long or double);
        var ps = Regex.Match(d, @"\(\s*\d+\s*,\s*(\d+)");
        sc = (byte)(ps.Success ? int.Parse(ps.Groups[1].Value) : 0);
        K k = d.Contains("INT") ? K.I4 : d.Contains("BIT") ? K.Bit : Regex.IsMatch(d, "DEC|NUM") ? K.Dec
            : Regex.IsMatch(d, "FLOA|REAL|DOUB") ? K.Flt : Regex.IsMatch(d, "DATE|TIME") ? K.Dt : Regex.IsMatch(d, "CHAR|TEXT|CLOB") ? K.Nv : K.None;
        if (k is K.I4 or K.Bit && !all<long>() || k is K.Dec or K.Flt && !num || k == K.Dt && !v.All(x => Db.Date(x, out _))) k = K.None;
        if (k == K.None)
            k = v.Count == 0 || all<long>() ? K.I4 : num ? K.Flt
                : v.All(x => x is string s && Regex.IsMatch(s, @"^\d{4}-\d\d-\d\d( \d\d:\d\d(:\d\d(\.\d+)?)?)?$") && Db.Date(s, out _)) ? K.Dt : K.Nv;
        return k;
    }

    /// <summary>
    /// Blob values are sent as hexadecimal text in an nvarchar column, not as varbinary as SQL
    /// Server would send them.
    /// </summary>
    static string Str(object x) => x is byte[] b ? Convert.ToHexString(b) : Convert.ToString(x, CultureInfo.InvariantCulture);

    static void Write(BinaryWriter w, Res r, bool rpc)
    {
        if (r.N != null)
        {
            int n = r.N.Length;
            var k = new K[n];
            var sc = new byte[n];
            w.Write((byte)0x81);
            w.Write((ushort)n);
            for (int i = 0; i < n; i++)
            {
                k[i] = Kind(r, i, out sc[i]);
                w.Write(0);
                w.Write((ushort)0x09); // nullable, updatable
                w.Write(k[i] switch
                {
                    K.I4 => new byte[] { 0x26, 4 }, K.Bit => new byte[] { 0x68, 1 }, K.Flt => new byte[] { 0x6D, 8 },
                    K.Dec => new byte[] { 0x6A, 17, 38, sc[i] }, K.Dt => new byte[] { 0x6F, 8 }, _ => new byte[] { 0xE7, 0x40, 0x1F }.Concat(Coll).ToArray()
                });
                w.Write(BV(r.N[i]));
            }
            foreach (var row in r.R)
            {
                w.Write((byte)0xD1);
                for (int i = 0; i < n; i++) Value(w, k[i], sc[i], row[i]);
            }
        }
        Done(w, rpc ? 0xFF : 0xFD, 1 | (r.Count >= 0 ? 0x10 : 0), r.N != null ? 0xC1 : r.Count >= 0 ? 0xC3 : 0, Math.Max(r.Count, 0));
    }

    static void Value(BinaryWriter w, K k, byte sc, object v)
    {
        if (v == null)
        {
            if (k == K.Nv) w.Write((ushort)0xFFFF);
            else w.Write((byte)0);
            return;
        }
        switch (k)
        {
            // Every integer column is declared as a 4-byte int, so the long is cast to int and
            // values outside the int range are cut to their low 32 bits, while SQL Server sends
            // bigint columns as 8 bytes.
            case K.I4: w.Write((byte)4); w.Write((int)(long)v); break;
            case K.Bit: w.Write((byte)1); w.Write((byte)((long)v != 0 ? 1 : 0)); break;
            case K.Flt: w.Write((byte)8); w.Write(Convert.ToDouble(v)); break;
            case K.Dec:
                var x = new BigInteger(Math.Round(Convert.ToDecimal(v), sc, MidpointRounding.AwayFromZero) * Pow10(sc));
                var m = new byte[16];
                BigInteger.Abs(x).TryWriteBytes(m, out _, true);
                w.Write((byte)17);
                w.Write((byte)(x.Sign < 0 ? 0 : 1));
                w.Write(m);
                break;
            case K.Dt:
                Db.Date(v, out var t);
                int days = (t.Date - new DateTime(1900, 1, 1)).Days;
                long ticks = (long)Math.Round(t.TimeOfDay.TotalMilliseconds * 0.3);
                if (ticks >= 25920000) { days++; ticks -= 25920000; }
                w.Write((byte)8);
                w.Write(days);
                w.Write((uint)ticks);
                break;
            case K.Nv:
                var b = U.GetBytes(Str(v));
                w.Write((ushort)b.Length);
                w.Write(b);
                break;
        }
    }
}
