/*
 * Tests for the non-document import kinds (VAT records, cash, WMS, contractors, trips, contracts
 * and payslip components) against the ERP database. Most tests store a schema row, fill source
 * Imp* tables through Z, run the program with "schemat" and the schema name through Uruchom, and
 * check ERP rows with W or E. Some tests then call a dataset's save method on one source row to
 * check the returned result, such as its Id and Numer. The file imports write a temporary file and
 * call the dataset method directly, then read per-row Info texts from its Pracownicy table.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using DokumentLibraryCore;
using Xunit;

namespace optimaEdi.Tests
{
    /// <summary>
    /// VAT records, cash, WMS, contractors, trips, contracts and payslips imported from the
    /// source database (command schemat) or a file (umowy, dodatki) into the ERP database.
    /// </summary>
    public class ImportyKadryKsiTests
    {
        /// <summary>
        /// E runs on the ERP connection and Z on the source connection. D parses with the invariant
        /// culture, so "2024-04-01 08:00" reads the same on any machine.
        /// </summary>
        private static object E(string sql, params object[] p) => Baza.Sql(Erp.conn, sql, p);
        private static object Z(string sql, params object[] p) => Baza.Sql(Erp.remoteConn, sql, p);
        private static int I(object o) => Convert.ToInt32(o);
        private static DateTime D(string d) => DateTime.Parse(d, CultureInfo.InvariantCulture);

        /// <summary>The first row of a query on the ERP database, its values joined by '|'.</summary>
        private static string W(string sql, params object[] p)
        {
            // Parameters are named @p0, @p1, … by position. Only the first row is read, and null
            // is returned when there is none.
            var cmd = new SqlCommand(sql, Erp.conn);
            for (int i = 0; i < p.Length; i++) cmd.Parameters.AddWithValue("@p" + i, p[i]);
            using (SqlDataReader r = cmd.ExecuteReader())
            {
                // Dates always show time, so a date-only value reads "2024-04-05 00:00". Decimals
                // use "0.##", so 120.50 reads 120.5 and 100.00 reads 100. A DB null becomes an
                // empty string.
                return r.Read() ? string.Join("|", Enumerable.Range(0, r.FieldCount).Select(i =>
                    r[i] is DateTime d ? d.ToString("yyyy-MM-dd HH:mm") : r[i] is decimal m ? m.ToString("0.##", CultureInfo.InvariantCulture) : Convert.ToString(r[i]))) : null;
            }
        }

        /// <summary>A schema of that name and kind in the ERP database, as the program loads it.</summary>
        private static dsSchematyImportu.ImportSchematRow Schemat(string nazwa, dsSchematyImportu.RodzajSchematu rodzaj, string parm1 = "")
        {
            // Isc_Rodzaj stores the enum's number. Parm1 carries options such as "AI".
            E("insert into dbo.ImportSchematy (Isc_Name, Isc_Rodzaj, Isc_Parm1) values (@p0, @p1, @p2)", nazwa, (int)rodzaj, parm1);
            return dsSchematyImportu.getSchemat(nazwa, Erp.conn);
        }

        /// <summary>The program's start with these arguments; gives the windows it showed.</summary>
        private static List<string> Uruchom(params string[] a) => Baza.ZamykajOkna(() => Program.Uruchom(a));

        /// <summary>
        /// The code doubles as the surname. The id is read back by code, so codes within a test
        /// must differ.
        /// </summary>
        private static int Pracownik(string kod)
        {
            E("insert into CDN.Pracownicy (Pra_Kod, Pra_Nazwisko) values (@p0, @p0)", kod);
            return I(E("select PRA_PraId from CDN.Pracownicy where Pra_Kod = @p0", kod));
        }

        /// <summary>
        /// Every contract starts on 2020-01-01. Only the end date and gross amount vary.
        /// </summary>
        private static int Umowa(int pracId, string numer, DateTime koniec, decimal brutto)
        {
            E("insert into CDN.PracUmowy (PUm_PraId, PUm_NumerPelny, PUm_DataOd, PUm_DataDo, PUm_Brutto) values (@p0, @p1, @p2, @p3, @p4)",
                pracId, numer, D("2020-01-01"), koniec, brutto);
            return I(E("select max(PUm_PUmId) from CDN.PracUmowy"));
        }

        private static decimal Brutto(int umowa) => Convert.ToDecimal(E("select PUm_Brutto from CDN.PracUmowy where PUm_PUmId = @p0", umowa));

        /// <summary>
        /// The text is written to a new temp file, which is not deleted afterwards.
        /// </summary>
        private static string Plik(string tekst)
        {
            string plik = Path.GetTempFileName();
            File.WriteAllText(plik, tekst);
            return plik;
        }

        [Fact]
        public void RejestrVatZNowymKontrahentemIDuplikat()
        {
            Baza.Nowa();
            Schemat("VAT", dsSchematyImportu.RodzajSchematu.RejestrVat);
            // Categories are matched to lines by VaT_KatOpis against Kat_KodSzczegol.
            E("insert into CDN.Kategorie (Kat_KodSzczegol) values ('TOWARY'), ('USLUGI')");
            // Header with a dashed tax number, country PL, declaration month 202402, all dates 10
            // February, and currency EUR.
            Z("insert into ImpNaglowki (VaN_Dokument, VaN_Rejestr, VaN_DeklRokMies, VaN_DataWys, VaN_DataZap, VaN_DataOpe, VaN_Waluta, " +
              "VaN_KntNipE, VaN_KntNipKraj, VaN_KntNazwa1, VaN_KntUlica, VaN_KntNrDomu, VaN_KntNrLokalu, VaN_KntKodPocztowy, VaN_KntMiasto) " +
              "values ('FZ/7/2024', 'ZAKUP', 202402, @p0, @p0, @p0, 'EUR', '526-104-08-28', 'PL', 'Dostawca', 'Polna', '12', '4', '00-001', 'Warszawa')", D("2024-02-10"));
            // Lines refer to header 1, the first header in the fresh source table.
            Z("insert into ImpElementy (VaT_VaNID, VaT_Stawka, VaT_Netto, VaT_VAT, VaT_KatOpis) values (1, 23, 100, 23, 'TOWARY'), (1, 8, 50, 4, 'USLUGI')");
            // Two payments. The header is expected to take the first one (przelew, 1 March) for
            // both its payment form and its due date.
            Z("insert into ImpPlatnosci (VaNID, Sposob, Termin) values (1, 'przelew', @p0), (1, 'gotówka', @p1)", D("2024-03-01"), D("2024-04-01"));
            // The program's start with arguments "schemat VAT" runs that schema's import.
            Uruchom("schemat", "VAT");

            // The contractor is created with its address, the house number and the flat each in its own field.
            int knt = I(E("select Knt_KntId from CDN.Kontrahenci where Knt_NIP = '5261040828'"));
            // A house number and a flat given separately land in their own fields unchanged.
            Assert.Equal("12|4|Polna|Warszawa", W("select Knt_NrDomu, Knt_NrLokalu, Knt_Ulica, Knt_Miasto from CDN.Kontrahenci where Knt_KntId = @p0", knt));
            Assert.Equal(knt, I(E("select VaN_PodID from CDN.VatNag where VaN_Dokument = 'FZ/7/2024'")));
            Assert.Equal("EUR", W("select VaN_Waluta from CDN.VatNag"));
            Assert.Equal(I(E("select FPl_FPlId from CDN.FormyPlatnosci where FPl_Nazwa = 'przelew'")), I(E("select VaN_FPlId from CDN.VatNag")));
            Assert.Equal(D("2024-03-01"), (DateTime)E("select VaN_TerminPlatn from CDN.VatNag"));
            // 29 February is expected: the last day of declaration month 202402 (2024 is a leap
            // year), not any of the 10 February dates.
            Assert.Equal(D("2024-02-29"), (DateTime)E("select VaN_DataPrawaOdl from CDN.VatNag"));
            // 100 + 50 from the two lines.
            Assert.Equal(150m, Convert.ToDecimal(E("select sum(VaT_Netto) from CDN.VatTab")));
            Assert.Equal(I(E("select Kat_KatID from CDN.Kategorie where Kat_KodSzczegol = 'USLUGI'")), I(E("select VaT_KatID from CDN.VatTab where VaT_Stawka = 8")));

            // The same document of the same contractor again: -10 "duplikat" and nothing added.
            Uruchom("schemat", "VAT");
            var ksi = new dsKsiOpt();
            new SqlDataAdapter("select * from ImpNaglowki", Erp.remoteConn).Fill(ksi.Naglowki);
            dsSchematyImportu.ImportResoult w = ksi.saveToERP(ksi.Naglowki[0], dsSchematyImportu.getSchemat("VAT", Erp.conn));
            Assert.Equal(-10, w.Id);
            Assert.Equal("duplikat", w.Numer);
            // One header, its two lines, and the contractor count as the first run left it.
            Assert.Equal(new[] { 1, 2, 2 }, new[] { I(E("select count(*) from CDN.VatNag")), I(E("select count(*) from CDN.VatTab")), I(E("select count(*) from CDN.Kontrahenci")) });

            // A record without a tax number is saved without a contractor.
            Z("insert into ImpNaglowki (VaN_Dokument, VaN_Rejestr, VaN_DataWys, VaN_DataZap, VaN_DataOpe) values ('PAR/1', 'SPRZEDAZ', @p0, @p0, @p0)", D("2024-02-11"));
            // This run adds only PAR/1. FZ/7/2024 is a duplicate again.
            Uruchom("schemat", "VAT");
            // ISNULL turns a missing contractor into 0.
            Assert.Equal("SPRZEDAZ|0", W("select VaN_Rejestr, ISNULL(VaN_PodID, 0) from CDN.VatNag where VaN_Dokument = 'PAR/1'"));
        }

        [Fact]
        public void KasaDoRaportuZDniaLubNowegoKpKwBezNieznanegoKontrahenta()
        {
            Baza.Nowa();
            Schemat("KASA", dsSchematyImportu.RodzajSchematu.Kasa);
            // ODB is the only contractor the cash lines can name.
            E("insert into CDN.Kontrahenci (Knt_Kod, Knt_Nazwa1) values ('ODB', 'Odbiorca')");
            // An open report of 1 March, with no closing date, on account 1.
            E("insert into CDN.BnkRaporty (BRp_BRaID, BRp_DataDok) values (1, @p0)", D("2024-03-01"));
            // W1 is an inflow on 10 March for ODB. W2 is an outflow on 10 February for the unknown
            // NIEMA. W3 has direction 0 on 10 March with no customer, and is expected as a KP like
            // an inflow.
            Z("insert into ImpCashOperations (CashRegistryCode, Date, Direction, Value, Description, DocumentNumber, CustCode) values " +
              "('KASA', @p0, 1, 120.5, 'wplata', 'W1', 'ODB'), ('KASA', @p1, -1, 30, 'wyplata', 'W2', 'NIEMA'), ('KASA', @p0, 0, 7, 'zwrot', 'W3', '')",
              D("2024-03-10"), D("2024-02-10"));
            Uruchom("schemat", "KASA");

            // W1 and W3 go into the open report of 1 March; W2 (10 February) opens and closes a report of its own day.
            Assert.Equal(2, I(E("select count(*) from CDN.BnkRaporty")));
            // The report made for W2's day is closed on that same day.
            Assert.Equal(D("2024-02-10"), (DateTime)E("select BRp_DataZam from CDN.BnkRaporty where BRp_DataDok = @p0", D("2024-02-10")));
            string Zapis(string nr) => W("select BZp_BRpID, DDf_Symbol, ISNULL(BZp_PodId, 0), BZp_Kwota from CDN.BnkZapisy " +
                "join CDN.DefDokumentow on DDf_DDfID = BZp_DDfId where BZp_NumerObcy = @p0", nr);
            int odb = I(E("select Knt_KntId from CDN.Kontrahenci where Knt_Kod = 'ODB'"));
            // Report 1 gets W1 as a KP with ODB's id and the amount 120.5.
            Assert.Equal("1|KP|" + odb + "|120.5", Zapis("W1"));
            // W2 is in the second report as a KW. The unknown customer leaves no contractor, and
            // the record is still saved.
            Assert.Equal("2|KW|0|30", Zapis("W2"));
            Assert.Equal("1|KP|0|7", Zapis("W3"));
        }

        [Fact]
        public void DokumentWmsZLiniamiWMagazynie()
        {
            Baza.Nowa();
            Schemat("WMS", dsSchematyImportu.RodzajSchematu.Wms);
            E("insert into CDN.Towary (Twr_Kod, Twr_Nazwa) values ('T1', 'Towar 1'), ('T2', 'Towar 2')");
            // The document is in repository 2. Its lines have quantities 1 to 55, with even ones
            // for T2.
            Z("insert into ImpWmsDocuments (NumberString, RepositoryId) values ('WMS-1', 2)");
            // More lines than one save takes (a save every 50 lines): each line is written once.
            for (int i = 1; i <= 55; i++) Z("insert into ImpWmsLines (DocumentId, ItemCode, Quantity) values (1, @p0, @p1)", i % 2 == 0 ? "T2" : "T1", i);
            Uruchom("schemat", "WMS");

            // Type 311, with the WMS number as the foreign number and RepositoryId as the source
            // warehouse.
            Assert.Equal("311|WMS-1|2", W("select TrN_TypDokumentu, TrN_NumerObcy, TrN_MagZrdId from CDN.TraNag"));
            Assert.Equal(55, I(E("select count(*) from CDN.TraElem")));
            // 1 + … + 55 = 1540. A line written twice would raise the sum.
            Assert.Equal(55 * 56 / 2, I(E("select sum(TrE_Ilosc) from CDN.TraElem")));
            // 27 even numbers between 1 and 55.
            Assert.Equal(27, I(E("select count(*) from CDN.TraElem where TrE_TwrKod = 'T2'")));

            // A line of an unknown item fails the document: no result, nothing saved.
            Z("insert into ImpWmsDocuments (NumberString, RepositoryId) values ('WMS-2', 2)");
            Z("insert into ImpWmsLines (DocumentId, ItemCode, Quantity) values (2, 'NIEMA', 1)");
            // Only document 2 is loaded (Id = 2), so the save sees just the failing one.
            var wms = new dsWmsDocumentsOptima();
            new SqlDataAdapter("select * from ImpWmsDocuments where Id = 2", Erp.remoteConn).Fill(wms.WmsDocuments);
            Assert.Null(wms.saveToERP(wms.WmsDocuments[0], dsSchematyImportu.getSchemat("WMS", Erp.conn)));
            // Only WMS-1's header remains.
            Assert.Equal(1, I(E("select count(*) from CDN.TraNag")));
        }

        [Fact]
        public void ParametrAIDajeNaglowekArkuszaInwentaryzacji()
        {
            Baza.Nowa();
            // Parm1 "AI" makes a WMS schema write an inventory sheet header instead of a document.
            var s = Schemat("INW", dsSchematyImportu.RodzajSchematu.Wms, "AI");
            // ErpId 7 is expected in PIN_TrNId.
            Z("insert into ImpWmsDocuments (ErpId, NumberString, RepositoryId) values (7, 'INW-1', 1)");
            Uruchom("schemat", "INW");

            Assert.Equal("7|INW-1", W("select PIN_TrNId, PIN_Opis from CDN.PodArkuszInwenNag"));
            // No document header is written in this mode.
            Assert.Equal(0, I(E("select count(*) from CDN.TraNag")));
            // The result describes the sheet header saved.
            var wms = new dsWmsDocumentsOptima();
            new SqlDataAdapter("select * from ImpWmsDocuments", Erp.remoteConn).Fill(wms.WmsDocuments);
            // The run has already saved one sheet header. The expected id 2 and number INW-1
            // describe the header this call writes.
            dsSchematyImportu.ImportResoult w = wms.saveToERP(wms.WmsDocuments[0], s);
            Assert.Equal("2|INW-1", w.Id + "|" + w.Numer);
        }

        [Fact]
        public void KontrahenciDodaniIPonownieZaktualizowani()
        {
            Baza.Nowa();
            Schemat("KNT", dsSchematyImportu.RodzajSchematu.Kontrahenci);
            // ABC has a spaced, dashed PL tax number and a street with "12/4". DE1 has a lowercase
            // foreign tax number.
            Z("insert into ImpKontrahenci (Kod, NIP, Nazwa1, Nazwa2, Ulica, KodPocztowy, Miasto, Telefon1, Telefon2, Email, FormaPlatnosci, TerminPlatnosci, Grupa) values " +
              "('ABC', 'PL 777-000-11-22', 'Abc', 'Sp. z o.o.', 'Polna 12/4', '00-950', 'Warszawa', '111', '222', 'a@b.pl', 'gotówka', 7, 'HURT'), " +
              "('DE1', 'de123456789', 'Gmbh', '', 'Hauptstr. 5', '10115', 'Berlin', '', '', '', 'przelew', 14, '')");
            // CZ1 gives its country in KrajISO (lowercase), a dotted tax number, and a separate
            // house number.
            Z("insert into ImpKontrahenci (Kod, NIP, KrajISO, Nazwa1, Ulica, NrDomu, FormaPlatnosci) values ('CZ1', '12.345.678', 'cz', 'Cz', 'Dlouha 7/1', '3', 'przelew')");
            Uruchom("schemat", "KNT");
            // The count after the first run is the baseline for the second.
            int liczba = I(E("select count(*) from CDN.Kontrahenci"));
            Z("update ImpKontrahenci set Nazwa1 = 'Abc 2' where Kod = 'ABC'");
            // The second run finds the same contractors, so it updates them instead of adding.
            Uruchom("schemat", "KNT");

            // The second run updates the same two contractors.
            Assert.Equal(liczba, I(E("select count(*) from CDN.Kontrahenci")));
            // The NIP keeps only digits, NipE gets the PL prefix, and "Polna 12/4" is split.
            // Export is 0 for PL, and the payment term, group and payment form are taken over.
            Assert.Equal("7770001122|PL7770001122|Abc 2|Sp. z o.o.|Polna|12|4|00-950|Warszawa|111|222|a@b.pl|7|HURT|0|gotówka",
                W("select Knt_NIP, Knt_NipE, Knt_Nazwa1, Knt_Nazwa2, Knt_Ulica, Knt_NrDomu, Knt_NrLokalu, Knt_KodPocztowy, Knt_Miasto, Knt_Telefon1, Knt_Telefon2, " +
                  "Knt_Email, Knt_Termin, Knt_Grupa, Knt_Export, FPl_Nazwa from CDN.Kontrahenci join CDN.FormyPlatnosci on FPl_FPlId = Knt_FPlId where Knt_Kod = 'ABC'"));
            // The country is taken from the tax number in upper case, and the contractor is marked
            // export.
            Assert.Equal("DE|DE123456789|Gmbh|1|przelew", W("select Knt_NipKraj, Knt_NipE, Knt_Nazwa1, Knt_Export, FPl_Nazwa " +
                "from CDN.Kontrahenci join CDN.FormyPlatnosci on FPl_FPlId = Knt_FPlId where Knt_Kod = 'DE1'"));
            // The country given apart from the tax number; a house number given leaves the street as it is.
            Assert.Equal("CZ|CZ12345678|12345678|1|Dlouha 7/1|3", W("select Knt_NipKraj, Knt_NipE, Knt_NIP, Knt_Export, Knt_Ulica, Knt_NrDomu from CDN.Kontrahenci where Knt_Kod = 'CZ1'"));
        }

        [Fact]
        public void SzukanyPoIdPotemNipPotemKodzieInaczejDodany()
        {
            Baza.Nowa();
            Schemat("KNT", dsSchematyImportu.RodzajSchematu.Kontrahenci);
            // A and D have no NIP; B and C have NIPs. D's payment form is 1 and the rest have 2.
            E("insert into CDN.Kontrahenci (Knt_Kod, Knt_Nazwa1, Knt_NIP, Knt_FPlId) values ('A', 'a', '', 2), ('B', 'b', '1111111111', 2), ('C', 'c', '2222222222', 2), ('D', 'd', '', 1)");
            int[] id = new[] { "A", "B", "C", "D" }.Select(k => I(E("select Knt_KntId from CDN.Kontrahenci where Knt_Kod = @p0", k))).ToArray();
            // Row 1 finds A by OptimaId, despite carrying B's tax number. Row 2 finds C by NIP,
            // but would give it code B, which B already has. Row 3 finds D by code and names an
            // unknown payment form. Row 4 is new.
            Z("insert into ImpKontrahenci (OptimaId, Kod, NIP, Nazwa1, FormaPlatnosci) values " +
              "(@p0, 'A', '111-111-11-11', 'po id', 'przelew'), (0, 'B', '2222222222', 'po NIP', 'przelew'), (0, 'D', '', 'po kodzie', 'nieznana'), (0, 'E', '3333333333', 'nowy', 'przelew')", id[0]);
            Uruchom("schemat", "KNT");

            string Nazwa(int k) => W("select Knt_Nazwa1 from CDN.Kontrahenci where Knt_KntId = @p0", k);
            // C, found by its tax number, would take B's code: refused; the contractors after it are saved all the same.
            Assert.Equal(new[] { "po id", "b", "c", "po kodzie" }, id.Select(Nazwa).ToArray());
            Assert.Equal("nowy", W("select Knt_Nazwa1 from CDN.Kontrahenci where Knt_Kod = 'E'"));
            // An unknown payment form leaves the contractor's own.
            Assert.Equal(1, I(E("select Knt_FPlId from CDN.Kontrahenci where Knt_KntId = @p0", id[3])));
        }

        [Fact]
        public void DelegacjaKierowcyZWyplataZaliczkiTylkoDodatniej()
        {
            Baza.Nowa();
            var s = Schemat("DEL", dsSchematyImportu.RodzajSchematu.Delegacje);
            // JKOWAL's trip runs 1–3 April with an advance of 200. NIEMA is no employee. ANOWAK's
            // one-day trip on 5 April has no advance.
            int jan = Pracownik("JKOWAL"), anna = Pracownik("ANOWAK");
            // A driver who is not an employee is left out.
            Z("insert into ImpDelegacje (Kierowca, Poczatek, Koniec, Zaliczki, Diety, Noclegi) values ('JKOWAL', @p0, @p1, 200, 135, 300), ('NIEMA', @p2, @p2, 0, 1, 0), ('ANOWAK', @p2, @p2, 0, 45, 0)",
                D("2024-04-01 08:00"), D("2024-04-03 18:00"), D("2024-04-05"));
            Uruchom("schemat", "DEL");

            // Trip headers joined to their lines, by employee id.
            string Del(int p) => W("select DeL_PodmiotTyp, DeL_DataOd, DeL_DataDo, DeL_Status, DlE_Diety, DlE_Noclegi " +
                "from CDN.DelNag join CDN.DelElem on DlE_DeLId = DeL_DeLId where DeL_PodmiotId = @p0", p);
            Assert.Equal("3|2024-04-01 08:00|2024-04-03 18:00|3|135|300", Del(jan));
            Assert.Equal("3|2024-04-05 00:00|2024-04-05 00:00|3|45|0", Del(anna));
            // One KW payout from the cash box, linked to Jan's trip.
            Assert.Equal("KW|KASA|200", W("select DDf_Symbol, BRa_Symbol, BZp_Kwota from CDN.BnkZapisy join CDN.DefDokumentow on DDf_DDfID = BZp_DDfId " +
                "join CDN.BnkRachunki on BRa_BRaID = BZp_BRaID"));
            // The cash record reaches back to Jan's trip through DelZaliczki and the trip line.
            Assert.Equal(jan, I(E("select DeL_PodmiotId from CDN.DelNag join CDN.DelElem on DlE_DeLId = DeL_DeLId join CDN.DelZaliczki on DlZ_DlEId = DlE_DlEId " +
                "join CDN.BnkZapisy on BZp_BZpID = DlZ_BZpId")));
            // Two trips: NIEMA's row is skipped.
            Assert.Equal(2, I(E("select count(*) from CDN.DelNag")));
            // A saved trip gives its id.
            var del = new dsDelegacjeOpt();
            new SqlDataAdapter("select * from ImpDelegacje where Kierowca = 'ANOWAK'", Erp.remoteConn).Fill(del.Delegacje);
            // The run left two trips, and this save of Anna's row is expected to return Id 3.
            Assert.Equal(3, del.saveDelToErp(s, del.Delegacje[0]).Id);
        }

        [Fact]
        public void UmowyZPlikuIZeSchematu()
        {
            Baza.Nowa();
            int jan = Pracownik("JKOWAL"), anna = Pracownik("ANOWAK"), ewa = Pracownik("EWA");
            // Jan has an old contract that ended in 2020 and a current one.
            int stara = Umowa(jan, "UMZ/1", D("2020-12-31"), 1000), biezaca = Umowa(jan, "UMZ/2", D("2999-12-31"), 3000);
            // Anna's only contract ended over a month ago, Ewa's ten days ago.
            int umAnna = Umowa(anna, "UMZ/3", DateTime.Today.AddMonths(-2), 2000), umEwa = Umowa(ewa, "UMZ/4", DateTime.Today.AddDays(-10), 500);

            var plik = new dsPracownicyOpt();
            // Semicolon-separated rows: Jan by code with 250,50 (decimal comma), Anna by id,
            // unknown NIEMA, and Ewa by id.
            List<string> okna = Baza.ZamykajOkna(() => plik.UruchomImportUmowyZlecenia(Plik("PracKod;PracId;Kwota\nJKOWAL;;250,50\n;" + anna + ";10\nNIEMA;;5\n;" + ewa + ";1\n"), 4));
            // Exactly one window, the summary.
            Assert.StartsWith("Wynik importu", Assert.Single(okna));
            // Ewa's contract, ended ten days ago, is still changed. Anna's, ended two months ago,
            // is not found. Jan gets the current UMZ/2, not UMZ/1.
            Assert.Equal(new[] { "Zmieniono :UMZ/2", "Nie znaleziono umowy", "nie znaleziono pracownika", "Zmieniono :UMZ/4" }, plik.Pracownicy.Select(r => r.Info).ToArray());
            Assert.Equal(3000m, plik.Pracownicy[0].WartoscPoprzenia);
            // 3000 + 250.5: the amount is added to the gross, not set.
            Assert.Equal(3250.5m, plik.Pracownicy[0].WartoscNowa);

            // The schema finds the employee by id the same way.
            Z("insert into ImpPracownicy (PracKod, PracId, Kwota) values ('', @p0, 100)", jan);
            var schemat = new dsPracownicyOpt();
            okna = Baza.ZamykajOkna(() => schemat.importuj(Schemat("UMOWY", dsSchematyImportu.RodzajSchematu.Umowy)));
            Assert.StartsWith("Wynik importu", Assert.Single(okna));
            // The result row gets Jan's code filled in.
            Assert.Equal("JKOWAL|Zmieniono :UMZ/2", schemat.Pracownicy[0].PracKod + "|" + schemat.Pracownicy[0].Info);

            // 3000 + 250.5 + 100 = 3350.5 and 500 + 1 = 501. The old and the unmatched contracts
            // stay as they were.
            Assert.Equal(new[] { 1000m, 3350.5m, 2000m, 501m }, new[] { stara, biezaca, umAnna, umEwa }.Select(Brutto).ToArray());
        }

        [Fact]
        public void DodatkiNaWyplacieListyPlac()
        {
            Baza.Nowa();
            int jan = Pracownik("JKOWAL"), anna = Pracownik("ANOWAK");
            // List 1 is April 2024 and list 2 is May 2024.
            E("insert into CDN.ListyPlac (LPL_NumerPelny, LPL_Miesiac, LPL_Rok) values ('LP/1', 4, 2024), ('LP/2', 5, 2024)");
            // Jan's payslip is on list 1 and Anna's on list 2.
            E("insert into CDN.Wyplaty (WPL_PraId, WPL_LplId, WPL_Miesiac, WPL_Rok) values (@p0, 1, 4, 2024), (@p1, 2, 5, 2024)", jan, anna);
            // Elements 1 and 2 are Jan's (type 5 = 100, type 6 = 20). Element 3 is Anna's type 6 =
            // 30.
            E("insert into CDN.WypElementy (WPE_WplId, WPE_TwpId, WPE_Wartosc) values (1, 5, 100), (1, 6, 20), (2, 6, 30)");
            // Reads elements 1 to 3 in id order.
            string Wartosci() => string.Join("|", Enumerable.Range(1, 3).Select(i => W("select WPE_Wartosc from CDN.WypElementy where WPE_WpeId = @p0", i)));

            // From the file: component 6 of payroll list 1 replaced; Anna has no payslip on that list.
            var plik = new dsPracownicyOpt();
            // For list 1, component 6, Jan's element 2 is set to 777: replaced, not added to.
            Baza.ZamykajOkna(() => plik.UruchomImportDodatkow(Plik("PracKod;Kwota\nJKOWAL;777\nANOWAK;1\n"), 1, 6));
            Assert.Equal(new[] { "OK", "Nie znaleziono Listy Płac na pracowiku" }, plik.Pracownicy.Select(r => r.Info).ToArray());
            Assert.Equal("100|777|30", Wartosci());

            // The schema: the payslip of the month after the row's, by employee id and component type.
            Z("insert into ImpPracownicy (PracId, Kwota, Miesiac, Rok, ElementId) values (@p0, 500, 3, 2024, 5), (@p0, 0, 3, 2024, 5), (@p1, 10, 3, 2024, 6), (@p0, 10, 3, 2024, 9)", jan, anna);
            // The employee given by code only: the payslip of that employee.
            Z("insert into ImpPracownicy (PracKod, Kwota, Miesiac, Rok, ElementId) values ('JKOWAL', 600, 3, 2024, 6)");
            // March rows go to the April payslip. Jan's 500 sets element 1 and Jan's 0 is refused.
            // Anna has no April payslip. Type 9 is absent. JKOWAL by code sets element 2 to 600.
            var schemat = new dsPracownicyOpt();
            List<string> okna = Baza.ZamykajOkna(() => schemat.importuj(Schemat("DODATKI", dsSchematyImportu.RodzajSchematu.Dodatki)));
            Assert.StartsWith("Wynik importu", Assert.Single(okna));
            Assert.Equal(new[] { "OK", "Zerowa Kwota wypłaty", "Nie znaleziono Listy Płac na pracowiku", "Nie znaleziono elementu", "OK" },
                schemat.Pracownicy.Select(r => r.Info).ToArray());
            // The previous value of element 1, before it became 500.
            Assert.Equal(100m, schemat.Pracownicy[0].WartoscPoprzenia);
            // Element 3 keeps 30. No row reached Anna's May payslip.
            Assert.Equal("500|600|30", Wartosci());
        }
    }
}
