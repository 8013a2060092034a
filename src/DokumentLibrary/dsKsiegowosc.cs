/*
 * Runs one accounting import. importuj reads the source headers a schema selects and lists them in
 * dbo.ImpBiezace. It then lets the caller check earlier imports, drops headers logged as skipped,
 * and loads their lines and the ERP's last posted journal date before handing the run to the
 * subclass's save methods. The typed tables carry the source VAT and journal rows, the chart of
 * accounts filled by pobierzKonta, and import-log rows. dodajImportDoLoga and wycofajLoga add and
 * remove dbo.ImpElem entries, which decide what later runs skip. The static lists and flag are
 * shared by every instance in the process.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using DokumentLibraryCore;

namespace DokumentLibrary
{
    /// <summary>
    /// Accounting import: VAT records and journal entries read from the source database, the import
    /// log (dbo.ImpElem) and the ERP's chart of accounts. The program's subclass saves them in the ERP.
    /// </summary>
    public abstract class dsKsiegowosc : DataSet
    {
        /// <summary>
        /// Stored as its integer value in ImB_Rodzaj, ImE_Rodzaj and MaD_Rodzaj, so DEKRET is 0 and
        /// VAT is 1; reordering the members changes the meaning of rows already in those tables.
        /// </summary>
        public enum RodzajImportu
        {
            DEKRET,
            VAT
        }

        /// <summary>
        /// Stored as an integer in ImE_Stan; importuj removes from the run every header whose log
        /// entry for the same kind has POMIN (1), from any session.
        /// </summary>
        public enum StanImportu
        {
            ZAIMPORTOWANY,
            POMIN
        }

        /// <summary>
        /// Read by VatNagRow.VaN_Rejestr for rows with an empty register; being static, one value
        /// serves every instance and every schema run in the process.
        /// </summary>
        public static string DefaultRejestrVAT = "";
        /// <summary>Source ids of headers that failed; later runs of the process skip them.</summary>
        public static List<int> bledy = new List<int>();
        /// <summary>
        /// Static like bledy, so it keeps its entries across imports and instances in the same
        /// process.
        /// </summary>
        public static List<string> bledyNumery = new List<string>();
        /// <summary>Stops the journal import after the current header.</summary>
        public static bool Przerwij;
        /// <summary>Set when the source rows could not be read; no journal entry is then imported.</summary>
        public bool Bledne;
        /// <summary>The ERP's last date of posted (not buffered) journal entries.</summary>
        public DateTime ostatnieKsiegowanie;

        /// <summary>
        /// Each table is created once per instance and added to Tables by the constructor, so the
        /// getters always return the table that Clear and the SQL fills work on.
        /// </summary>
        public VatNagDataTable VatNag { get; } = new VatNagDataTable();
        public VatElemDataTable VatElem { get; } = new VatElemDataTable();
        public DekNagDataTable DekNag { get; } = new DekNagDataTable();
        public DekElemDataTable DekElem { get; } = new DekElemDataTable();
        public KontaDataTable Konta { get; } = new KontaDataTable();
        public ImportElemDataTable ImportElem { get; } = new ImportElemDataTable();

        /// <summary>
        /// Because all six tables belong to this DataSet, the Clear call in importuj's error
        /// handler empties them together.
        /// </summary>
        public dsKsiegowosc()
        {
            Tables.Add(VatNag);
            Tables.Add(VatElem);
            Tables.Add(DekNag);
            Tables.Add(DekElem);
            Tables.Add(Konta);
            Tables.Add(ImportElem);
        }

        /// <summary>
        /// importuj passes porcja from Isc_Parm2 (0 when empty) and SessionAfterEach true unless
        /// Isc_Parm3 is exactly "1", along with the schema itself.
        /// </summary>
        public abstract void saveVatToOptima(int impSesja, int porcja = 0, bool SessionAfterEach = true, dsSchematyImportu.ImportSchematRow schemat = null);
        /// <summary>
        /// importuj calls this with ile 0, empty rodzaj and rejestr, a date range from
        /// DateTime.MinValue to DateTime.MaxValue and rozliczaj true.
        /// </summary>
        public abstract void saveDekToOptima(int impSesja, int paczka, bool sesjaPoKazdymZapisie, int ile, string rodzaj, string rejestr, DateTime odDek, DateTime doDek, bool rozliczaj);
        public abstract void usunVatOptima(int Id);
        public abstract void usunDekretOptima(int Id);

        /// <summary>
        /// Runs an accounting schema (KsiegowoscVat or KsiegowoscDekrety): a new import session, the
        /// headers of the source table narrowed by Isc_Warunek, the check of those imported before
        /// (sprawdzZmienione, the subclass's SprawdzZmienioneZapisy), then the save of the rest without
        /// the skipped ones. Isc_Parm1: default VAT register; Isc_Parm2: portion size (empty: one
        /// portion); Isc_Parm3 "1": one save per portion instead of one per record.
        /// </summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat, Action<RodzajImportu, int> sprawdzZmienione)
        {
            // Every schema kind other than KsiegowoscVat runs as a journal import.
            RodzajImportu r = schemat.Isc_Rodzaj == dsSchematyImportu.RodzajSchematu.KsiegowoscVat ? RodzajImportu.VAT : RodzajImportu.DEKRET;
            bool vat = r == RodzajImportu.VAT;
            DataTable nag = vat ? VatNag : DekNag;
            // The header id and accounting-identifier column names differ between the VAT and
            // journal tables, so both are picked once here and reused in the SQL below.
            string idNag = vat ? "VaN_VaNID" : "DeN_DeNId", ident = vat ? "VaN_IdentKsieg" : "DeN_IdentKsieg";
            // zNag is reused for the line query, so lines are read for the same headers the
            // condition selects. An empty Isc_Warunek becomes "1 = 1" to keep the WHERE valid; for
            // a VAT run this gives " from VatNag where 1 = 1".
            string zNag = " from " + nag.TableName + " where " + (schemat.Isc_Warunek == "" ? "1 = 1" : schemat.Isc_Warunek);
            // The session number is one more than the largest ImE_ImpId logged so far, or 1 when
            // dbo.ImpElem is empty; for example, max 41 gives session 42. It is taken before the
            // try, so the save calls below get it even when reading fails.
            int impSesja = Convert.ToInt32(Erp.Polecenie(Erp.conn, "select ISNULL(max(ImE_ImpId), 0) + 1 from dbo.ImpElem"));
            Log.LogAdd("Import księgowy " + schemat.Isc_Name + ", sesja " + impSesja);
            try
            {
                // Loads the headers chosen by Isc_Warunek into nag.
                dsSchematyImportu.wczytaj(nag, schemat.Isc_Warunek);
                // The headers of this import are listed in the ERP database for the views of the
                // headers imported before.
                Erp.Polecenie(Erp.conn, "delete dbo.ImpBiezace where ImB_Rodzaj = @p0", (int)r);
                foreach (DataRow row in nag.Rows)
                {
                    // One insert per loaded header, before any skipped header is removed, so
                    // skipped documents are listed too.
                    Erp.Polecenie(Erp.conn, "insert into dbo.ImpBiezace (ImB_Rodzaj, ImB_DokId, ImB_IdentKsieg) values (@p0, @p1, @p2)", (int)r, row[idNag], row[ident]);
                }
                // Runs after ImpBiezace is filled and before the skipped list is read, so POMIN
                // entries the callback writes to dbo.ImpElem are taken into account by the removal
                // step below.
                sprawdzZmienione(r, impSesja);
                DataTable pominiete = new DataTable();
                // Reads the source ids logged as POMIN for this import kind across all sessions,
                // from the ERP connection.
                SqlDataAdapter pomin = new SqlDataAdapter("select ImE_DokId from dbo.ImpElem where ImE_Stan = @p0 and ImE_Rodzaj = @p1", Erp.conn);
                pomin.SelectCommand.Parameters.AddWithValue("@p0", (int)StanImportu.POMIN);
                pomin.SelectCommand.Parameters.AddWithValue("@p1", (int)r);
                pomin.Fill(pominiete);
                foreach (DataRow p in pominiete.Rows)
                {
                    // Select builds a filter expression with the numeric id, for example
                    // "VaN_VaNID = 17" when p[0] is 17. It returns an array, so removing rows
                    // inside the loop does not disturb the iteration. Removed headers never reach
                    // the save methods.
                    foreach (DataRow row in nag.Select(idNag + " = " + p[0])) nag.Rows.Remove(row);
                }
                string el = vat ? "VatElem where VaT_VaNID" : "DekElem where DeE_DeNId";
                // Lines are read over Erp.remoteConn with a subquery on the same condition, for
                // example "select * from VatElem where VaT_VaNID in (select VaN_VaNID from VatNag
                // where 1 = 1)". The subquery uses zNag, so lines of headers removed above are
                // still loaded into the line table.
                new SqlDataAdapter("select * from " + el + " in (select " + idNag + zNag + ")", Erp.remoteConn).Fill(vat ? VatElem : DekElem);
                // Only entries with DeN_Bufor = 0 count. With none, max yields a value that is not
                // a DateTime, and ostatnieKsiegowanie becomes DateTime.MinValue.
                object data = Erp.Polecenie(Erp.conn, "select max(DeN_DataOpe) from CDN.DekretyNag where DeN_Bufor = 0");
                ostatnieKsiegowanie = data is DateTime ? (DateTime)data : DateTime.MinValue;
            }
            catch (Exception exc)
            {
                // Any read failure is logged, Bledne is set and Clear empties all six tables. The
                // save step below still runs, but with no rows; rows already written to
                // dbo.ImpBiezace stay.
                Log.LogAdd("Błąd odczytu danych do importu " + exc, LogType.Error);
                Bledne = true;
                Clear();
            }
            // Parsed after the try, so int.Parse on non-numeric text throws here, outside the
            // handler. Empty gives 0 and "50" gives 50.
            int porcja = schemat.Isc_Parm2 == "" ? 0 : int.Parse(schemat.Isc_Parm2);
            // Only the exact text "1" turns the per-record save off; "0", "" or "yes" all give
            // true.
            bool poKazdym = schemat.Isc_Parm3 != "1";
            if (vat)
            {
                saveVatToOptima(impSesja, porcja, poKazdym, schemat);
            }
            else
            {
                saveDekToOptima(impSesja, porcja, poKazdym, 0, "", "", DateTime.MinValue, DateTime.MaxValue, true);
            }
        }

        /// <summary>Fills Konta from the ERP's chart of accounts, narrowed by a WHERE text.</summary>
        public void pobierzKonta(string warunki)
        {
            // Clearing first means Konta holds only the accounts of the latest call.
            Konta.Clear();
            // warunki is placed as written after WHERE, so it must be a complete condition on the
            // ERP's Acc_ columns. The aliases give Fill the names Id, Numer, Nazwa and Nadrzedne
            // that Konta declares.
            new SqlDataAdapter("select Acc_AccId as Id, Acc_Numer as Numer, Acc_Nazwa as Nazwa, Acc_ParId as Nadrzedne from CDN.Konta where " + warunki, Erp.conn).Fill(Konta);
        }

        /// <summary>Writes a row of the import log and gives its id.</summary>
        public int dodajImportDoLoga(RodzajImportu rodzaj, int id, int erpId, int impSesja, StanImportu stan)
        {
            // ImE_TSImport takes the local clock time at the moment of the insert.
            Erp.Polecenie(Erp.conn, "insert into dbo.ImpElem (ImE_ImpId, ImE_Rodzaj, ImE_DokId, ImE_OptimaId, ImE_Stan, ImE_TSImport) values (@p0, @p1, @p2, @p3, @p4, @p5)",
                impSesja, (int)rodzaj, id, erpId, (int)stan, DateTime.Now);
            // The id returned is the largest ImE_Id in the table after the insert, read by a
            // second statement.
            return Convert.ToInt32(Erp.Polecenie(Erp.conn, "select max(ImE_Id) from dbo.ImpElem"));
        }

        /// <summary>Withdraws a log entry, so the document is imported again.</summary>
        public void wycofajLoga(ImportElemRow row)
        {
            // Only the row with that ImE_Id is removed; deleting a POMIN entry this way lets
            // importuj include that document again in later runs.
            Erp.Polecenie(Erp.conn, "delete dbo.ImpElem where ImE_Id = @p0", row.ImE_Id);
        }

        /// <summary>The ERP's journal for a source journal symbol; the symbol itself when not mapped.</summary>
        public string getMapDziennik(string dziennik, RodzajImportu rodzaj)
        {
            // Looks up the mapping by import kind and source symbol together, so the same symbol
            // can map differently for VAT and journal imports.
            object symbol = Erp.Polecenie(Erp.conn, "select MaD_Erp from dbo.MapDziennik where MaD_Rodzaj = @p0 and MaD_Zrodlo = @p1", (int)rodzaj, dziennik);
            // A missing row (null) and a NULL MaD_Erp (DBNull) both fall back to the source symbol
            // unchanged.
            return symbol == null || symbol is DBNull ? dziennik : symbol.ToString();
        }

        /// <summary>
        /// Column names and types are passed in pairs; they must match the source columns the load
        /// fills. The table name VatNag is also the source table that importuj's SQL queries
        /// through nag.TableName.
        /// </summary>
        public class VatNagDataTable : TypedTable<VatNagRow>
        {
            public VatNagDataTable() : base("VatNag", b => new VatNagRow(b),
                "VaN_VaNID", typeof(int), "VaN_Dokument", typeof(string), "VaN_IdentKsieg", typeof(string), "VaN_Typ", typeof(int),
                "VaN_KntNip", typeof(string), "VaN_KntKod", typeof(string), "VaN_Rejestr", typeof(string), "VaN_DeklRokMies", typeof(int),
                "VaN_DataWys", typeof(DateTime), "VaN_DataZap", typeof(DateTime), "VaN_DataOpe", typeof(DateTime),
                "VaN_RozliczacVat7", typeof(int), "VaN_RozliczacVatUE", typeof(int), "VaN_Rolnik", typeof(int), "VaN_Finalny", typeof(int),
                "VaN_Fiskalna", typeof(int), "VaN_Export", typeof(int), "VaN_Detal", typeof(int), "VaN_Kategoria", typeof(string),
                "VaN_Korekta", typeof(int), "VaN_KorektaDo", typeof(string), "VaN_KorektaVAT", typeof(int), "VaN_FPNazwa", typeof(string),
                "VaN_TerminPlatn", typeof(DateTime))
            {
            }
        }

        public class VatNagRow : TypedRow
        {
            public VatNagRow(DataRowBuilder b) : base(b) { }
            public int VaN_VaNID => Get<int>("VaN_VaNID");
            public string VaN_Dokument => Get<string>("VaN_Dokument");
            public string VaN_IdentKsieg => Get<string>("VaN_IdentKsieg");
            public int VaN_Typ => Get<int>("VaN_Typ");
            public string VaN_KntNip => Get<string>("VaN_KntNip");
            public string VaN_KntKod => Get<string>("VaN_KntKod");
            /// <summary>Empty: the schema's default register (DefaultRejestrVAT).</summary>
            public string VaN_Rejestr => Get<string>("VaN_Rejestr") == "" ? DefaultRejestrVAT : Get<string>("VaN_Rejestr");
            public int VaN_DeklRokMies => Get<int>("VaN_DeklRokMies");
            public DateTime VaN_DataWys => Get<DateTime>("VaN_DataWys");
            public DateTime VaN_DataZap => Get<DateTime>("VaN_DataZap");
            public DateTime VaN_DataOpe => Get<DateTime>("VaN_DataOpe");
            public int VaN_RozliczacVat7 => Get<int>("VaN_RozliczacVat7");
            public int VaN_RozliczacVatUE => Get<int>("VaN_RozliczacVatUE");
            public int VaN_Rolnik => Get<int>("VaN_Rolnik");
            public int VaN_Finalny => Get<int>("VaN_Finalny");
            public int VaN_Fiskalna => Get<int>("VaN_Fiskalna");
            public int VaN_Export => Get<int>("VaN_Export");
            public int VaN_Detal => Get<int>("VaN_Detal");
            public string VaN_Kategoria => Get<string>("VaN_Kategoria");
            public int VaN_Korekta => Get<int>("VaN_Korekta");
            public string VaN_KorektaDo => Get<string>("VaN_KorektaDo");
            public int VaN_KorektaVAT => Get<int>("VaN_KorektaVAT");
            public string VaN_FPNazwa => Get<string>("VaN_FPNazwa");
            public DateTime VaN_TerminPlatn => Get<DateTime>("VaN_TerminPlatn");
        }

        /// <summary>
        /// VaT_VaNID links each line to its VatNag header and is the column importuj's line query
        /// filters on; VatElemRow gives no property for it.
        /// </summary>
        public class VatElemDataTable : TypedTable<VatElemRow>
        {
            public VatElemDataTable() : base("VatElem", b => new VatElemRow(b),
                "VaT_VaNID", typeof(int), "VaT_Stawka", typeof(double), "VaT_Flaga", typeof(int), "VaT_Netto", typeof(decimal),
                "VaT_VAT", typeof(decimal), "VaT_Kategoria", typeof(string), "VaT_KatOpis", typeof(string), "VaT_RodzajZakupu", typeof(int),
                "VaT_Odliczenia", typeof(int), "VaT_WartoscZak", typeof(decimal))
            {
            }
        }

        public class VatElemRow : TypedRow
        {
            public VatElemRow(DataRowBuilder b) : base(b) { }
            public double VaT_Stawka => Get<double>("VaT_Stawka");
            public int VaT_Flaga => Get<int>("VaT_Flaga");
            public decimal VaT_Netto => Get<decimal>("VaT_Netto");
            public decimal VaT_VAT => Get<decimal>("VaT_VAT");
            public string VaT_Kategoria => Get<string>("VaT_Kategoria");
            public string VaT_KatOpis => Get<string>("VaT_KatOpis");
            public int VaT_RodzajZakupu => Get<int>("VaT_RodzajZakupu");
            public int VaT_Odliczenia => Get<int>("VaT_Odliczenia");
            public decimal VaT_WartoscZak => Get<decimal>("VaT_WartoscZak");
        }

        public class DekNagDataTable : TypedTable<DekNagRow>
        {
            /// <summary>
            /// DekNag is also the source table name used in importuj's SQL; DeN_DeNId is matched by
            /// DeE_DeNId in DekElem.
            /// </summary>
            public DekNagDataTable() : base("DekNag", b => new DekNagRow(b),
                "DeN_DeNId", typeof(int), "DeN_OObId", typeof(int), "DeN_Dziennik", typeof(string), "DeN_Dokument", typeof(string),
                "DeN_IdentKsieg", typeof(string), "DeN_DataDok", typeof(DateTime), "DeN_DataOpe", typeof(DateTime), "DeN_DataWys", typeof(DateTime),
                "DeN_Kategoria", typeof(string), "DeN_Storno", typeof(int))
            {
            }
        }

        public class DekNagRow : TypedRow
        {
            public DekNagRow(DataRowBuilder b) : base(b) { }
            public int DeN_DeNId => Get<int>("DeN_DeNId");
            public int DeN_OObId => Get<int>("DeN_OObId");
            public string DeN_Dziennik => Get<string>("DeN_Dziennik");
            public string DeN_Dokument => Get<string>("DeN_Dokument");
            public string DeN_IdentKsieg => Get<string>("DeN_IdentKsieg");
            public DateTime DeN_DataDok => Get<DateTime>("DeN_DataDok");
            public DateTime DeN_DataOpe => Get<DateTime>("DeN_DataOpe");
            public DateTime DeN_DataWys => Get<DateTime>("DeN_DataWys");
            public string DeN_Kategoria => Get<string>("DeN_Kategoria");
            public int DeN_Storno => Get<int>("DeN_Storno");
        }

        public class DekElemDataTable : TypedTable<DekElemRow>
        {
            /// <summary>
            /// DeE_DeNId links the line to its DekNag header and is what importuj's line query
            /// filters on; DekElemRow has no property for it.
            /// </summary>
            public DekElemDataTable() : base("DekElem", b => new DekElemRow(b),
                "DeE_DeNId", typeof(int), "DeE_Dokument", typeof(string), "DeE_KontoWn", typeof(string), "DeE_KontoMa", typeof(string),
                "DeE_Kwota", typeof(decimal), "DeE_Kategoria", typeof(string), "DeE_Waluta", typeof(string), "DeE_KwotaWal", typeof(decimal),
                "DeE_KursWal", typeof(decimal), "DeE_Rozrachunki", typeof(int))
            {
            }
        }

        public class DekElemRow : TypedRow
        {
            public DekElemRow(DataRowBuilder b) : base(b) { }
            public string DeE_Dokument => Get<string>("DeE_Dokument");
            public string DeE_KontoWn => Get<string>("DeE_KontoWn");
            public string DeE_KontoMa => Get<string>("DeE_KontoMa");
            public decimal DeE_Kwota => Get<decimal>("DeE_Kwota");
            public string DeE_Kategoria => Get<string>("DeE_Kategoria");
            /// <summary>
            /// The only column of this row with a setter.
            /// </summary>
            public string DeE_Waluta { get => Get<string>("DeE_Waluta"); set => Set("DeE_Waluta", value); }
            public decimal DeE_KwotaWal => Get<decimal>("DeE_KwotaWal");
            public decimal DeE_KursWal => Get<decimal>("DeE_KursWal");
            public int DeE_Rozrachunki => Get<int>("DeE_Rozrachunki");
        }

        public class KontaDataTable : TypedTable<KontaRow>
        {
            /// <summary>
            /// These names match the aliases in pobierzKonta's SELECT, which is how Fill maps the
            /// ERP's Acc_ columns onto this table.
            /// </summary>
            public KontaDataTable() : base("Konta", b => new KontaRow(b),
                "Id", typeof(int), "Numer", typeof(string), "Nazwa", typeof(string), "Nadrzedne", typeof(int))
            {
            }
        }

        public class KontaRow : TypedRow
        {
            public KontaRow(DataRowBuilder b) : base(b) { }
            public int Id => Get<int>("Id");
            public string Numer => Get<string>("Numer");
            public string Nazwa => Get<string>("Nazwa");
            public int Nadrzedne => Get<int>("Nadrzedne");
        }

        public class ImportElemDataTable : TypedTable<ImportElemRow>
        {
            /// <summary>
            /// Mixes log columns (ImE_Id, ImE_OptimaId, timestamps) with IdentyfikatorKsiegowy and
            /// NewDokId; wycofajLoga uses only ImE_Id.
            /// </summary>
            public ImportElemDataTable() : base("ImportElem", b => new ImportElemRow(b),
                "ImE_Id", typeof(int), "IdentyfikatorKsiegowy", typeof(string), "NewDokId", typeof(int), "ImE_OptimaId", typeof(int),
                "ImE_TSImport", typeof(DateTime), "ImE_TSOptima", typeof(DateTime))
            {
            }
        }

        public class ImportElemRow : TypedRow
        {
            public ImportElemRow(DataRowBuilder b) : base(b) { }
            public int ImE_Id => Get<int>("ImE_Id");
            public string IdentyfikatorKsiegowy => Get<string>("IdentyfikatorKsiegowy");
            public int NewDokId => Get<int>("NewDokId");
            public int ImE_OptimaId => Get<int>("ImE_OptimaId");
            public DateTime ImE_TSImport => Get<DateTime>("ImE_TSImport");
            public DateTime ImE_TSOptima => Get<DateTime>("ImE_TSOptima");
        }
    }
}
