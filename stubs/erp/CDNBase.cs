// Stand-in for the ERP's COM server (CDNBase): login, session, collections and the base of its objects,
// which are kept as rows of the ERP tables (stubs/erp/*.sql) in the database of the connection string.
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;

namespace CDNBase
{
    public class Application
    {
        private readonly string polaczenie;

        public Application(string connectionString)
        {
            polaczenie = connectionString;
        }

        /// <summary>The operator must exist in the ERP; the password is not checked.</summary>
        public ILogin Login(string operatorName, string password, string company)
        {
            // The company argument is ignored in this stub, so every login works on the database
            // of the connection string; the ERP's own login opens the company it is given.
            Logowanie l = new Logowanie(polaczenie);
            object id = l.Wartosc("select Ope_OpeId from CDN.Operatorzy where Ope_Kod = @p0", operatorName);
            if (id == null) throw new Exception("Nieznany operator: " + operatorName);
            l.OperatorID = Convert.ToInt32(id);
            return l;
        }
    }

    public interface ILogin
    {
        AdoSession CreateSession();
        int OperatorID { get; }
        object CreateObject(string ProgID);
    }

    /// <summary>A login: its commands go to the ERP database, each on a pooled connection of its own.</summary>
    internal class Logowanie : ILogin
    {
        private readonly string polaczenie;

        internal Logowanie(string polaczenie)
        {
            this.polaczenie = polaczenie;
        }

        public int OperatorID { get; internal set; }

        public AdoSession CreateSession() => new AdoSession(this);

        public object CreateObject(string ProgID)
        {
            if (ProgID != "CDNKonfig.Konfiguracja") throw new ArgumentException(ProgID);
            return new Prosty(null, null);
        }

        private T Polecenie<T>(string sql, object[] p, Func<SqlCommand, T> wykonaj)
        {
            using (SqlConnection conn = new SqlConnection(polaczenie))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(sql, conn);
                for (int i = 0; i < p.Length; i++)
                {
                    // Dates the server cannot hold (unset ones) are written as NULL.
                    object v = p[i] is DateTime d && d.Year < 1753 ? null : p[i];
                    cmd.Parameters.AddWithValue("@p" + i, v ?? DBNull.Value);
                }
                return wykonaj(cmd);
            }
        }

        internal object Wartosc(string sql, params object[] p)
        {
            object v = Polecenie(sql, p, c => c.ExecuteScalar());
            return v is DBNull ? null : v;
        }

        internal void Wykonaj(string sql, params object[] p) => Polecenie(sql, p, c => c.ExecuteNonQuery());

