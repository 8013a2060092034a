using System.Linq;
using System.Data;
using System.Data.SqlClient;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Import schemas (table dbo.ImportSchematy of the ERP database): what to import, from where and how.
    /// </summary>
    public class dsSchematyImportu : DataSet
    {
        /// <summary>Which job a schema runs (column Isc_Rodzaj).</summary>
        public enum RodzajSchematu
        {
            Dokumenty = 1,
            RejestrVat = 2,
            Kasa = 3,
            Wms = 4,
            Kontrahenci = 5,
            Delegacje = 6,
            Umowy = 7,
            Dodatki = 8,
            KsiegowoscVat = 9,
            KsiegowoscDekrety = 10
        }

        /// <summary>Schemas that a job takes by default (column Isc_Domyslny).</summary>
        public enum SchematDomyslny
        {
            brak = 0,
            autoKorekta = 1,
            plany = 2
        }

        /// <summary>Id of the schema used for order corrections when none is marked autoKorekta.</summary>
        public static int IdSchematuKorekt = 0;

        public ImportSchematDataTable ImportSchemat { get; } = new ImportSchematDataTable();

        public dsSchematyImportu()
        {
            DataSetName = "dsSchematyImportu";
            Tables.Add(ImportSchemat);
        }

        public class ImportSchematDataTable : TypedTable<ImportSchematRow>
        {
            public ImportSchematDataTable() : base("ImportSchemat", b => new ImportSchematRow(b),
                "Isc_Name", typeof(string), "Isc_Rodzaj", typeof(int),
                "Isc_ImpRodzaj", typeof(int), "Isc_ImpTyp", typeof(int), "Isc_ImpKnt", typeof(int), "Isc_ImpMag", typeof(string),
                "Isc_ImpDDF", typeof(int), "Isc_ImpDokCheckIn", typeof(int), "Isc_ImpFpId", typeof(int),
                "Isc_Parm1", typeof(string), "Isc_Parm2", typeof(string), "Isc_Parm3", typeof(string),
                "Isc_Warunek", typeof(string), "Isc_PreQuery", typeof(string))
            {
            }
        }

        public class ImportSchematRow : TypedRow
        {
            public ImportSchematRow(DataRowBuilder b) : base(b) { }
            public string Isc_Name => Get<string>("Isc_Name");
            public RodzajSchematu Isc_Rodzaj => (RodzajSchematu)Get<int>("Isc_Rodzaj");
            public int Isc_ImpRodzaj => Get<int>("Isc_ImpRodzaj");
            public int Isc_ImpTyp => Get<int>("Isc_ImpTyp");
            public int Isc_ImpKnt => Get<int>("Isc_ImpKnt");
            public string Isc_ImpMag => Get<string>("Isc_ImpMag");
            public int Isc_ImpDDF => Get<int>("Isc_ImpDDF");
            public int Isc_ImpDokCheckIn => Get<int>("Isc_ImpDokCheckIn");
            public int Isc_ImpFpId => Get<int>("Isc_ImpFpId");
            public string Isc_Parm1 => Get<string>("Isc_Parm1");
            public string Isc_Parm2 => Get<string>("Isc_Parm2");
            public string Isc_Parm3 => Get<string>("Isc_Parm3");
            /// <summary>WHERE text that narrows the rows read from the source database; empty for all.</summary>
            public string Isc_Warunek => Get<string>("Isc_Warunek");
            public string Isc_PreQuery => Get<string>("Isc_PreQuery");
        }

        /// <summary>Result of saving one imported row in the ERP.</summary>
        public class ImportResoult
        {
            public int Id;
            public string Numer;
            public int Type;
            public decimal OldValue;
            public decimal NewValue;

            public ImportResoult()
            {
            }

            public ImportResoult(int id, string numer, int type)
            {
                Id = id;
                Numer = numer;
                Type = type;
            }
        }

        private static ImportSchematRow[] pobierz(SqlConnection conn, string warunek, string nazwa, object wartosc)
        {
            dsSchematyImportu ds = new dsSchematyImportu();
            SqlDataAdapter adapter = new SqlDataAdapter("select * from dbo.ImportSchematy where " + warunek + " order by Isc_Id", conn);
            adapter.SelectCommand.Parameters.AddWithValue(nazwa, wartosc);
            adapter.Fill(ds.ImportSchemat);
            ImportSchematRow[] wynik = ds.ImportSchemat.ToArray();
            return wynik.Length == 0 ? null : wynik;
        }

        /// <summary>
        /// Fills a typed table from the source database's table of the same name, narrowed by warunek
        /// (WHERE text, empty for all) in which @Id stands for id.
        /// </summary>
        public static void wczytaj(DataTable tabela, string warunek, object id = null)
        {
            SqlDataAdapter adapter = new SqlDataAdapter("select * from " + tabela.TableName + (warunek != "" ? " where " + warunek : ""), Erp.remoteConn);
            if (id != null) adapter.SelectCommand.Parameters.AddWithValue("@Id", id);
            adapter.Fill(tabela);
        }

        /// <summary>Logs the result of saving one imported row.</summary>
        internal static void loguj(string co, ImportResoult w)
        {
            Log.LogAdd(co + ": " + (w == null ? "brak wyniku" : w.Id + " " + w.Numer));
        }

        /// <summary>The schemas marked as default for the given job, or null when there are none.</summary>
        public static ImportSchematRow[] getSchematy(SchematDomyslny s, SqlConnection conn)
        {
            return pobierz(conn, "Isc_Domyslny = @Domyslny", "@Domyslny", (int)s);
        }

        /// <summary>The schema of the given name, or null.</summary>
        public static ImportSchematRow getSchemat(string nazwa, SqlConnection conn)
        {
            return pobierz(conn, "Isc_Name = @Name", "@Name", nazwa)?[0];
        }

        /// <summary>The schema set for order corrections in the program's settings.</summary>
        public static ImportSchematRow getSchematKorektaZamowien()
        {
            return pobierz(Erp.conn, "Isc_Id = @Id", "@Id", IdSchematuKorekt)?[0];
        }

        /// <summary>The schema of the purchase plans.</summary>
        public static ImportSchematRow getSchematPlany()
        {
            return getSchematy(SchematDomyslny.plany, Erp.conn)?[0];
        }
    }
}
