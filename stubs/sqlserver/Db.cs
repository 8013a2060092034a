// Stands in for SQL Server: the project's small working replacement (TDS 7.4 subset in front of SQLite).
// This part runs the T-SQL subset of the code and its scripts on one SQLite file per catalog.
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Data.Sqlite;
using SQLitePCL;

/// <summary>
/// Runs the T-SQL subset on SQLite, so only the date parts, statements and clauses handled in this
/// class behave as they do in SQL Server, and the rest fail or act differently.
/// </summary>
class SqlErr : Exception
{
    public SqlErr(string m) : base(m) { }
}

// One statement's outcome: a result set (N != null) and/or a row count (Count >= 0).
class Res
{
    public string[] N, D;
    public List<object[]> R;
    public long Count = -1;
}

class Db : IDisposable
{
    const RegexOptions IS = RegexOptions.IgnoreCase | RegexOptions.Singleline;
    static readonly CultureInfo Inv = CultureInfo.InvariantCulture;
    static readonly Regex Tok = new(@"\[[^\]]*\]|""[^""]*""|\u0001\d+\u0001|[\w@#$]+|\S");
    const string Nm = @"(?:\[[^\]]+\]|[\w]+)";
    const string QNm = @"((?:" + Nm + @"\s*\.\s*)?" + Nm + ")";
    const string Now = "datetime('now','localtime')";
    static readonly Dictionary<string, Regex> Likes = new();

    readonly SqliteConnection c;
    readonly sqlite3 h;
    readonly Action<Res> emit;
    readonly List<string> S = new();
    public Dictionary<string, object> V = new(StringComparer.OrdinalIgnoreCase);

    public Db(string file, Action<Res> emit)
    {
        this.emit = emit;
        c = new SqliteConnection("Data Source=" + file + ";Pooling=False");
        c.Open();
        h = c.Handle;
        raw.sqlite3_busy_timeout(h, 10000);
        c.CreateCollation("NOCASE", (a, b) => string.CompareOrdinal(a.ToLowerInvariant(), b.ToLowerInvariant()));
        c.CreateFunction<object, object, object>("like", (p, v) => Null(p) || Null(v) ? null : Like(Str(p), Str(v)));
        c.CreateFunction<string, object, object, object>("dateadd", (u, n, d) => Null(n) || !Date(d, out var t) ? null : Fmt(Add(u, t, Convert.ToInt32(n, Inv))));
        c.CreateFunction<string, object, object, object>("datediff", (u, a, b) => Date(a, out var x) && Date(b, out var y) ? Diff(u, x, y) : null);
    }

    public void Dispose() => c.Dispose();

    static bool Null(object o) => o == null || o is DBNull;
    static string Str(object o) => Convert.ToString(o, Inv);
    public static string Fmt(DateTime d) => d.ToString("yyyy-MM-dd HH:mm:ss", Inv);
    public static bool Date(object o, out DateTime d)
    {
        d = default;
        return o is string s && DateTime.TryParse(s, Inv, DateTimeStyles.None, out d);
    }

    static string Unit(string u) => u.ToLowerInvariant() switch
    {
        "yy" or "yyyy" or "year" => "y", "dd" or "d" or "day" => "d", _ => throw new SqlErr("Unsupported date part " + u)
    };

    /// <summary>
    /// Only year and day parts are accepted; SQL Server also takes month, hour, minute and others,
    /// which throw SqlErr here.
    /// </summary>
    static DateTime Add(string u, DateTime t, int n) => Unit(u) switch { "y" => t.AddYears(n), _ => t.AddDays(n) };

    static long Diff(string u, DateTime a, DateTime b) => Unit(u) switch
    {
        "y" => b.Year - a.Year, _ => (long)(b.Date - a.Date).TotalDays
    };

