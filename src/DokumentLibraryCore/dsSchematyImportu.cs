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
                "Isc_Id", typeof(int), "Isc_Name", typeof(string), "Isc_Rodzaj", typeof(int), "Isc_Domyslny", typeof(int),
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
            public int Isc_Id { get => Get<int>("Isc_Id"); set => Set("Isc_Id", value); }
            public string Isc_Name { get => Get<string>("Isc_Name"); set => Set("Isc_Name", value); }
            public RodzajSchematu Isc_Rodzaj { get => (RodzajSchematu)Get<int>("Isc_Rodzaj"); set => Set("Isc_Rodzaj", (int)value); }
            public int Isc_ImpRodzaj { get => Get<int>("Isc_ImpRodzaj"); set => Set("Isc_ImpRodzaj", value); }
            public int Isc_ImpTyp { get => Get<int>("Isc_ImpTyp"); set => Set("Isc_ImpTyp", value); }
            public int Isc_ImpKnt { get => Get<int>("Isc_ImpKnt"); set => Set("Isc_ImpKnt", value); }
            public string Isc_ImpMag { get => Get<string>("Isc_ImpMag"); set => Set("Isc_ImpMag", value); }
            public int Isc_ImpDDF { get => Get<int>("Isc_ImpDDF"); set => Set("Isc_ImpDDF", value); }
            public int Isc_ImpDokCheckIn { get => Get<int>("Isc_ImpDokCheckIn"); set => Set("Isc_ImpDokCheckIn", value); }
            public int Isc_ImpFpId { get => Get<int>("Isc_ImpFpId"); set => Set("Isc_ImpFpId", value); }
            public string Isc_Parm1 { get => Get<string>("Isc_Parm1"); set => Set("Isc_Parm1", value); }
            public string Isc_Parm2 { get => Get<string>("Isc_Parm2"); set => Set("Isc_Parm2", value); }
            public string Isc_Parm3 { get => Get<string>("Isc_Parm3"); set => Set("Isc_Parm3", value); }
            /// <summary>WHERE text that narrows the rows read from the source database; empty for all.</summary>
            public string Isc_Warunek { get => Get<string>("Isc_Warunek"); set => Set("Isc_Warunek", value); }
            public string Isc_PreQuery { get => Get<string>("Isc_PreQuery"); set => Set("Isc_PreQuery", value); }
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
            ImportSchematRow[] wynik = new ImportSchematRow[ds.ImportSchemat.Count];
            ds.ImportSchemat.Rows.CopyTo(wynik, 0);
            return wynik.Length == 0 ? null : wynik;
        }

        /// <summary>
        /// Fills a typed table from the source database's table of the same name, narrowed by warunek
        /// (WHERE text, empty for all) in which @Id stands for id.
        /// </summary>
        internal static void wczytaj(DataTable tabela, string warunek, object id = null)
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
