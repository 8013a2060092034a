/*
 * Tests that seed source headers (Naglowek) and lines (Elements) through Erp.remoteConn and ERP
 * tables through Erp.conn, run an import or the order-correction routine, and compare query rows
 * with expected strings. Each test starts from Baza.Nowa(). The helpers read a new row's id back
 * as the table's max id, so they rely on inserts happening one after another. Settings that a test
 * changes are put back in a finally block, so a failing import does not leak them into later
 * tests.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using DokumentLibraryCore;
using Xunit;

namespace optimaEdi.Tests
{
    /// <summary>Documents from the source database (Naglowek, Elements), order corrections, purchase plans.</summary>
    public class DokumentyTests
    {
        private static object E(string sql, params object[] p) => Baza.Sql(Erp.conn, sql, p);
        private static int I(string sql, params object[] p) => Convert.ToInt32(E(sql, p));

        /// <summary>Rows of a query on the ERP database, each as its values joined by "|" (dates as yyyy-MM-dd).</summary>
        private static List<string> W(string sql, params object[] p) => Baza.Wiersze(Erp.conn, sql, p);

        /// <summary>An import schema of the documents kind.</summary>
        private static dsSchematyImportu.ImportSchematRow Schemat(string nazwa, int typ, string warunek, int domyslny = 0, string parm3 = "", string preQuery = "")
        {
            // The schema is written as a row and then read back through getSchemat by name, so the
            // test works with the row as the program loads it. Isc_Rodzaj is fixed at 1 here;
            // type, default kind, Parm3, condition and preQuery come from the caller.
            E("insert into dbo.ImportSchematy (Isc_Name, Isc_Rodzaj, Isc_Domyslny, Isc_ImpTyp, Isc_ImpDokCheckIn, Isc_Parm3, Isc_Warunek, Isc_PreQuery) " +
                "values (@p0, 1, @p1, @p2, 2, @p3, @p4, @p5)", nazwa, domyslny, typ, parm3, warunek, preQuery);
            return dsSchematyImportu.getSchemat(nazwa, Erp.conn);
        }

        /// <summary>A source document: header columns "A, B" with their values, gives its id.</summary>
        private static int Dokument(string kolumny, params object[] w)
        {
            // One placeholder is built per value, so kolumny must name exactly w.Length columns.
            // For example, "A, B" with two values gives "values (@p0, @p1)".
            Baza.Sql(Erp.remoteConn, "insert into Naglowek (" + kolumny + ") values (" + string.Join(", ", w.Select((v, i) => "@p" + i)) + ")", w);
            // The id is the highest in Naglowek, which is the row just inserted only while nothing
            // else writes to that table in between.
            return Convert.ToInt32(Baza.Sql(Erp.remoteConn, "select max(TrN_TrNId) from Naglowek"));
        }

        /// <summary>A line of source document dok.</summary>
        private static void Linia(int dok, string kolumny, params object[] w) =>
            Baza.Sql(Erp.remoteConn, "insert into Elements (TrN_TrNId, " + kolumny + ") values (@p0, " + string.Join(", ", w.Select((v, i) => "@p" + (i + 1))) + ")",
                new object[] { dok }.Concat(w).ToArray());

        /// <summary>The ERP document that source document dok became.</summary>
        private static int Erp_(int dok) => I("select Imd_TrNId from dbo.ImportDokumentow where Imd_ZrodloId = @p0", dok);

        /// <summary>
        /// The code doubles as the item's name. Every item gets VAT rate 23 and unit 'szt.'. The id
        /// is read back as the max Twr_TwrId.
        /// </summary>
        private static int Towar(string kod, string ean = "", string kodDostawcy = "")
        {
            E("insert into CDN.Towary (Twr_Kod, Twr_Nazwa, Twr_EAN, Twr_KodDostawcy, Twr_Stawka, Twr_JM) values (@p0, @p0, @p1, @p2, 23, 'szt.')", kod, ean, kodDostawcy);
            return I("select max(Twr_TwrId) from CDN.Towary");
        }

        /// <summary>
        /// The tax number given is stored in both Knt_NIP and Knt_NipE, and the contractor is
        /// active.
        /// </summary>
        private static int Kontrahent(string kod, string gln = "", string nip = "")
        {
            E("insert into CDN.Kontrahenci (Knt_Kod, Knt_Nazwa1, Knt_GLN, Knt_NIP, Knt_NipE, Knt_Nieaktywny) values (@p0, @p0, @p1, @p2, @p2, 0)", kod, gln, nip);
            return I("select max(Knt_KntId) from CDN.Kontrahenci");
        }

        /// <summary>A posted sales invoice of the contractor in warehouse 1, dated days ago, with lines (item, quantity) at 10.00 net a piece.</summary>
        private static int Faktura(int knt, int dni, params int[] linie)
        {
            // Rodzaj 302000, not in the buffer, not cancelled, in warehouse 1. The number is "FS/"
            // + dni, so two invoices of the same age share a number.
            E("insert into CDN.TraNag (TrN_Rodzaj, TrN_TypDokumentu, TrN_Korekta, TrN_Bufor, TrN_Anulowany, TrN_NumerPelny, TrN_PodId, TrN_MagZrdId, TrN_DataDok) " +
                "values (302000, 302, 0, 0, 0, @p0, @p1, 1, @p2)", "FS/" + dni, knt, DateTime.Today.AddDays(-dni));
            int id = I("select max(TrN_TrNId) from CDN.TraNag");
            for (int i = 0; i < linie.Length; i += 2)
            {
                E("insert into CDN.TraElem (TrE_TrNId, TrE_Lp, TrE_TwrId, TrE_TwrKod, TrE_Ilosc, TrE_WartoscNetto, TrE_WartoscNettoWal) " +
                    "values (@p0, @p1, @p2, (select Twr_Kod from CDN.Towary where Twr_TwrId = @p2), @p3, @p4, @p4)", id, i / 2 + 1, linie[i], linie[i + 1], linie[i + 1] * 10m);
            }
            return id;
        }

        /// <summary>
        /// ZamykajOkna gives the windows the call showed. An import that opens any window (an error
        /// or a message) fails the test.
        /// </summary>
        private static void Importuj(dsSchematyImportu.ImportSchematRow s) =>
            Assert.Empty(Baza.ZamykajOkna(() => new dsDokumentOpt().importujZodleglejBazy(s, false, false, new dokForm(), new ImportZdalnyForm())));

        /// <summary>
        /// Runs the order-correction routine the same way, with no schema argument and without
        /// showing any window.
        /// </summary>
        private static void Korekty() =>
            Assert.Empty(Baza.ZamykajOkna(() => new dsDokumentOpt().pobierajZamowieniaKorektyIrealizuj(false, Erp.conn)));

        /// <summary>Corrections of the invoice: their lines as "Rodzaj|item|quantity|net value".</summary>
        private static List<string> KorektyFaktury(int fs) => W("select TrN_Rodzaj, TrE_TwrId, TrE_Ilosc, TrE_WartoscNetto from CDN.TraNag join CDN.TraElem on TrE_TrNId = TrN_TrNId " +
            "where TrN_ZwrId = @p0 order by TrN_TrNId, TrE_Lp", fs);

        /// <summary>
        /// A new seller and a new item are created from the document's own data, while a known item
        /// is matched by EAN.
        /// </summary>
        [Fact]
        public void FakturaNowegoKontrahentaZTowaremZnanymINowym()
        {
            // The expected ids below, such as item group 2, assume the state Baza.Nowa() leaves.
            Baza.Nowa();
            int mleko = Towar("MLEKO", "5900000000011");
            var s = Schemat("FS", 302, "TrN_TypDokumentu = 302");
            // The header has no TrN_PodId, so the contractor can only come from the Seller
            // columns. It carries currency EUR at rate 4.3, payment form 2 and warehouse MAG2.
            int dok = Dokument("TrN_TypDokumentu, TrN_NumerPelny, TrN_FPlId, TrN_KursWal, SellerTaxID, SellerName, SellerStreetAndNumber, SellerPostalCode, " +
                "SellerCityName, InvoiceNumber, InvoiceDate, SalesDate, InvoicePaymentDueDate, InvoiceCurrency, InvoiceMag",
                302, "FV/7", 2, 4.3m, "PL5261234567", "Hurtownia Polna", "Polna 12/4", "00-950", "Warszawa", "FV/7",
                new DateTime(2024, 5, 10), new DateTime(2024, 5, 9), new DateTime(2024, 5, 24), "EUR", "MAG2");
            // The first line's EAN belongs to MLEKO. The second line's EAN and code match no item,
            // so the import must create SER-01 with unit kg, rate 8 and a unit net price of 12.5.
            Linia(dok, "EAN, Name, InvoiceQuantity, NetAmount, NetAmountCurr, TaxRate", "5900000000011", "Mleko", 10, 43m, 10m, 23m);
            Linia(dok, "EAN, Code, Name, UnitOfMeasure, InvoiceQuantity, InvoiceUnitNetPrice, NetAmount, NetAmountCurr, TaxRate",
                "5900000000028", "SER-01", "Ser", "kg", 2.5m, 12.5m, 134.38m, 31.25m, 8m);
            // INNE is inserted before NABIAL, so NABIAL is expected as group number 2 for the new
            // item.
            E("insert into CDN.TwrGrupy (TwG_Kod) values ('INNE'), ('NABIAL')");

            // The setting names the group for new items. The finally block clears it even when the
            // import fails.
            Properties.Settings.Default["GrupaDomyslnaTwrImport"] = "NABIAL";
            try { Importuj(s); }
            finally { Properties.Settings.Default["GrupaDomyslnaTwrImport"] = ""; }

            // Contractor by its tax number: country prefix split off, street / house / flat from "Polna 12/4".
            int knt = I("select Knt_KntId from CDN.Kontrahenci where Knt_NIP = '5261234567'");
            // The contractor code keeps the full tax number with its prefix, and NipKraj gets PL.
            // "Polna 12/4" is split into street Polna, house 12 and flat "/4", with the slash
            // kept.
            Assert.Equal(new[] { "PL5261234567|Hurtownia Polna|PL|Polna|12|/4|00-950|Warszawa" },
                W("select Knt_Kod, Knt_Nazwa1, Knt_NipKraj, Knt_Ulica, Knt_NrDomu, Knt_NrLokalu, Knt_KodPocztowy, Knt_Miasto from CDN.Kontrahenci where Knt_KntId = @p0", knt));
            int ser = I("select Twr_TwrId from CDN.Towary where Twr_Kod = 'SER-01'");
            // The purchase price row, named like '%ZAKUP%', holds the line's unit price 12.50, and
            // the item's VAT rate is 8.00.
            Assert.Equal(new[] { "5900000000028|kg|8.00|12.50" }, W("select Twr_EAN, Twr_JM, Twr_Stawka, TwC_WartoscNetto from CDN.Towary " +
                "join CDN.TwrCeny on TwC_TwrId = Twr_TwrId and TwC_Nazwa like '%ZAKUP%' where Twr_TwrId = @p0", ser));
            // The new item is in the default item group.
            Assert.Equal(new[] { "2" }, W("select TwG_GIDNumer from CDN.TwrGrupyTwr where TwG_TwrId = @p0", ser));
            // Expected lines: the currency gross is net × (1 + rate), so 10.00 gives 12.30 and
            // 31.25 gives 33.75. The home gross is the currency gross × 4.3, so 12.30 gives 52.89
            // and 33.75 gives 145.125, shown as 145.12. The home net comes from NetAmount.
            int fs = Erp_(dok);
            // The date comes from InvoiceDate (10 May), not SalesDate. The due date comes from
            // InvoicePaymentDueDate, the rate goes to TrN_KursL, and the foreign number is FV/7.
            Assert.Equal(new[] { "302000|0|" + knt + "|2|2024-05-10|2024-05-24|2|EUR|4.3000|FV/7" }, W("select TrN_Rodzaj, TrN_Bufor, TrN_PodId, TrN_FPlId, " +
                "TrN_DataDok, TrN_Termin, TrN_MagZrdId, TrN_Waluta, TrN_KursL, TrN_NumerObcy from CDN.TraNag where TrN_TrNId = @p0", fs));
            // Home-currency values at the document's rate.
            Assert.Equal(new[] { "1|" + mleko + "|10.0000|10.00|12.30|43.00|52.89", "2|" + ser + "|2.5000|31.25|33.75|134.38|145.12" },
                W("select TrE_Lp, TrE_TwrId, TrE_Ilosc, TrE_WartoscNettoWal, TrE_WartoscBruttoWal, TrE_WartoscNetto, TrE_WartoscBrutto from CDN.TraElem where TrE_TrNId = @p0 order by TrE_Lp", fs));
        }

        /// <summary>
        /// A correction that points to an imported invoice changes only the lines it lists, and a
        /// second import does not bring the invoice in again.
        /// </summary>
        [Fact]
        public void KorektaZmieniaTylkoWskazanePozycjeZOpisemIRelacja_DokumentyNieWracaja()
        {
            Baza.Nowa();
            int a = Towar("A"), b = Towar("B");
            var s = Schemat("FS", 302, "");
            // This header gives the contractor (TrN_PodId) and the payment form directly.
            int dok = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_FPlId, InvoiceNumber, InvoiceDate", 302, 1, 2, "FV/1", DateTime.Today);
            // OptimaId names the ERP item id, so no lookup by EAN or code takes place.
            Linia(dok, "OptimaId, InvoiceQuantity, NetAmount", a, 4, 40m);
            Linia(dok, "OptimaId, InvoiceQuantity, NetAmount", b, 2, 20m);
            // The first run imports the invoice. fs below is the ERP id it became.
            Importuj(s);
            int fs = Erp_(dok);

            // The correction has TrN_Korekta 1 and points to the ERP invoice through both
            // TrN_ZwrIdOpt and TrN_NadrzDok. It carries the description "Zwrot B".
            int kor = Dokument("TrN_TypDokumentu, TrN_Korekta, TrN_ZwrIdOpt, TrN_NadrzDok, TrN_Opis, InvoiceNumber, InvoiceDate", 302, 1, fs, fs, "Zwrot B", "KFV/1", DateTime.Today);
            Linia(kor, "OrgLp, OptimaId, InvoiceQuantity", 2, b, -1);
            // This run sees both source documents again. Only the correction may become a new ERP
            // document.
            Importuj(s);

            // The invoice is not imported again; the correction keeps line 2 only, with its new quantity.
            Assert.Equal(1, I("select count(*) from CDN.TraNag where TrN_Korekta = 0"));
            // There is a single correction line, Rodzaj 302001, for B only. Line A is not carried
            // over.
            Assert.Equal(new[] { "302001|" + b + "|-1.0000|-10.00" }, KorektyFaktury(fs));
            int k = Erp_(kor);
            Assert.Equal("Zwrot B", E("select TrN_Opis from CDN.TraNag where TrN_TrNId = @p0", k));
            // DokRelacje holds exactly one row, from the invoice (parent) to the correction.
            Assert.Equal(new[] { fs + "|302|" + k + "|302" }, W("select DoR_ParentId, DoR_ParentTyp, DoR_DokumentId, DoR_DokumentTyp from CDN.DokRelacje"));
        }

        /// <summary>
        /// A schema with a CRM parameter makes one task for a whole import run and links every
        /// imported document to it.
        /// </summary>
        [Fact]
        public void ZadanieCrmDlaOpiekunaIUczestnikaZeWszystkimiDokumentami()
        {
            Baza.Nowa();
            int a = Towar("A");
            // From "CRM:2,3" the test expects a task with Kon_OpiekunId 2 and a participant row
            // with KoU_PodmiotId 3.
            var s = Schemat("FS", 302, "", parm3: "CRM:2,3");
            int d1 = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_FPlId, InvoiceDate", 302, 1, 2, DateTime.Today);
            int d2 = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_FPlId, InvoiceDate", 302, 1, 2, DateTime.Today);
            Linia(d1, "OptimaId, InvoiceQuantity, NetAmount", a, 1, 10m);
            Linia(d2, "OptimaId, InvoiceQuantity, NetAmount", a, 2, 20m);

            // A single run imports d1 and d2, so both belong to the same task.
            Importuj(s);

            int kon = I("select Kon_KonId from CDN.Kontakty where Kon_OpiekunId = 2 and Kon_Zadanie = 1");
            Assert.Equal(new[] { "8|3" }, W("select KoU_PodmiotTyp, KoU_PodmiotId from CDN.KontaktyUcz where KoU_KonId = @p0", kon));
            // Both ERP documents are linked with DoR_ParentTyp 1 to the task, in id order.
            Assert.Equal(new[] { Erp_(d1) + "|302", Erp_(d2) + "|302" },
                W("select DoR_DokumentId, DoR_DokumentTyp from CDN.DokRelacje where DoR_ParentId = @p0 and DoR_ParentTyp = 1 order by DoR_DokumentId", kon));
        }

        /// <summary>Customer K, items A, B, C, the order-correction schema and K's order correction (A 5, B 2) in the source database.</summary>
        private static (int k, int a, int b, int c) KorektaZamowienia(int iloscA = 5, int iloscB = 2)
        {
            // A fresh database for each test that uses this setup.
            Baza.Nowa();
            int k = Kontrahent("K"), a = Towar("A"), b = Towar("B"), c = Towar("C");
            // Korekty takes no schema argument. Every correction test sets up this type 320 schema
            // marked autoKorekta before running it.
            Schemat("Korekty zamówień", 320, "TrN_TypDokumentu = 320", (int)dsSchematyImportu.SchematDomyslny.autoKorekta);
            // With iloscB 0 the B line is still written, with quantity 0.
            Zamowienie(k, a, iloscA, b, iloscB);
            return (k, a, b, c);
        }

        private static void Zamowienie(int k, params int[] linie)
        {
            // The order header is type 320 for customer k in warehouse 1, dated today.
            int dok = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_MagId, InvoiceDate", 320, k, 1, DateTime.Today);
            // linie holds item, quantity pairs, as in Faktura.
            for (int i = 0; i < linie.Length; i += 2) Linia(dok, "OptimaId, InvoiceQuantity", linie[i], linie[i + 1]);
        }

        /// <summary>
        /// Order A 5, B 2 is settled against invoices newest first. Invoice lines for items not on
        /// the order are left alone.
        /// </summary>
        [Fact]
        public void KorektyFakturOdNajnowszej_DrugiPrzebiegNicNieDodaje()
        {
            var (k, a, b, c) = KorektaZamowienia();
            // The newest invoice (1 day old) takes A 3, leaving A 2 and B 2 for the older invoice
            // (10 days old). C is not ordered, so it gets no correction.
            int nowa = Faktura(k, 1, a, 3, c, 1), starsza = Faktura(k, 10, a, 4, b, 2);
            // This invoice belongs to another contractor and must get no correction.
            Faktura(Kontrahent("INNY"), 0, a, 9);

            Korekty();

            Assert.Equal(new[] { "302001|" + a + "|-3.0000|-30.00" }, KorektyFaktury(nowa));
            Assert.Equal(new[] { "302001|" + a + "|-2.0000|-20.00", "302001|" + b + "|-2.0000|-20.00" }, KorektyFaktury(starsza));
            // KorektyZamowien records each settled quantity as a positive number (3, 2, 2) against
            // the correction line, in the order the rows were written.
            Assert.Equal(new[] { "3.0000", "2.0000", "2.0000" }, W("select Kzm_Ilosc from CDN.KorektyZamowien join CDN.TraElem on TrE_TrEId = Kzm_KorEId order by Kzm_Id"));
            // The document count is taken before a second run. An equal count afterwards shows the
            // settled order is not corrected again.
            int dokumenty = I("select count(*) from CDN.TraNag");
            Korekty();
            Assert.Equal(dokumenty, I("select count(*) from CDN.TraNag"));
        }

        [Fact]
        public void KorektyTylkoFakturZDniWstecz()
        {
            var (k, a, b, c) = KorektaZamowienia();
            int nowa = Faktura(k, 1, a, 3), starsza = Faktura(k, 10, a, 4, b, 2);
            // With 5 days back, the 10-day-old invoice is out of reach. Only A 3 is corrected and
            // the rest of the order stays open. The finally block restores 0.
            Properties.Settings.Default["KorektyZamowienDniWstecz"] = 5;
            try
            {
                Korekty();
            }
            finally
            {
                Properties.Settings.Default["KorektyZamowienDniWstecz"] = 0;
            }
            Assert.Equal(new[] { "302001|" + a + "|-3.0000|-30.00" }, KorektyFaktury(nowa));
            // The older invoice gets no correction at all, not even for A.
            Assert.Empty(KorektyFaktury(starsza));
        }

        [Fact]
        public void FakturaDajeTylkoNieskorygowane_LinkUsunietejKorektyZnika()
        {
            // The order is A 2, with a B line of quantity 0.
            var (k, a, b, c) = KorektaZamowienia(2, 0);
            int fs = Faktura(k, 1, a, 3);
            // The invoice has A 3, so this run corrects A by 2 and leaves 1 A uncorrected.
            Korekty();
            // k1 is the only correction of fs so far, so the max id is that correction.
            int k1 = I("select max(TrN_TrNId) from CDN.TraNag where TrN_ZwrId = @p0", fs);

            // A second order of 2 A gets the 1 A left on the invoice.
            Zamowienie(k, a, 2);
            // The second order asks for A 2, but only 1 A remains on the invoice, so the
            // correction is -1.
            Korekty();
            Assert.Equal(new[] { "302001|" + a + "|-2.0000|-20.00", "302001|" + a + "|-1.0000|-10.00" }, KorektyFaktury(fs));

            // The first correction deleted: its link goes, and its 2 A are settled again from the invoice.
            E("delete from CDN.TraElem where TrE_TrNId = @p0", k1);
            E("delete from CDN.TraNag where TrN_TrNId = @p0", k1);
            // Two things are expected from this run: the KorektyZamowien link to the deleted k1
            // disappears, and the first order's 2 A are settled again. The invoice now has 3 - 1 =
            // 2 A uncorrected, so the new correction is -2, listed after the -1 one.
            Korekty();
            Assert.Equal(0, I("select count(*) from CDN.KorektyZamowien where Kzm_KorId = @p0", k1));
            Assert.Equal(new[] { "302001|" + a + "|-1.0000|-10.00", "302001|" + a + "|-2.0000|-20.00" }, KorektyFaktury(fs));
        }

        [Fact]
        public void PlanyImportowaneIPreQueryNaBazieErp()
        {
            Baza.Nowa();
            int b = Towar("B");
            // The schema is type 307, marked as plans. Its preQuery sets category PLAN on type 307
            // documents in CDN.TraNag, which is a table of the ERP database.
            Schemat("Plany", 307, "TrN_TypDokumentu = 307", (int)dsSchematyImportu.SchematDomyslny.plany,
                preQuery: "update CDN.TraNag set TrN_Kategoria = 'PLAN' where TrN_TypDokumentu = 307");
            int dok = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_MagId, InvoiceDate", 307, 1, 1, DateTime.Today);
            Linia(dok, "OptimaId, InvoiceQuantity, NetAmount", b, 12, 120m);
            // This type 302 document in the source must be kept out by the schema condition.
            Linia(Dokument("TrN_TypDokumentu, TrN_PodId, InvoiceDate", 302, 1, DateTime.Today), "OptimaId, InvoiceQuantity", b, 1);

            // importPlany is static and takes no schema, so it has to find this plans schema
            // itself.
            Assert.Empty(Baza.ZamykajOkna(() => dsDokumentOpt.importPlany()));

            // A single row shows the 302 document was skipped. Category PLAN can only come from
            // the preQuery update.
            Assert.Equal(new[] { "307000|PLAN|" + b + "|12.0000" }, W("select TrN_Rodzaj, TrN_Kategoria, TrE_TwrId, TrE_Ilosc from CDN.TraNag join CDN.TraElem on TrE_TrNId = TrN_TrNId"));
        }

        [Fact]
        public void Towar_PoIdEanKodzieKodzieDostawcy_InaczejNowy()
        {
            Baza.Nowa();
            // t1 has EAN 111, t2 gets an extra EAN 222 in TwrEan, t3 has code 333, t4 has supplier
            // code DOST-4, and t5 has code T5.
            int t1 = Towar("T1", "111"), t2 = Towar("T2"), t3 = Towar("333"), t4 = Towar("T4", "", "DOST-4"), t5 = Towar("T5");
            E("insert into CDN.TwrEan (TwE_TwrId, TwE_EAN) values (@p0, '222')", t2);
            var s = Schemat("FS", 302, "");
            int dok = Dokument("TrN_TypDokumentu, TrN_PodId, TrN_FPlId, InvoiceDate", 302, 1, 2, DateTime.Today);
            // OptimaId takes precedence: this line goes to t5 although its EAN is t1's and its
            // code is T4.
            Linia(dok, "OptimaId, EAN, Code, Name", t5, "111", "T4", "id");
            // EAN comes before code: 111 gives t1 and not T4.
            Linia(dok, "EAN, Code, Name", "111", "T4", "ean");
            // An EAN found only among the extra EANs gives t2.
            Linia(dok, "EAN, Name", "222", "ean dodatkowy");
            // An EAN equal to an item code gives t3.
            Linia(dok, "EAN, Name", "333", "ean jako kod");
            // A code equal to a supplier code gives t4.
            Linia(dok, "Code, Name", "DOST-4", "kod dostawcy");
            // A plain code match gives t5.
            Linia(dok, "Code, Name", "T5", "kod");
            // An unknown EAN with no code creates an item whose code and EAN are both 999.
            Linia(dok, "EAN, Name", "999", "nowy bez kodu");
            // An unknown code creates item NOWY, whose code is also stored as the supplier code.
            Linia(dok, "Code, Name", "NOWY", "nowy");

            Importuj(s);

            Assert.Equal(new[] { t5, t1, t2, t3, t4, t5 }, W("select TrE_TwrId from CDN.TraElem where TrE_Lp <= 6 order by TrE_Lp").Select(int.Parse));
            // New items are read through the lines after the sixth, in line order.
            Assert.Equal(new[] { "999|999|", "NOWY||NOWY" }, W("select Twr_Kod, Twr_EAN, Twr_KodDostawcy from CDN.Towary " +
                "join CDN.TraElem on TrE_TwrId = Twr_TwrId where TrE_Lp > 6 order by TrE_Lp"));
        }

        [Fact]
        public void Kontrahent_PoIdGlnKodzieNipieNipieJakoKodzie_InaczejNowy()
        {
            Baza.Nowa();
            int a = Towar("A");
            // k1 has GLN 5901 and NIP 1000000001, k2 has NIP 1000000002, k3 has code PL1000000003,
            // and k4 has nothing extra.
            int k1 = Kontrahent("K1", "5901", "1000000001"), k2 = Kontrahent("K2", "", "1000000002"), k3 = Kontrahent("PL1000000003"), k4 = Kontrahent("K4");
            var s = Schemat("FS", 302, "");
            // Expected matches in order: the PodId (k4) beats code K1; the ILN beats code K2,
            // giving k1; code K2 beats k1's tax number; "PL100-000-00-01" with prefix and dashes
            // still finds k1; PL1000000003 matches no NIP but equals k3's code; DE999 is new.
            var dokumenty = new[]
            {
                Dokument("TrN_TypDokumentu, TrN_FPlId, TrN_PodId, SellerCode", 302, 2, k4, "K1"),
                Dokument("TrN_TypDokumentu, TrN_FPlId, SellerILN, SellerCode", 302, 2, "5901", "K2"),
                Dokument("TrN_TypDokumentu, TrN_FPlId, SellerCode, SellerTaxID", 302, 2, "K2", "1000000001"),
                Dokument("TrN_TypDokumentu, TrN_FPlId, SellerTaxID", 302, 2, "PL100-000-00-01"),
                Dokument("TrN_TypDokumentu, TrN_FPlId, SellerTaxID", 302, 2, "PL1000000003"),
                Dokument("TrN_TypDokumentu, TrN_FPlId, SellerTaxID, SellerName", 302, 2, "DE999", "Neu GmbH"),
            };
            // Each document gets one A line so that it has something to import.
            foreach (int d in dokumenty) Linia(d, "OptimaId, InvoiceQuantity, NetAmount", a, 1, 10m);

            Importuj(s);

            // Only the sixth document creates a contractor, so the highest id is the new one.
            int nowy = I("select max(Knt_KntId) from CDN.Kontrahenci");
            Assert.Equal(new[] { k4, k1, k2, k1, k3, nowy }, dokumenty.Select(d => I("select TrN_PodId from CDN.TraNag where TrN_TrNId = @p0", Erp_(d))));
            // The new contractor's code is the whole tax number. Country DE is split off and the
            // NIP keeps 999.
            Assert.Equal(new[] { "DE999|Neu GmbH|DE|999" }, W("select Knt_Kod, Knt_Nazwa1, Knt_NipKraj, Knt_NIP from CDN.Kontrahenci where Knt_KntId = @p0", nowy));
        }

        [Fact]
        public void Grupa_ZnalezionaLubDodana()
        {
            Baza.Nowa();
            // Two separate sessions are used. s1 is saved before s2 looks anything up, so s2 sees
            // what s1 wrote.
            CDNBase.AdoSession s1 = Program.ERP.Login.CreateSession(), s2 = Program.ERP.Login.CreateSession();
            // The unit "szt." is found rather than added, which the first row below confirms (type
            // 1, description sztuki).
            Assert.Equal("sztuki", dsDokumentOpt.getUM("szt.", s1).Opis);
            // A type 5 group Paleta is added in s1.
            dsDokumentOpt.getGrupa("Paleta", s1, 5);
            s1.Save();
            // Found by type and name: the group is not added again, a unit of that name is.
            dsDokumentOpt.getGrupa("Paleta", s2, 5);
            // A unit Paleta is still added as a type 1 row, even though a type 5 group of that
            // name exists.
            dsDokumentOpt.getUM("Paleta", s2);
            s2.Save();
            // Rows in id order: the unit that already existed, the group from s1, and the unit
            // from s2. The second getGrupa added nothing.
            Assert.Equal(new[] { "1|szt.|sztuki", "5|Paleta|Paleta", "1|Paleta|Paleta" }, W("select Gru_Typ, Gru_Nazwa, Gru_Opis from CDN.Grupy order by Gru_GruId"));
        }
    }
}