    // T-SQL LIKE (%, _) without regard to case, also for Polish letters.
    static bool Like(string p, string v)
    {
        Regex r;
        lock (Likes)
            if (!Likes.TryGetValue(p, out r))
            {
                // Square brackets in the pattern are escaped and matched literally, whereas SQL
                // Server's LIKE treats [a-c] and [^a] as character sets.
                var sb = new StringBuilder("^");
                for (int i = 0; i < p.Length; i++)
                {
                    char ch = p[i];
                    if (ch == '%') sb.Append(".*");
                    else if (ch == '_') sb.Append('.');
                    else sb.Append(Regex.Escape(ch.ToString()));
                }
                Likes[p] = r = new Regex(sb.Append('$').ToString(), IS | RegexOptions.CultureInvariant);
            }
        return r.IsMatch(v);
    }

    // Strings become placeholders \u0001n\u0001 (N prefix dropped), comments go; the rest is then rewritten safely.
    string Mask(string s)
    {
        var sb = new StringBuilder();
        for (int i = 0; i < s.Length; i++)
        {
            char ch = s[i], nx = i + 1 < s.Length ? s[i + 1] : '\0';
            if (ch == '\'')
            {
                int j = i + 1;
                for (; ; j += 2)
                {
                    j = s.IndexOf('\'', j);
                    if (j < 0) throw new SqlErr("Unclosed quotation mark after the character string '" + s.Substring(i) + "'.");
                    if (j + 1 >= s.Length || s[j + 1] != '\'') break;
                }
                int l = sb.Length;
                if (l > 0 && (sb[l - 1] | 0x20) == 'n' && (l == 1 || !(char.IsLetterOrDigit(sb[l - 2]) || "_@#$]".Contains(sb[l - 2])))) sb.Length--;
                S.Add(s.Substring(i, j - i + 1));
                sb.Append('\u0001').Append(S.Count - 1).Append('\u0001');
                i = j;
            }
            else if (ch == '-' && nx == '-') { while (i + 1 < s.Length && s[i + 1] != '\n') i++; sb.Append(' '); }
            else if (ch == '/' && nx == '*') { int j = s.IndexOf("*/", i + 2); i = j < 0 ? s.Length : j + 1; sb.Append(' '); }
            else if (ch == '[' || ch == '"')
            {
                int j = s.IndexOf(ch == '[' ? ']' : '"', i + 1);
                if (j < 0) j = s.Length - 1;
                sb.Append(s, i, j - i + 1);
                i = j;
            }
            else sb.Append(ch);
        }
        return sb.ToString();
    }

    string Unmask(string s) => Regex.Replace(s, "\u0001(\\d+)\u0001", m => S[int.Parse(m.Groups[1].Value)]);
    static string Word(string s) => Regex.Match(s, @"^\s*([\w@]*)").Groups[1].Value.ToUpperInvariant();
    static string Name(string q) => Regex.Replace(q, @"^.*\.\s*", "").Trim('[', ']', ' ');

    // Splits masked text into statements: at ';' and where a new statement keyword starts at depth 0.
    static List<string> Split(string m)
    {
        var res = new List<string>();
        var seen = new HashSet<string>();
        int start = 0, depth = 0, cas = 0;
        string first = null, prev = null;
        void Add(int end) { var t = m.Substring(start, end - start); if (t.Trim().Length > 0) res.Add(t); start = end; first = null; seen.Clear(); }
        foreach (Match t in Tok.Matches(m))
        {
            string w = t.Value.ToUpperInvariant();
            if (w == "(") depth++;
            else if (w == ")") depth--;
            else if (depth == 0 && w == ";") { Add(t.Index); start++; prev = null; continue; }
            else if (depth == 0 && w == "CASE") cas++;
            else if (depth == 0 && w == "END" && cas > 0) { cas--; prev = w; continue; }
            else if (depth == 0 && cas == 0 && first != null && Starts(w, first, prev, seen)) Add(t.Index);
            first ??= w;
            prev = w;
            if (depth == 0) seen.Add(w);
        }
        Add(m.Length);
        return res;
    }

