/*
 * Seeds a source database (Erp.remoteConn) with VAT records and journal entries, runs the
 * program's command line through Uruchom, and checks what lands in the ERP database (Erp.conn).
 * Nowa prepares both databases plus the ERP contractors, categories, account tree and journals the
 * import maps onto; Schemat stores the import schema a command names, and Vat and Dekret write
 * source rows. Odpowiadaj answers the repeated-import questions from a timer while a run blocks.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;
using DokumentLibrary;
using DokumentLibraryCore;
using Xunit;

namespace optimaEdi.Tests
{
    /// <summary>VAT records and journal entries from the source database, categories, class-4 procedures.</summary>
    public class KsiegowoscTests
    {
        private static object E(string sql, params object[] p) => Baza.Sql(Erp.conn, sql, p);
        private static object Z(string sql, params object[] p) => Baza.Sql(Erp.remoteConn, sql, p);
        private static decimal D(string s) => decimal.Parse(s, CultureInfo.InvariantCulture);

        /// <summary>Rows of a query, each as its values joined by "|" (dates as yyyy-MM-dd).</summary>
        private static List<string> W(SqlConnection conn, string sql) => Baza.Wiersze(conn, sql);

        /// <summary>New databases with contractors, categories, the accounts and journals of period 1 in the ERP.</summary>
        private static void Nowa()
        {
            Baza.Nowa();
            // The error list is static and outlives a test, so it is emptied with each fresh
            // database.
            dsKsiegowosc.bledy.Clear();
            E("insert into CDN.Kontrahenci (Knt_Kod, Knt_Nazwa1, Knt_NIP) values ('ALFA', 'Alfa', '5250001009'), ('BETA', 'Beta', '')");
            E("insert into CDN.Kategorie (Kat_KodSzczegol, Kat_KodOgolny) values ('TOWARY', 'TOWARY'), ('K_TOWARY', 'K_TOWARY'), ('USLUGI', 'USLUGI')");
            // Acc_ParId relies on ids following insert order from 1: 401 is 2 and 401-02 is 4, so
            // 401-01 and 401-02 sit under 401 and 401-02-01 under 401-02.
            E("insert into CDN.Konta (Acc_OObID, Acc_Numer, Acc_Nazwa, Acc_ParId) values (1, '201', 'Odbiorcy', 0), (1, '401', 'Zużycie', 0), " +
                "(1, '401-01', 'Biurowe', 2), (1, '401-02', 'Paliwo', 2), (1, '401-02-01', 'Osobowe', 4), (1, '402', 'Usługi', 0)");
            E("insert into CDN.Dzienniki (Dzi_OObID, Dzi_Symbol) values (1, 'PK'), (1, 'BANK')");
        }

        /// <summary>
        /// Parm1 is always 'ZAKUP', which the first VAT test shows replacing an empty source
        /// register; the portion settings are passed as strings, empty when not used.
        /// </summary>
        private static void Schemat(string nazwa, int rodzaj, string porcja, string poPorcji, string warunek) =>
            E("insert into dbo.ImportSchematy (Isc_Name, Isc_Rodzaj, Isc_Parm1, Isc_Parm2, Isc_Parm3, Isc_Warunek) values (@p0, @p1, 'ZAKUP', @p2, @p3, @p4)",
                nazwa, rodzaj, porcja, poPorcji, warunek);

        /// <summary>A source VAT record (register ZAKUP) with its elements "category:net:extra amount".</summary>
        private static void Vat(string dokument, string nip, string kod, string data, int deklRokMies, string forma, params string[] elementy)
        {
            Z("insert into CDN.VatNag (VaN_Typ, VaN_KntNip, VaN_KntKod, VaN_Rejestr, VaN_Dokument, VaN_IdentKsieg, VaN_DataWys, VaN_DataZap, VaN_DataOpe, " +
                "VaN_DeklRokMies, VaN_FPNazwa, VaN_TerminPlatn) values (1, @p0, @p1, 'ZAKUP', @p2, @p2, @p3, @p3, @p3, @p4, @p5, @p3)", nip, kod, dokument, DateTime.Parse(data), deklRokMies, forma);
            // An element "TOWARY:1000:50" gives net 1000, VAT 1000 × 0.23 = 230, category TOWARY
            // and extra amount 50; an empty category part stays an empty string.
            foreach (string[] e in elementy.Select(e => e.Split(':')))
            {
                Z("insert into CDN.VatElem (VaT_VaNID, VaT_Stawka, VaT_Netto, VaT_VAT, VaT_Kategoria, VaT_WartoscZak) values ((select max(VaN_VaNID) from CDN.VatNag), 23, @p0, @p1, @p2, @p3)",
                    D(e[1]), D(e[1]) * 0.23m, e[0], D(e[2]));
            }
        }

        /// <summary>A source journal entry of period 1 with its elements "Wn:Ma:amount[:currency amount:settlement]".</summary>
        private static void Dekret(string ident, string dziennik, string data, params string[] elementy)
        {
            Z("insert into CDN.DekNag (DeN_OObId, DeN_Dziennik, DeN_IdentKsieg, DeN_DataDok, DeN_DataOpe, DeN_DataWys) values (1, @p0, @p1, @p2, @p2, @p2)", dziennik, ident, DateTime.Parse(data));
            // Appending "::" guarantees at least five parts: "401-01:201:10" becomes 401-01, 201,
            // 10, "", "", read as no currency amount and settlement 0, while "201:402:430:100:1"
            // gives currency amount 100 and settlement 1, with the rate fixed at 4.3.
            foreach (string[] e in elementy.Select(e => (e + "::").Split(':')))
            {
                Z("insert into CDN.DekElem (DeE_DeNId, DeE_KontoWn, DeE_KontoMa, DeE_Kwota, DeE_KwotaWal, DeE_KursWal, DeE_Rozrachunki) values ((select max(DeN_DeNId) from CDN.DekNag), @p0, @p1, @p2, @p3, 4.3, @p4)",
                    e[0], e[1], D(e[2]), e[3] == "" ? 0m : D(e[3]), e[4] == "" ? 0 : int.Parse(e[4]));
            }
        }

        /// <summary>
        /// Runs the action answering each PowtornyImportPytanieForm in turn by the button of the given text
        /// ("+" before it ticks "remember" first, "" closes the window); gives the document numbers asked about.
        /// </summary>
        private static List<string> Odpowiadaj(Action akcja, params string[] odpowiedzi)
        {
            var pytania = new List<string>();
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                PowtornyImportPytanieForm f = Application.OpenForms.OfType<PowtornyImportPytanieForm>().FirstOrDefault(o => o.Visible);
                if (f == null) return;
                // Answers are used in question order; once they run out every later question gets
                // "Pomiń".
                string odp = pytania.Count < odpowiedzi.Length ? odpowiedzi[pytania.Count] : "Pomiń";
                pytania.Add(f.NumerDok);
                if (odp == "")
                {
                    f.Close();
                    return;
                }
                f.Controls.OfType<CheckBox>().Single().Checked = odp.StartsWith("+");
                f.Controls.OfType<Button>().Single(b => b.Text == odp.TrimStart('+')).PerformClick();
            };
            // Unlike Wybierz the timer keeps running, so one run can be answered several times; it
            // is disposed even when the action throws.
            timer.Start();
            try { akcja(); } finally { timer.Dispose(); }
            return pytania;
        }

        private static void Uruchom(string polecenie) => Program.Uruchom(polecenie.Split('|'));

        private const string Rejestry = "select VaN_Dokument, Knt_Kod, VaN_DataOpe, VaN_DataPrawaOdl, FPl_Nazwa from CDN.VatNag " +
            "left join CDN.Kontrahenci on Knt_KntId = VaN_PodID left join CDN.FormyPlatnosci on FPl_FPlId = VaN_FPlId order by VaN_VaNID";
        private const string KwotyDod = "select VaK_Kwota, Kat_KodSzczegol from CDN.VatKwotyDod left join CDN.Kategorie on Kat_KatID = VaK_KatID";

        [Fact]
        public void RejestrVatWPorcjachZKontrahentemDatamiIKategoriami()
        {
            Nowa();
            Schemat("VAT", 9, "1", "", "VaN_DataZap >= '2023-12-01'");
            Vat("FZ/1", "5250001009", "", "2023-12-04", 202312, "przelew", "TOWARY:1000:50", ":100:0");
            Vat("FZ/2", "", "BETA", "2023-12-10", 0, "gotówka", "TOWARY:200:0");
            Vat("FZ/0", "", "BETA", "2023-11-10", 0, "gotówka");
            Z("update CDN.VatNag set VaN_Rejestr = '' where VaN_Dokument = 'FZ/2'");
            Uruchom("schemat|VAT");
            // One portion per record, each after a fresh login; logged out after the last.
            Assert.Null(Program.ERP.Login);
            // FZ/1 finds ALFA by NIP and FZ/2, without one, is matched by code BETA; the
            // declaration month 202312 of FZ/1 appears as 2023-12-31 in VaN_DataPrawaOdl, while
            // FZ/2 with 0 leaves it empty.
            Assert.Equal(new[] { "FZ/1|ALFA|2023-12-04|2023-12-31|przelew", "FZ/2|BETA|2023-12-10||gotówka" }, W(Erp.conn, Rejestry));
            Assert.Equal(new[] { "1|1000.00|TOWARY", "1|100.00|", "2|200.00|TOWARY" },
                W(Erp.conn, "select VaT_VaNID, VaT_Netto, Kat_KodSzczegol from CDN.VatTab left join CDN.Kategorie on Kat_KatID = VaT_KatID order by VaT_VaTID"));
            // Only the nonzero extra amount is kept, under K_TOWARY for TOWARY; the zero amount of
            // the uncategorised element leaves no row.
            Assert.Equal(new[] { "50.00|K_TOWARY" }, W(Erp.conn, KwotyDod));
            // An empty register takes the schema's default.
            Assert.Equal(new[] { "ZAKUP", "ZAKUP" }, W(Erp.conn, "select VaN_Rejestr from CDN.VatNag"));

            // Run again (a new start of the program): the records not changed since are replaced, none is there twice.
            Program.ERP.LogIn();
            Uruchom("schemat|VAT");
            Assert.Equal(new[] { "FZ/1|ALFA|2023-12-04|2023-12-31|przelew", "FZ/2|BETA|2023-12-10||gotówka" }, W(Erp.conn, Rejestry));
            Assert.Equal(3, W(Erp.conn, "select * from CDN.VatTab").Count);
        }

        [Fact]
        public void KontrahentPoKodzieGdyNipNieznanyKwotaBezKategoriiKJednymZapisem()
        {
            Nowa();
            Schemat("VAT", 9, "", "1", "");
            // The NIP matches no contractor, so the code BETA is used; "czek" matches no payment
            // form and leaves it empty.
            Vat("FZ/1", "111-111-11-11", "BETA", "2023-06-30", 0, "czek", "USLUGI:300:30");
            Vat("FZ/2", "", "", "2023-06-30", 0, "przelew");
            Uruchom("schemat|VAT");
            // A single portion keeps the login; the records are saved together at its end.
            Assert.NotNull(Program.ERP.Login);
            Assert.Equal(new[] { "FZ/1|BETA|2023-06-30||", "FZ/2||2023-06-30||przelew" }, W(Erp.conn, Rejestry));
            // No K_USLUGI exists among the seeded categories, so the 30 is stored without a
            // category.
            Assert.Equal(new[] { "30.00|" }, W(Erp.conn, KwotyDod));
        }

        private const string Dekrety = "select DeN_IdentKsieg, Dzi_Symbol, DeN_Bufor from CDN.DekretyNag join CDN.Dzienniki on Dzi_DziID = DeN_DziId order by DeN_DeNId";

        [Fact]
        public void DekretyDoBuforaPoOstatnimKsiegowaniu()
        {
            Nowa();
            // Maps source journal WB to the ERP journal BANK, which D2 needs; the KsiRozrachunki
            // row gives settlement 1 its currency EUR.
            E("insert into dbo.MapDziennik (MaD_Rodzaj, MaD_Zrodlo, MaD_Erp) values (0, 'WB', 'BANK')");
            E("insert into CDN.KsiRozrachunki (KRo_Dokument, KRo_Waluta) values ('FV/1', 'EUR')");
            // This posted entry (DeN_Bufor 0) of 2024-01-05 sets the date before which source
            // entries are passed over, as D0 of 2024-01-03 shows.
            E("insert into CDN.DekretyNag (DeN_DziId, DeN_DataOpe, DeN_IdentKsieg, DeN_Bufor) values (1, '2024-01-05', 'POSTED', 0)");
            Schemat("DEK", 10, "", "", "DeN_DataOpe < '2024-02-01'");
            Dekret("D0", "PK", "2024-01-03", "401-01:201:10");
            Dekret("D1", "PK", "2024-01-10", "401-01:201:123.45", "401-02:201:50");
            Dekret("D2", "WB", "2024-01-12", "201:402:430:100:1");
            Dekret("D3", "PK", "2024-01-15");
            Dekret("D4", "PK", "2024-02-15", "401-01:201:1");
            Uruchom("schemat|DEK");
            Assert.Equal(new[] { "POSTED|PK|0", "D1|PK|1", "D2|BANK|1" }, W(Erp.conn, Dekrety));
            Assert.Equal(new[] { "2|401-01|201|123.45||", "2|401-02|201|50.00||", "3|201|402|430.00|EUR|100.00" },
                W(Erp.conn, "select DeE_DeNId, DeE_KontoWn, DeE_KontoMa, DeE_Kwota, DeE_Waluta, DeE_KwotaWal from CDN.DekretyElem order by DeE_DeEId"));
            // D0 (before the last posting) is not logged; D3 without elements is logged with no ERP id.
            Assert.Equal(new[] { "0|2|2|0", "0|3|3|0", "0|4|0|0" }, W(Erp.conn, "select ImE_Rodzaj, ImE_DokId, ImE_OptimaId, ImE_Stan from dbo.ImpElem order by ImE_Id"));
        }

        [Fact]
        public void PonownyImportPodmieniaNiezmienioneIPytaOZmienione()
        {
            Nowa();
            Schemat("DEK", 10, "", "", "");
            foreach (string d in new[] { "A", "B", "C", "D" }) Dekret(d, "PK", "2024-01-10", "401-01:201:10");
            Uruchom("schemat|DEK");
            // A future DeN_TS_Zmiany marks A, B and C as changed in the ERP after their import,
            // which makes the next run ask about them.
            E("update CDN.DekretyNag set DeN_TS_Zmiany = '2099-01-01' where DeN_IdentKsieg in ('A', 'B', 'C')");

            List<string> pytania = Odpowiadaj(() => Uruchom("schemat|DEK"), "Usuń i zastąp", "", "+Pomiń");
            // Asked for A, B (closed without an answer: kept) and C; D, not changed, is replaced without asking.
            Assert.Equal(new[] { "A", "B", "C" }, pytania);
            // A and D are deleted and imported anew as 5 and 6, while B and C keep ids 2 and 3.
            Assert.Equal(new[] { "2|B", "3|C", "5|A", "6|D" }, W(Erp.conn, "select DeN_DeNId, DeN_IdentKsieg from CDN.DekretyNag order by DeN_DeNId"));
            // Both B, closed unanswered, and C, skipped with remember ticked, are logged with
            // ImE_Stan 1 under their source ids 2 and 3.
            Assert.Equal(new[] { "2", "3" }, W(Erp.conn, "select ImE_DokId from dbo.ImpElem where ImE_Stan = 1 order by ImE_DokId"));
            Assert.Equal(4, W(Erp.conn, "select * from CDN.DekretyElem").Count);

            // Skipped ones stay skipped and are not asked about again.
            Assert.Empty(Odpowiadaj(() => Uruchom("schemat|DEK")));
            Assert.Equal(new[] { "2|B", "3|C", "7|A", "8|D" }, W(Erp.conn, "select DeN_DeNId, DeN_IdentKsieg from CDN.DekretyNag order by DeN_DeNId"));
        }

        [Fact]
        public void BladWPaczceBezZapisuPoKazdym_PaczkaPonownieWNastepnymImporcie()
        {
            Nowa();
            // Unlike the other journal tests this schema sets Parm3 to "1"; the run below shows
            // one failing entry then leaves the whole packet unsaved.
            Schemat("DEK", 10, "", "1", "");
            Dekret("A", "PK", "2024-01-10", "401-01:201:10");
            Dekret("B", "NIEMA", "2024-01-11", "401-01:201:20");
            Dekret("C", "PK", "2024-01-12", "401-01:201:30");
            Uruchom("schemat|DEK");
            // B, of an unknown journal, fails the packet: nothing is saved, and nothing is logged as imported.
            Assert.Empty(W(Erp.conn, "select * from CDN.DekretyNag"));
            Assert.Empty(W(Erp.conn, "select * from dbo.ImpElem"));

            // The static error list still holds B's error from the failed run and is emptied
            // before the retry.
            dsKsiegowosc.bledy.Clear();
            Z("update CDN.DekNag set DeN_Dziennik = 'PK' where DeN_IdentKsieg = 'B'");
            Uruchom("schemat|DEK");
            Assert.Equal(new[] { "A|PK|1", "B|PK|1", "C|PK|1" }, W(Erp.conn, Dekrety));
            Assert.Equal(3, W(Erp.conn, "select * from dbo.ImpElem").Count);
        }

        [Fact]
        public void UsuwaniePoIdentyfikatorzeZostawiaZaksiegowane()
        {
            Nowa();
            // In a fresh ERP database BUFOR gets id 1 and POSTED id 2; V1 and V2 likewise get 1
            // and 2.
            E("insert into CDN.DekretyNag (DeN_DziId, DeN_IdentKsieg, DeN_Bufor) values (1, 'BUFOR', 1), (1, 'POSTED', 0)");
            E("insert into CDN.VatNag (VaN_Dokument) values ('V1'), ('V2')");
            dsKsiegowoscOpt k = new dsKsiegowoscOpt();
            k.usunDekretOptima(1);
            k.usunDekretOptima(2);
            k.usunVatOptima(2);
            Assert.Equal(new[] { "POSTED" }, W(Erp.conn, "select DeN_IdentKsieg from CDN.DekretyNag"));
            Assert.Equal(new[] { "V1" }, W(Erp.conn, "select VaN_Dokument from CDN.VatNag"));
        }

        private const string Kategorie = "select Kat_KodOgolny, Kat_KodSzczegol, Kat_Poziom, Kat_KontoSegmentWN, Kat_KontoSegmentMA from CDN.Kategorie " +
            "where Kat_KodSzczegol like '4%' order by Kat_KatID";

        [Fact]
        public void KategorieZPlanuKont_PonownieTylkoNowe()
        {
            Nowa();
            // Creates categories for 401 and its direct children: 401 at level 1 and 401-01,
            // 401-02 at level 2, all with KodOgolny 401 and the account in the Wn segment;
            // 401-02-01 is not reached.
            Uruchom("kategorie|401|1|1");
            E("insert into CDN.Konta (Acc_OObID, Acc_Numer, Acc_Nazwa, Acc_ParId) values (1, '401-03', 'Media', 2)");
            Uruchom("kategorie|401|1|1");
            Assert.Equal(new[] { "401|401|1|401|", "401|401-01|2|401-01|", "401|401-02|2|401-02|", "401|401-03|2|401-03|" }, W(Erp.conn, Kategorie));
        }

        [Fact]
        public void NizejOdPoziomuKontaTyp2WSegmencieMa()
        {
            Nowa();
            // With "nizej" the categories start below 401-02: its child 401-02-01 becomes its own
            // level-1 general category, and the fourth part 2 puts the account in the Ma segment.
            Uruchom("kategorie|401-02|1|2|nizej");
            Assert.Equal(new[] { "401-02-01|401-02-01|1||401-02-01" }, W(Erp.conn, Kategorie));
        }

        [Fact]
        public void SchematyKregiIGrupyCzworekDlaKontaIDlaWszystkich()
        {
            Baza.Nowa();
            // Source accounts in the remote database: 401, 402 and 501 with Acc_OObID 1, 403 with
            // Acc_OObID 2.
            Z("insert into CDN.Konta (Acc_OObID, Acc_Numer, Acc_Nazwa) values (1, '401', 'Zużycie'), (1, '402', 'Usługi'), (1, '501', 'Koszty'), (2, '403', 'Podatki')");
            foreach (string p in new[] { "schematy4|402|1", "kregi4|402|1", "grupy4|402|1", "schematy4|1", "kregi4|1", "grupy4|1" }) Uruchom(p);
            // The run for all adds 401 and 403 after 402 without repeating it and never takes 501;
            // schemes include 403 of Acc_OObID 2, while KregiKosztow4 and GrupyKosztow4 below keep
            // only Acc_OObID 1.
            Assert.Equal(new[] { "402|Usługi", "401|Zużycie", "403|Podatki" }, W(Erp.remoteConn, "select Sc4_Konto, Sc4_Nazwa from CDN.Schematy4 order by Sc4_Id"));
            Assert.Equal(new[] { "1|402", "1|401" }, W(Erp.remoteConn, "select Kr4_OObId, Kr4_Konto from CDN.KregiKosztow4 order by Kr4_Id"));
            Assert.Equal(new[] { "1|402", "1|401" }, W(Erp.remoteConn, "select Gr4_OObId, Gr4_Konto from CDN.GrupyKosztow4 order by Gr4_Id"));
        }
    }
}