        internal List<Dictionary<string, object>> Wiersze(string sql, params object[] p) => Polecenie(sql, p, c =>
        {
            var lista = new List<Dictionary<string, object>>();
            using (SqlDataReader r = c.ExecuteReader())
            {
                while (r.Read())
                {
                    var w = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
                    for (int i = 0; i < r.FieldCount; i++) w[r.GetName(i)] = r.IsDBNull(i) ? null : r.GetValue(i);
                    lista.Add(w);
                }
            }
            return lista;
        });
    }

    public class AdoSession
    {
        internal readonly Logowanie L;
        private List<Obiekt> obiekty = new List<Obiekt>();
        private Dictionary<string, Obiekt> mapa = new Dictionary<string, Obiekt>();
        private List<string> usun = new List<string>();

        internal AdoSession(Logowanie l)
        {
            L = l;
        }

        public ILogin Login => L;

        /// <summary>The collection of the ProgID, or with a filter text the one object it selects.</summary>
        public object CreateObject(string ProgID, object Parametr = null)
        {
            Kolekcja k = new Kolekcja(this, Obiekt.Fabryka(ProgID), null, null);
            return Parametr is string f ? k[f] : k;
        }

        internal Obiekt Nowy(Func<Obiekt> f, Obiekt rodzic, string fk)
        {
            Obiekt o = f();
            o.Sesja = this;
            o.Rodzic = rodzic;
            o.Fk = fk;
            obiekty.Add(o);
            o.Utworzony();
            return o;
        }

        /// <summary>The objects of the rows that fit the WHERE text (values @p0, @p1 …); one object per row in a session.</summary>
        internal List<Obiekt> Wczytaj(Func<Obiekt> f, string warunek, Obiekt rodzic = null, string fk = null, params object[] p)
        {
            Obiekt wzor = f();
            var lista = new List<Obiekt>();
            if (wzor.Tabela == null) return lista;
            foreach (var w in L.Wiersze("select * from CDN." + wzor.Tabela + " where " + warunek + " order by " + wzor.Pk, p))
            {
                string klucz = wzor.Tabela + ":" + w[wzor.Pk];
                if (!mapa.TryGetValue(klucz, out Obiekt o))
                {
                    o = f();
                    foreach (var kv in w) o.W[kv.Key] = kv.Value;
                    o.Nowy = false;
                    o.Sesja = this;
                    o.Rodzic = rodzic;
                    o.Fk = fk;
                    mapa[klucz] = o;
                    obiekty.Add(o);
                }
                lista.Add(o);
            }
            return lista;
        }

        internal void Usun(Obiekt wzor, string filtr)
        {
            foreach (string dziecko in wzor.Kaskada)
            {
                string[] t = dziecko.Split('.');
                usun.Add("delete from CDN." + t[0] + " where " + t[1] + " in (select " + wzor.Pk + " from CDN." + wzor.Tabela + " where " + filtr + ")");
            }
            usun.Add("delete from CDN." + wzor.Tabela + " where " + filtr);
        }

        /// <summary>Writes the deletions, then the new and changed objects, parents before children.</summary>
        public void Save()
        {
            foreach (string sql in usun) L.Wykonaj(sql);
            usun.Clear();
            var byly = new HashSet<Obiekt>();
            foreach (Obiekt o in obiekty.ToList())
            {
                if (o.Rodzic == null) Zapisz(o, byly);
            }
        }

        private void Zapisz(Obiekt o, HashSet<Obiekt> byly)
        {
            if (!byly.Add(o)) return;
            foreach (var r in o.Ref.ToList())
            {
                if (r.Value.Nowy) Zapisz(r.Value, byly);
                if (r.Value.Tabela != null && !Equals(o.Int(r.Key), r.Value.ID)) o.Ustaw(r.Key, r.Value.ID);
            }
            if (o.Rodzic != null && !Equals(o.Int(o.Fk), o.Rodzic.ID)) o.Ustaw(o.Fk, o.Rodzic.ID);
            if (o.Tabela != null && (o.Nowy || o.Zmiany.Count > 0))
            {
                o.PrzedZapisem();
                string prefiks = o.Pk.Substring(0, o.Pk.IndexOf('_') + 1);
                var kolumny = o.W.Keys.Where(k => k.StartsWith(prefiks, StringComparison.OrdinalIgnoreCase) && (o.Nowy || o.Zmiany.Contains(k))).ToList();
                object[] p = kolumny.Select(k => o.W[k]).ToArray();
                if (o.Nowy)
                {
                    L.Wykonaj("insert into CDN." + o.Tabela + " (" + string.Join(", ", kolumny) + ") values (" +
                        string.Join(", ", kolumny.Select((k, i) => "@p" + i)) + ")", p);
                    if (o.Int(o.Pk) == null) o.W[o.Pk] = L.Wartosc("select max(" + o.Pk + ") from CDN." + o.Tabela);
                    o.Nowy = false;
                    mapa[o.Tabela + ":" + o.W[o.Pk]] = o;
                }
                else
                {
                    L.Wykonaj("update CDN." + o.Tabela + " set " + string.Join(", ", kolumny.Select((k, i) => k + " = @p" + i)) +
                        " where " + o.Pk + " = @p" + p.Length, p.Concat(new object[] { o.ID }).ToArray());
                }
                o.Zmiany.Clear();
            }
            foreach (Obiekt u in o.Usuniete) L.Wykonaj("delete from CDN." + u.Tabela + " where " + u.Pk + " = @p0", u.ID);
            o.Usuniete.Clear();
            foreach (Kolekcja k in o.Dzieci.Values)
            {
                foreach (Obiekt d in k.Lista) Zapisz(d, byly);
            }
        }

        public void Dispose()
        {
            obiekty = new List<Obiekt>();
            mapa = new Dictionary<string, Obiekt>();
            usun = new List<string>();
        }
    }

    public interface ICollection : System.Collections.IEnumerable
    {
        object this[object Index] { get; }
        int Count { get; }
        object AddNew(object Parametr = null);
        void Delete(object Filtr);
    }

    public interface IAdoCollection
    {
        object AddNew(object Parametr = null);
    }

    /// <summary>
    /// A collection: a whole table (filter text as the WHERE of a select), or the rows of one object's
    /// child table (elements, prices, contracts …), held in memory from the first use.
    /// </summary>
    internal class Kolekcja : ICollection, IAdoCollection, CDNHeal.Kontrahenci, CDNHeal.DefinicjeDokumentow, CDNHeal.CfgGrupy,
        CDNHeal.Kategorie, CDNHlmn.DokumentyHaMag, CDNHlmn.SerwisHaMag, CDNHlmn.Magazyny, CDNTwrb1.Towary, CDNKH.Dekrety,
        CDNPrac.Pracownicy, CDNWypb.Wyplaty, OP_KASBOLib.ZapisyKB, OP_KASBOLib.RaportyKB
    {
        private readonly AdoSession sesja;
        private readonly Func<Obiekt> fabryka;
        private readonly Obiekt rodzic;
        private readonly string fk;
        private List<Obiekt> lista;

        internal Kolekcja(AdoSession sesja, Func<Obiekt> fabryka, Obiekt rodzic, string fk)
        {
            this.sesja = sesja;
            this.fabryka = fabryka;
            this.rodzic = rodzic;
            this.fk = fk;
        }

        internal List<Obiekt> Lista => lista ?? (lista = rodzic != null && rodzic.Nowy ? new List<Obiekt>() :
            sesja.Wczytaj(fabryka, rodzic == null ? "1 = 1" : fk + " = @p0", rodzic, fk, rodzic?.ID));

        public object this[object Index] => Index is string f
            ? sesja.Wczytaj(fabryka, rodzic == null ? "(" + f + ")" : fk + " = @p0 and (" + f + ")", rodzic, fk, rodzic?.ID).FirstOrDefault()
            : Lista[Convert.ToInt32(Index)];

        public int Count => Lista.Count;

        public System.Collections.IEnumerator GetEnumerator() => Lista.GetEnumerator();

        public object AddNew(object Parametr = null) => Dodaj();

        internal Obiekt Dodaj()
        {
            Obiekt o = sesja.Nowy(fabryka, rodzic, fk);
            if (rodzic != null) Lista.Add(o);
            return o;
        }

        /// <summary>
        /// Removes at the next Save: a whole table's rows by the filter text; a child collection's
        /// elements by one "column = value" condition.
        /// </summary>
        public void Delete(object Filtr)
        {
            string f = (string)Filtr;
            if (rodzic == null)
            {
                sesja.Usun(fabryka(), f);
                return;
            }
            int i = f.IndexOf('=');
            string kolumna = f.Substring(0, i).Trim(), wartosc = f.Substring(i + 1).Trim().Trim('\'');
            foreach (Obiekt o in Lista.Where(o => Convert.ToString(o.W.TryGetValue(kolumna, out object v) ? v : null, CultureInfo.InvariantCulture) == wartosc).ToList())
            {
                lista.Remove(o);
                if (!o.Nowy) rodzic.Usuniete.Add(o);
            }
        }
    }

    /// <summary>An ERP object: one row of its table as a dictionary of column values.</summary>
    internal class Obiekt
    {
        internal string Tabela, Pk, Fk;
        internal AdoSession Sesja;
        internal Obiekt Rodzic;
        internal bool Nowy = true;
        internal readonly Dictionary<string, object> W = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
        internal readonly HashSet<string> Zmiany = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, Obiekt> Ref = new Dictionary<string, Obiekt>(StringComparer.OrdinalIgnoreCase);
        internal readonly Dictionary<string, Kolekcja> Dzieci = new Dictionary<string, Kolekcja>();
        internal readonly List<Obiekt> Usuniete = new List<Obiekt>();

        /// <summary>Table and key column; no table: the object is kept in memory only.</summary>
        internal Obiekt(string tabela, string pk)
        {
            Tabela = tabela;
            Pk = pk;
        }

        public int ID => G<int>(Pk);

        /// <summary>Child tables ("Table.ForeignKey") deleted with the rows of this table.</summary>
        internal virtual string[] Kaskada => new string[0];

        internal virtual void Utworzony()
        {
        }

        internal virtual void PrzedZapisem()
        {
        }

        internal T G<T>(string k)
        {
            if (!W.TryGetValue(k, out object v) || v == null) return typeof(T) == typeof(string) ? (T)(object)"" : default(T);
            return (T)Convert.ChangeType(v, typeof(T), CultureInfo.InvariantCulture);
        }

        internal int? Int(string k) => W.TryGetValue(k, out object v) && v != null ? Convert.ToInt32(v) : (int?)null;

        internal void S(string k, object v)
        {
            Ref.Remove(k);
            Ustaw(k, v);
        }

        internal void Ustaw(string k, object v)
        {
            W[k] = v;
            Zmiany.Add(k);
        }

        /// <summary>The object whose id the column holds (loaded on first use).</summary>
        internal object R(string k, Func<Obiekt> f)
        {
            if (Ref.TryGetValue(k, out Obiekt o)) return o;
            int? id = Int(k);
            if (id == null) return null;
            o = Sesja.Wczytaj(f, f().Pk + " = @p0", null, null, id).FirstOrDefault();
            if (o != null) Ref[k] = o;
            return o;
        }

        /// <summary>Points the column at an object; its id is written at Save, after the object itself.</summary>
        internal void SR(string k, object o)
        {
            if (o == null) S(k, null);
            else Ref[k] = (Obiekt)o;
        }

        internal Kolekcja D(string fk, Func<Obiekt> f)
        {
            if (!Dzieci.TryGetValue(fk, out Kolekcja k)) Dzieci[fk] = k = new Kolekcja(Sesja, f, this, fk);
            return k;
        }

        /// <summary>A currency kept by its symbol.</summary>
        internal CDNHeal.Waluta WalutaWg(string k) =>
            G<string>(k) == "" ? null : (CDNHeal.Waluta)Sesja.Wczytaj(Fabryka("CDN.Waluty"), "WNa_Symbol = @p0", null, null, G<string>(k)).FirstOrDefault();

        internal void UstawWalute(string k, object w) => S(k, w == null ? null : ((Obiekt)w).W["WNa_Symbol"]);

        /// <summary>Gives a new object its full number: symbol/counter/year.</summary>
        internal void Numeruj(string kolumna, string symbol, DateTime data)
        {
            if (G<string>(kolumna) != "") return;
            string rok = "/" + (data.Year < 1753 ? DateTime.Today.Year : data.Year);
            object n = Sesja.L.Wartosc("select count(*) from CDN." + Tabela + " where " + kolumna + " like @p0", symbol + "/%" + rok);
            S(kolumna, symbol + "/" + (Convert.ToInt32(n) + 1) + rok);
        }

        /// <summary>The symbol of a document definition, or null when there is none.</summary>
        internal string Definicja(int id) => (string)Sesja.L.Wartosc("select DDf_Symbol from CDN.DefDokumentow where DDf_DDfID = @p0", id);

        /// <summary>The objects of each ProgID.</summary>
        internal static Func<Obiekt> Fabryka(string ProgID)
        {
            switch (ProgID.ToUpperInvariant())
            {
                case "CDN.KONTRAHENCI": return () => new CDNHeal.KontrahentObj();
                case "CDN.DEFINICJEDOKUMENTOW": return () => new Prosty("DefDokumentow", "DDf_DDfID");
                case "CDN.CFGGRUPY": return () => new CDNHeal.CfgGrupaObj();
                case "CDN.KATEGORIE": return () => new CDNHeal.KategoriaObj();
                case "CDN.WALUTY": return () => new Prosty("Waluty", "WNa_WNaId");
                case "CDN.FORMYPLATNOSCI": return () => new OP_KASBOLib.FormaPlatnosciObj();
                case "CDN.DOKUMENTYHAMAG": return () => new CDNHlmn.DokumentObj();
                case "CDN.MAGAZYNY": return () => new Prosty("Magazyny", "Mag_MagId");
                case "CDN.PODARKUSZINWENNAG": return () => new CDNHlmn.ArkuszInwObj();
                case "CDN.TOWARY": return () => new CDNTwrb1.TowarObj();
                case "CDN.TWRGRUPY": return () => new CDNTwrb1.TwrGrupaObj("TwrGrupy");
                case "CDN.KONTAKTY": return () => new OP_CCRMLib.KontaktObj();
                case "CDN.RACHUNKI": return () => new Prosty("BnkRachunki", "BRa_BRaID");
                case "CDN.RAPORTYKB": return () => new OP_KASBOLib.RaportKBObj();
                case "CDN.ZAPISYKB": return () => new OP_KASBOLib.ZapisKBObj();
                case "CDN.REJESTRYVAT": return () => new CDNRVAT.VatObj();
                case "CDN.DELEGACJE": return () => new CDNRVAT.DelegacjaObj();
                case "CDN.DEKRETY": return () => new CDNKH.DekretObj();
                case "CDN.KONTA": return () => new CDNKH.KontoObj();
                case "CDN.DZIENNIKI": return () => new Prosty("Dzienniki", "Dzi_DziID");
                case "CDN.PRACOWNICY": return () => new CDNPrac.PracownikObj();
                case "CDNWYPLATY.WYPLATY": return () => new CDNWypb.WyplataObj();
                case "CDN.SERWISHAMAG": return () => new Prosty(null, null);
            }
            throw new ArgumentException("Nieznany ProgID: " + ProgID);
        }
    }

    /// <summary>The objects the code only finds and hands on (warehouse, currency, definition, account …).</summary>
    internal class Prosty : Obiekt, CDNHeal.DefinicjaDokumentu, CDNHeal.Waluta, CDNHlmn.Magazyn,
        CDNDave.IDziennik, CDNKONFIGLib.IKonfiguracja, OP_KASBOLib.Rachunek
    {
        internal Prosty(string tabela, string pk) : base(tabela, pk)
        {
        }
    }
}