    static bool Starts(string w, string first, string prev, HashSet<string> seen)
    {
        if (first is "BEGIN" or "END") return true;
        switch (w)
        {
            case "BEGIN": case "END": case "INSERT": case "UPDATE": case "DELETE":
            case "EXEC": case "EXECUTE": case "CREATE": case "DROP":
                return true;
            case "SELECT": // INSERT … SELECT and CREATE VIEW … AS SELECT go on; UNION etc. too
                return (first != "INSERT" || seen.Contains("VALUES")) && first != "CREATE" && prev is not ("UNION" or "ALL" or "EXCEPT" or "INTERSECT" or "AS");
        }
        return false;
    }

    static List<string> Commas(string m)
    {
        var r = new List<string>();
        int d = 0, s = 0;
        for (int i = 0; i < m.Length; i++)
        {
            if (m[i] == '(') d++;
            else if (m[i] == ')') d--;
            else if (m[i] == ',' && d == 0) { r.Add(m.Substring(s, i - s)); s = i + 1; }
        }
        if (m.Substring(s).Trim().Length > 0 || r.Count > 0) r.Add(m.Substring(s));
        return r;
    }

    // T-SQL -> SQLite on masked text.
    static string Translate(string m)
    {
        // Only the CDN and dbo schema qualifiers are removed and every object lands in one SQLite
        // namespace, so two schemas cannot hold tables of the same name as they can in SQL Server.
        m = Regex.Replace(m, @"(?<![\w\].@#$])(?:\[(?:CDN|dbo)\]|(?:CDN|dbo)\b)\s*\.\s*(?=[\[\w])", "", IS);
        m = Regex.Replace(m, @"\bISNULL\s*\(", "ifnull(", IS);
        m = Regex.Replace(m, @"\bDEFAULT\s*(?:(?<o>\()\s*)*CURRENT_TIMESTAMP(?:\s*(?<-o>\)))*(?(o)(?!))", "DEFAULT (" + Now + ")", IS);
        // The replacement yields local time to whole seconds, while SQL Server's CURRENT_TIMESTAMP
        // carries fractions of a second.
        m = Regex.Replace(m, @"\bCURRENT_TIMESTAMP\b", Now, IS);
        m = Regex.Replace(m, @"\b(DATEADD|DATEDIFF)\s*\(\s*(\w+)\s*,", "$1('$2',", IS);
        m = Regex.Replace(m, @"^\s*DELETE\s+(?!FROM\b)", "DELETE FROM ", IS);
        if (Regex.IsMatch(m, @"^\s*CREATE\s+TABLE\b", IS))
        {
            // Any IDENTITY seed and increment are dropped, so keys start at 1 and step by 1
            // whatever the declaration says.
            m = Regex.Replace(m, @"\bINT\s+IDENTITY\s*(?:\(\s*\d+\s*,\s*\d+\s*\))?\s+PRIMARY\s+KEY", "INTEGER PRIMARY KEY AUTOINCREMENT", IS);
            m = Regex.Replace(m, @"(?<=[\w\]""]\s+)(?:N?VARCHAR|N?CHAR|NTEXT|TEXT|SYSNAME)\b(?:\s*\(\s*\d+\s*\))?", x => x.Value + " COLLATE NOCASE", IS);
        }
        return m;
    }

    // Runs a batch (CREATE VIEW/PROCEDURE take the whole batch, as in T-SQL).
    public void Batch(string text)
    {
        var m = Mask(text);
        if (Regex.IsMatch(m, @"^\s*CREATE\s+PROC(EDURE)?\b", IS)) CreateProc(m);
        else if (Regex.IsMatch(m, @"^\s*CREATE\s+VIEW\b", IS)) Run(m);
        else RunAll(Split(m));
    }

    void RunAll(List<string> s)
    {
        for (int i = 0; i < s.Count;) Step(s, ref i);
    }

    /// <summary>
    /// There is no control flow: IF, WHILE, DECLARE and SET are handed to SQLite like any other
    /// statement.
    /// </summary>
    void Step(List<string> s, ref int i)
    {
        var st = s[i++];
        var w = Word(st);
        if (w == "BEGIN")
        {
            while (i < s.Count && Word(s[i]) != "END") Step(s, ref i);
            i++;
        }
        else if (w is "EXEC" or "EXECUTE") Call(st);
        else Run(st);
    }

