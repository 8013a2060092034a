/*
 * Imports trade and warehouse documents from the source database into the ERP.
 * importujZodleglejBazy loads the headers, skips those already logged with a non-zero ERP id, and
 * copies each remaining header's columns into a fresh instance's public fields. It then loads that
 * document's lines, hands it to the subclass's saveToERP and logs the result in
 * dbo.ImportDokumentow. The SQL constants build the order-correction queries, with rozliczono and
 * skorygowano spliced in as subqueries for settled and already-corrected quantities. The typed
 * tables hold source rows, order-correction lines, invoices and invoice lines still open to
 * correction.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Reflection;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Trade and warehouse documents: the import from the source database (tables Naglowek and
    /// Elements there) and the order corrections settled against sales invoices. Saving in the ERP
    /// is the program's subclass.
    /// </summary>
    public abstract class dsDokument : DataSet
    {
        // Quantity of an order-correction line already settled, and of an invoice line already
        // corrected (lines of the corrections bound to that invoice, same Lp; they are negative).
        private const string rozliczono = "ISNULL((select sum(Kzm_Ilosc) from CDN.KorektyZamowien where Kzm_TrEId = TrE_TrEId), 0)";
        /// <summary>
        /// It refers to alias f, so it only works inside a query that names CDN.TraElem as f, as
        /// getFakturaPozycjeDoKorekty does. Example: invoice line Lp 2 with correction lines of -3
        /// and -1 gives -4. rozliczono likewise needs TrE_TrEId of the outer row, and gives 0
        /// through ISNULL when nothing is settled.
        /// </summary>
        private const string skorygowano = "ISNULL((select sum(k.TrE_Ilosc) from CDN.TraElem k, CDN.TraNag n where n.TrN_TrNId = k.TrE_TrNId and n.TrN_ZwrId = f.TrE_TrNId and k.TrE_Lp = f.TrE_Lp), 0)";

        /// <summary>Deletes links whose correction document no longer exists.</summary>
        public const string porzadkujZamowieniaNaKorekte = "delete CDN.KorektyZamowien where not exists (select * from CDN.TraNag where TrN_TrNId = Kzm_KorId)";

        /// <summary>Order corrections with quantity still to settle; COND takes the schema's filter.</summary>
        public const string getListaZamowieniaNaKorekte = "select TrN_TrNId from CDN.TraNag where TrN_Anulowany = 0 COND and exists (select * from CDN.TraElem where TrE_TrNId = TrN_TrNId and TrE_Ilosc > " + rozliczono + ")";

        /// <summary>Lines of order corrections with their header; "and …" follows.</summary>
        public const string getZamowienieKorekta = "select TrN_TrNId, TrN_NumerPelny, TrN_PodId, TrN_MagZrdId, TrE_TrEId, TrE_TwrId, TrE_Ilosc - " + rozliczono + " as TrE_DoKorekty from CDN.TraElem, CDN.TraNag where TrN_TrNId = TrE_TrNId";

        /// <summary>Lines of an invoice with what can still be given back (negative); "and …" follows.</summary>
        public const string getFakturaPozycjeDoKorekty = "select TrE_Lp, TrE_TwrId, -(TrE_Ilosc + " + skorygowano + ") as TrE_DoKorekty, 0 as TrE_IloscKorektaProp from CDN.TraElem f where TrE_Ilosc > 0";

        /// <summary>
        /// Naglowek holds the source headers of a run. Each document's lines go into the new
        /// instance's Elements, not this instance's.
        /// </summary>
        public NaglowekDataTable Naglowek { get; } = new NaglowekDataTable();
        public ElementsDataTable Elements { get; } = new ElementsDataTable();
        public ListaTrnDataTable ListaTrn { get; } = new ListaTrnDataTable();
        public KorektaZamowieniaDataTable KorektaZamowienia { get; } = new KorektaZamowieniaDataTable();
        public FakturyDataTable Faktury { get; } = new FakturyDataTable();
        public FsDoKorektyDataTable FsDoKorekty { get; } = new FsDoKorektyDataTable();

        /// <summary>Header of the document being saved.</summary>
        public NaglowekRow currRow;

        // Header values of the document being saved, taken from the header columns of the same names.
        public int SellerId, TrN_Korekta, TrN_ZwrIdOpt;
        /// <summary>
        /// Filled by reflection in importujZodleglejBazy from header columns with exactly these
        /// names. A field whose column is missing or NULL keeps its initial value: empty text, 0,
        /// or DateTime.MinValue for the dates. Renaming a field silently stops it being filled.
        /// </summary>
        public string SellerTaxID = "", SellerName = "", SellerILN = "", SellerCode = "", SellerAccountNumber = "",
            SellerStreetAndNumber = "", SellerPostalCode = "", SellerCountry = "", SellerCityName = "",
            InvoiceCurrency = "", InvoiceNumber = "", InvoiceMag = "";
        public DateTime InvoiceDate, SalesDate, InvoicePaymentDueDate;

        protected dsDokument()
        {
            Tables.Add(Naglowek);
            Tables.Add(Elements);
            Tables.Add(ListaTrn);
            Tables.Add(KorektaZamowienia);
            Tables.Add(Faktury);
            Tables.Add(FsDoKorekty);
        }

        /// <summary>
        /// Called once per header that is imported. The returned instance receives currRow, the
        /// copied fields and its own Elements.
        /// </summary>
        public abstract dsDokument getNewDoc();

        public abstract dsSchematyImportu.ImportResoult saveToERP(bool loguj, dsSchematyImportu.ImportSchematRow schemat);

        /// <summary>
        /// Called once after the loop, with every result whose Id is not 0, and only when Isc_Parm3
        /// starts with "CRM:".
        /// </summary>
        public abstract dsSchematyImportu.ImportResoult addCRMTask(bool loguj, List<dsSchematyImportu.ImportResoult> list, dsSchematyImportu.ImportSchematRow schemat);

        public abstract void realizujListeKorektNaZamowienie(bool loguj, SqlConnection conn, dsSchematyImportu.ImportSchematRow schemat);

        /// <summary>
        /// Imports the source documents the schema selects (Isc_Warunek) and not imported before: each
        /// becomes a new document saved by saveToERP and logged in dbo.ImportDokumentow; with Isc_Parm3
        /// "CRM:…" the saved documents get a CRM task.
        /// </summary>
        public void importujZodleglejBazy(dsSchematyImportu.ImportSchematRow schemat, bool pokazListe, bool pokazPostep, dokForm lista, ImportZdalnyForm postep)
        {
            // Runs before Erp.conn is used by the duplicate check below.
            Erp.ERP.PolaczSql();
            // Headers left from a previous call are dropped before loading.
            Naglowek.Clear();
            dsSchematyImportu.wczytaj(Naglowek, schemat.Isc_Warunek.Trim());
            Log.LogAdd("Schemat " + schemat.Isc_Name + ", dokumentów w bazie źródłowej: " + Naglowek.Count);
            List<dsSchematyImportu.ImportResoult> wyniki = new List<dsSchematyImportu.ImportResoult>();
            foreach (NaglowekRow r in Naglowek)
            {
                // A header counts as done only when a log row for its source id has a non-zero
                // Imd_TrNId, so a logged failure does not block a retry. Source id 120 logged with
                // Imd_TrNId 0 is tried again; logged with 5531, it is skipped.
                if (Convert.ToInt32(Erp.Polecenie(Erp.conn, "select count(*) from dbo.ImportDokumentow where Imd_ZrodloId = @p0 and Imd_TrNId <> 0", r.TrN_TrNId)) > 0)
                {
                    continue;
                }

                dsDokument doc = getNewDoc();
                doc.currRow = r;
                // Only public instance fields of dsDokument are looked at, so fields added in a
                // subclass are not filled. currRow has no matching column and is passed over.
                foreach (FieldInfo pole in typeof(dsDokument).GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    // NULL columns are left out, so the field keeps its initial value.
                    if (Naglowek.Columns.Contains(pole.Name) && !r.IsNull(pole.Name))
                    {
                        // Convert.ChangeType turns the column value into the field's type, for
                        // example a decimal column into int SellerId, and throws when it cannot.
                        pole.SetValue(doc, Convert.ChangeType(r[pole.Name], pole.FieldType));
                    }
                }
                // The lines are read by the header's source id into the new document's own
                // Elements.
                dsSchematyImportu.wczytaj(doc.Elements, "TrN_TrNId = @Id", r.TrN_TrNId);

                // saveToERP gets loguj false; the number and id it returns are logged here either
                // way.
                dsSchematyImportu.ImportResoult wynik = doc.saveToERP(false, schemat);
                Log.LogAdd("Dokument " + r.TrN_NumerPelny + " [" + r.TrN_TrNId + "] zapisany jako " + wynik.Numer + " [" + wynik.Id + "]");
                // Every attempt gets a row, including those with Id 0, and a null Numer is stored
                // as an empty string. A retried document can therefore have several rows, and only
                // one with a non-zero id stops later runs.
                Erp.Polecenie(Erp.conn, "insert into dbo.ImportDokumentow (Imd_ZrodloId, Imd_TrNId, Imd_Numer) values (@p0, @p1, @p2)", r.TrN_TrNId, wynik.Id, wynik.Numer ?? "");
                // Only saved documents (Id not 0) are passed on to the CRM task.
                if (wynik.Id != 0)
                {
                    wyniki.Add(wynik);
                }
            }
            // With no saved document, no CRM task is made even when the schema asks for one.
            if (wyniki.Count > 0 && schemat.Isc_Parm3.StartsWith("CRM:"))
            {
                dsSchematyImportu.ImportResoult crm = addCRMTask(false, wyniki, schemat);
                Log.LogAdd("Zadanie CRM " + crm.Numer + " [" + crm.Id + "]");
            }
        }

        /// <summary>Runs the schema's PreQuery (SQL text) when it has one.</summary>
        public static void PreExecuteQuery(SqlConnection conn, string sql)
        {
            // Null or empty text does nothing. Otherwise the text is logged and then run as one
            // command on conn, which must already be open for ExecuteNonQuery.
            if (!String.IsNullOrEmpty(sql))
            {
                Log.LogAdd("PreQuery: " + sql);
                new SqlCommand(sql, conn).ExecuteNonQuery();
            }
        }

        public class NaglowekDataTable : TypedTable<NaglowekRow>
        {
            /// <summary>
            /// Only these columns are declared. The reflection step checks Naglowek.Columns at run
            /// time, so the Seller… and Invoice… fields are filled only when the loaded table has
            /// columns of those names.
            /// </summary>
            public NaglowekDataTable() : base("Naglowek", b => new NaglowekRow(b),
                "TrN_TrNId", typeof(int), "TrN_TypDokumentu", typeof(int), "TrN_PodId", typeof(int), "Trn_LocId", typeof(int),
                "TrN_FPlId", typeof(int), "TrN_DdfId", typeof(int), "TrN_Seria", typeof(string), "TrN_NumerPelny", typeof(string),
                "TrN_TypNB", typeof(int), "TrN_KursWal", typeof(decimal), "TrN_MagId", typeof(int), "TrN_Mag2Id", typeof(int),
                "TrN_NadrzDok", typeof(int), "TrN_Opis", typeof(string)) { }
        }

        /// <summary>Header of a source document; its other columns fill the Seller…/Invoice… fields.</summary>
        public class NaglowekRow : TypedRow
        {
            public NaglowekRow(DataRowBuilder b) : base(b) { }
            public int TrN_TrNId => Get<int>("TrN_TrNId");
            public int TrN_TypDokumentu => Get<int>("TrN_TypDokumentu");
            public int TrN_PodId => Get<int>("TrN_PodId");
            public int Trn_LocId => Get<int>("Trn_LocId");
            public int TrN_FPlId => Get<int>("TrN_FPlId");
            public int TrN_DdfId => Get<int>("TrN_DdfId");
            public string TrN_Seria => Get<string>("TrN_Seria");
            public string TrN_NumerPelny => Get<string>("TrN_NumerPelny");
            public int TrN_TypNB => Get<int>("TrN_TypNB");
            public decimal TrN_KursWal => Get<decimal>("TrN_KursWal");
            public int TrN_MagId => Get<int>("TrN_MagId");
            public int TrN_Mag2Id => Get<int>("TrN_Mag2Id");
            public int TrN_NadrzDok => Get<int>("TrN_NadrzDok");
            public string TrN_Opis => Get<string>("TrN_Opis");
        }

        public class ElementsDataTable : TypedTable<ElementsRow>
        {
            /// <summary>
            /// No TrN_TrNId column is declared here, though importujZodleglejBazy loads the lines
            /// by TrN_TrNId.
            /// </summary>
            public ElementsDataTable() : base("Elements", b => new ElementsRow(b),
                "OrgLp", typeof(int), "OptimaId", typeof(int), "OptimaKod", typeof(string), "EAN", typeof(string),
                "Code", typeof(string), "Name", typeof(string), "UnitOfMeasure", typeof(string), "Description", typeof(string),
                "InvoiceQuantity", typeof(decimal), "NetAmount", typeof(decimal), "NetAmountCurr", typeof(decimal),
                "TaxRate", typeof(decimal), "InvoiceUnitNetPrice", typeof(decimal), "InvoiceUnitPriceCurr", typeof(decimal)) { }
        }

        /// <summary>Line of a source document; OrgLp is the line of the original that a correction changes.</summary>
        public class ElementsRow : TypedRow
        {
            public ElementsRow(DataRowBuilder b) : base(b) { }
            /// <summary>
            /// These two columns have setters, as do EAN and Code below.
            /// </summary>
            public int OptimaId { get => Get<int>("OptimaId"); set => Set("OptimaId", value); }
            public string OptimaKod { get => Get<string>("OptimaKod"); set => Set("OptimaKod", value); }
            // EAN and Code read as null when the source gives none: the item look-up checks for null.
            public string EAN { get => IsNull("EAN") ? null : Get<string>("EAN"); set => Set("EAN", value); }
            public string Code { get => IsNull("Code") ? null : Get<string>("Code"); set => Set("Code", value); }
            public string Name => Get<string>("Name");
            public string UnitOfMeasure => Get<string>("UnitOfMeasure");
            public string Description => Get<string>("Description");
            public decimal InvoiceQuantity => Get<decimal>("InvoiceQuantity");
            public decimal NetAmount => Get<decimal>("NetAmount");
            public decimal NetAmountCurr => Get<decimal>("NetAmountCurr");
            public decimal TaxRate => Get<decimal>("TaxRate");
            public decimal InvoiceUnitNetPrice => Get<decimal>("InvoiceUnitNetPrice");
            public decimal InvoiceUnitPriceCurr => Get<decimal>("InvoiceUnitPriceCurr");
        }

        public class ListaTrnDataTable : TypedTable<ListaTrnRow>
        {
            /// <summary>
            /// Its single column matches the one column getListaZamowieniaNaKorekte selects.
            /// </summary>
            public ListaTrnDataTable() : base("ListaTrn", b => new ListaTrnRow(b), "TrN_TrNId", typeof(int)) { }
        }

        public class ListaTrnRow : TypedRow
        {
            public ListaTrnRow(DataRowBuilder b) : base(b) { }
            public int TrN_TrNId => Get<int>("TrN_TrNId");
        }

        public class KorektaZamowieniaDataTable : TypedTable<KorektaZamowieniaRow>
        {
            /// <summary>
            /// Columns match getZamowienieKorekta's select list, where TrE_DoKorekty is the line
            /// quantity minus rozliczono. Example: a line of 5 with 2 settled gives 3.
            /// </summary>
            public KorektaZamowieniaDataTable() : base("KorektaZamowienia", b => new KorektaZamowieniaRow(b),
                "TrN_TrNId", typeof(int), "TrN_NumerPelny", typeof(string), "TrN_PodId", typeof(int), "TrN_MagZrdId", typeof(int),
                "TrE_TrEId", typeof(int), "TrE_TwrId", typeof(int), "TrE_DoKorekty", typeof(double)) { }
        }

        /// <summary>Line of an order correction; TrE_DoKorekty is its quantity not yet settled.</summary>
        public class KorektaZamowieniaRow : TypedRow
        {
            public KorektaZamowieniaRow(DataRowBuilder b) : base(b) { }
            public int TrN_TrNId => Get<int>("TrN_TrNId");
            public string TrN_NumerPelny => Get<string>("TrN_NumerPelny");
            public int TrN_PodId => Get<int>("TrN_PodId");
            public int TrN_MagZrdId => Get<int>("TrN_MagZrdId");
            public int TrE_TrEId => Get<int>("TrE_TrEId");
            /// <summary>
            /// The only writable column of this row.
            /// </summary>
            public double TrE_DoKorekty { get => Get<double>("TrE_DoKorekty"); set => Set("TrE_DoKorekty", value); }
        }

        public class FakturyDataTable : TypedTable<FakturyRow>
        {
            public FakturyDataTable() : base("Faktury", b => new FakturyRow(b), "TrN_TrNId", typeof(int), "TrN_NumerPelny", typeof(string)) { }
        }

        public class FakturyRow : TypedRow
        {
            public FakturyRow(DataRowBuilder b) : base(b) { }
            public int TrN_TrNId => Get<int>("TrN_TrNId");
            public string TrN_NumerPelny => Get<string>("TrN_NumerPelny");
        }

        public class FsDoKorektyDataTable : TypedTable<FsDoKorektyRow>
        {
            /// <summary>
            /// Columns match getFakturaPozycjeDoKorekty, which starts TrE_IloscKorektaProp at 0.
            /// Example: a line of 10 with -4 already corrected gives TrE_DoKorekty -(10 + -4) = -6.
            /// </summary>
            public FsDoKorektyDataTable() : base("FsDoKorekty", b => new FsDoKorektyRow(b),
                "TrE_Lp", typeof(int), "TrE_TwrId", typeof(int), "TrE_DoKorekty", typeof(decimal), "TrE_IloscKorektaProp", typeof(double)) { }
        }

        /// <summary>Line of an invoice; TrE_DoKorekty is what can still be given back (negative).</summary>
        public class FsDoKorektyRow : TypedRow
        {
            public FsDoKorektyRow(DataRowBuilder b) : base(b) { }
            public int TrE_Lp { get => Get<int>("TrE_Lp"); set => Set("TrE_Lp", value); }
            public int TrE_TwrId => Get<int>("TrE_TwrId");
            public decimal TrE_DoKorekty { get => Get<decimal>("TrE_DoKorekty"); set => Set("TrE_DoKorekty", value); }
            public double TrE_IloscKorektaProp { get => Get<double>("TrE_IloscKorektaProp"); set => Set("TrE_IloscKorektaProp", value); }
        }
    }
}