    object Scalar(string expr)
    {
        var r = Query(Unmask(Translate("SELECT " + expr)));
        return r.R.Count > 0 ? r.R[0][0] : null;
    }

    void Run(string st)
    {
        var r = Query(Unmask(Translate(st)));
        if (r.N == null && Regex.IsMatch(r.D[0], @"^\s*(INSERT|UPDATE|DELETE|REPLACE)\b", IS)) r.Count = raw.sqlite3_changes(h);
        if (r.N == null) r.D = null;
        emit(r);
    }

    // Prepares one SQLite statement, binds @names from V, returns its rows (N, D = column names and declared types).
    Res Query(string sql)
    {
        if (raw.sqlite3_prepare_v2(h, sql, out var st, out string _) != 0) throw new SqlErr(raw.sqlite3_errmsg(h).utf8_to_string());
        using (st)
        {
            var r = new Res { R = new List<object[]>(), D = new[] { sql } };
            if (st.IsInvalid) return r;
            for (int i = 1, pc = raw.sqlite3_bind_parameter_count(st); i <= pc; i++)
            {
                var n = raw.sqlite3_bind_parameter_name(st, i).utf8_to_string();
                if (n == null || !V.TryGetValue(n, out var v)) throw new SqlErr("Must declare the scalar variable \"" + n + "\".");
                switch (v)
                {
                    case null: case DBNull: raw.sqlite3_bind_null(st, i); break;
                    case string s: raw.sqlite3_bind_text(st, i, s); break;
                    case bool b: raw.sqlite3_bind_int64(st, i, b ? 1 : 0); break;
                    // Decimals are bound as doubles, so digits beyond double precision are lost,
                    // unlike SQL Server's exact decimal parameters.
                    case double or float or decimal: raw.sqlite3_bind_double(st, i, Convert.ToDouble(v, Inv)); break;
                    case DateTime d: raw.sqlite3_bind_text(st, i, Fmt(d)); break;
                    case byte[] a: raw.sqlite3_bind_blob(st, i, a); break;
                    case IConvertible: raw.sqlite3_bind_int64(st, i, Convert.ToInt64(v, Inv)); break;
                    default: raw.sqlite3_bind_text(st, i, v.ToString()); break;
                }
            }
            int nc = raw.sqlite3_column_count(st), rc;
            if (nc > 0)
            {
                r.N = new string[nc];
                r.D = new string[nc];
                for (int i = 0; i < nc; i++)
                {
                    var n = raw.sqlite3_column_name(st, i).utf8_to_string();
                    // A column alias that is not a plain identifier, such as [a b], is sent as an
                    // empty name, while SQL Server keeps any alias.
                    r.N[i] = Regex.IsMatch(n, @"^[\p{L}_][\w]*$") && n.ToUpperInvariant() != "NULL" ? n : "";
                    r.D[i] = raw.sqlite3_column_decltype(st, i).utf8_to_string();
                }
            }
            while ((rc = raw.sqlite3_step(st)) == raw.SQLITE_ROW)
            {
                var row = new object[nc];
                for (int i = 0; i < nc; i++)
                    row[i] = raw.sqlite3_column_type(st, i) switch
                    {
                        raw.SQLITE_INTEGER => raw.sqlite3_column_int64(st, i),
                        raw.SQLITE_FLOAT => raw.sqlite3_column_double(st, i),
                        raw.SQLITE_TEXT => raw.sqlite3_column_text(st, i).utf8_to_string(),
                        raw.SQLITE_BLOB => raw.sqlite3_column_blob(st, i).ToArray(),
                        _ => null
                    };
                r.R.Add(row);
            }
            if (rc != raw.SQLITE_DONE) throw new SqlErr(raw.sqlite3_errmsg(h).utf8_to_string());
            r.Count = r.R.Count;
            return r;
        }
    }

    // Query with its own values bound as @a0, @a1 …; the batch's variables in V are left as they are.
    Res Query(string sql, params object[] a)
    {
        var save = V;
        V = new(StringComparer.OrdinalIgnoreCase);
        for (int i = 0; i < a.Length; i++) V["@a" + i] = a[i];
        try { return Query(sql); }
        finally { V = save; }
    }

    // Procedures: CREATE PROCEDURE stores name, parameters (@a or @a=default) and body in __procedures.
    void Procs() => Query("CREATE TABLE IF NOT EXISTS __procedures (name TEXT PRIMARY KEY COLLATE NOCASE, params TEXT, body TEXT)");

    void CreateProc(string m)
    {
        var x = Regex.Match(m, @"^\s*CREATE\s+PROC(?:EDURE)?\s+" + QNm + @"(.*?)\bAS\b(.*)$", IS);
        if (!x.Success) throw new SqlErr("Incorrect syntax near 'PROCEDURE'.");
        var ps = new List<string>();
        var pt = x.Groups[2].Value.Trim();
        if (pt.StartsWith('(') && pt.EndsWith(')')) pt = pt.Substring(1, pt.Length - 2);
        foreach (var a in Commas(pt))
        {
            // The parameter type and any OUTPUT keyword are discarded, and Call restores the
            // caller's variables afterwards, so output parameters never pass a value back.
            var y = Regex.Match(a, @"^\s*(@\w+)[^=]*?(?:=\s*(.*?))?\s*$", IS);
            ps.Add(y.Groups[1].Value + (y.Groups[2].Success ? "=" + Unmask(y.Groups[2].Value) : ""));
        }
        Procs();
        // A procedure with the same name is silently replaced, whereas SQL Server's CREATE
        // PROCEDURE fails when the name already exists.
        Query("INSERT OR REPLACE INTO __procedures VALUES (@a0, @a1, @a2)", Name(x.Groups[1].Value), string.Join("\n", ps), Unmask(x.Groups[3].Value));
    }

    // exec [schema].name a, b | @p = a ; runs the stored body with its parameters bound.
    void Call(string st)
    {
        var x = Regex.Match(st, @"^\s*EXEC(?:UTE)?\s+" + QNm + @"(.*)$", IS);
        var name = Name(x.Groups[1].Value);
        Res pr = null;
        if (Query("SELECT 1 FROM sqlite_master WHERE name = '__procedures'").R.Count == 0 || (pr = Query("SELECT params, body FROM __procedures WHERE name = @a0", name)).R.Count == 0)
            throw new SqlErr("Could not find stored procedure '" + name + "'.");
        var ps = ((string)pr.R[0][0]).Split('\n', StringSplitOptions.RemoveEmptyEntries);
        var nv = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        int k = 0;
        foreach (var a in Commas(x.Groups[2].Value))
        {
            var e = a.Trim();
            var n = Regex.Match(e, @"^(@\w+)\s*=\s*(.+)$", IS);
            if (!n.Success && k >= ps.Length) throw new SqlErr("Procedure or function " + name + " has too many arguments specified.");
            var pn = n.Success ? n.Groups[1].Value : ps[k++].Split('=')[0];
            e = n.Success ? n.Groups[2].Value : e;
            nv[pn] = Regex.IsMatch(e, @"^@\w+$") ? (V.TryGetValue(e, out var v) ? v : throw new SqlErr("Must declare the scalar variable \"" + e + "\".")) : Scalar(e);
        }
        foreach (var p in ps)
        {
            var pn = p.Split('=')[0];
            if (!nv.ContainsKey(pn))
                nv[pn] = p.Contains('=') ? Scalar(Mask(p.Substring(p.IndexOf('=') + 1))) : throw new SqlErr("Procedure or function '" + name + "' expects parameter '" + pn + "', which was not supplied.");
        }
        var save = V;
        V = nv;
        try { RunAll(Split(Mask((string)pr.R[0][1]))); }
        finally { V = save; }
    }
}
