/*
 * Command-line entry point. Without arguments it prints the usage text and stops. Otherwise it
 * copies the log file, correction schema id and default warehouse from the settings into static
 * fields, creates the ERP object from two connection strings, connects it, logs in, and only then
 * dispatches the job named by the first argument. Uruchom maps each job name to a data-set method.
 * Schemat looks up a named import schema and chooses the data set by the schema's kind.
 */
using System;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using DokumentLibraryCore;
using optimaEdi.Properties;
using static DokumentLibraryCore.dsSchematyImportu;

[assembly: InternalsVisibleTo("optimaEdi.Tests")]

namespace optimaEdi
{
    static class Program
    {
        /// <summary>The ERP of the running program (also Erp.ERP).</summary>
        public static ErpProgramu ERP;

        /// <summary>
        /// Printed both when there are no arguments and when the job name is unknown.
        /// </summary>
        const string Komendy = @"optimaEdi <zadanie> ...
  kompletacja                                    zmiany receptur (okno)
  schemat ""<nazwa>""                              uruchamia schemat importu o tej nazwie
  korekty                                        rozlicza korekty zamówień
  plany                                          importuje plany zakupów
  umowy <plik> <miesiąc>                         umowy zlecenia z pliku
  dodatki <plik> <id listy płac> <id składnika>  dodatki do wypłat z pliku
  kategorie <konto> <okres> <typ> [nizej]        kategorie z planu kont
  schematy4|kregi4|grupy4 [<konto>] <okres>      schematy księgowań, kręgi i grupy kosztów zespołu 4";

        [STAThread]
        static void Main(string[] args)
        {
            // Returns before the settings are read or anything is connected, so the help text
            // needs no database.
            if (args.Length == 0)
            {
                Console.WriteLine(Komendy);
                return;
            }
            // These static settings are set before any job runs; jobs such as the item picker read
            // dsKonfiguracja.MagDef later.
            Log.Plik = Settings.Default.LogPlik;
            dsSchematyImportu.IdSchematuKorekt = Settings.Default.ZamowieniaKorektySchemat;
            dsKonfiguracja.MagDef = Settings.Default.MagDef;
            ERP = new ErpProgramu(Settings.Default.ErpConnectionString, Settings.Default.ZrodloConnectionString);
            // The SQL connection is opened before LogIn, and both happen before Uruchom.
            ERP.PolaczSql();
            ERP.LogIn();
            Uruchom(args);
        }

        /// <summary>Runs the job named by a[0] with its arguments.</summary>
        internal static void Uruchom(string[] a)
        {
            // The account is taken only when there are at least three arguments. "kregi4 5" gives
            // konto "" and period 5, while "kregi4 40 5" gives konto "40" and period 5.
            string konto = a.Length > 2 ? a[1] : "";
            switch (a[0])
            {
                case "kompletacja": Application.Run(new ZmianyKompletacjiForm()); break;
                // Arguments are not checked beforehand. A missing argument or a non-numeric value
                // ends the program with the exception from indexing or int.Parse.
                case "schemat": Schemat(a[1]); break;
                case "korekty": new dsDokumentOpt().pobierajZamowieniaKorektyIrealizuj(false, Erp.conn); break;
                case "plany": dsDokumentOpt.importPlany(); break;
                case "umowy": new dsPracownicyOpt().UruchomImportUmowyZlecenia(a[1], int.Parse(a[2])); break;
                case "dodatki": new dsPracownicyOpt().UruchomImportDodatkow(a[1], int.Parse(a[2]), int.Parse(a[3])); break;
                // The "lower" flag is on only when a fifth argument exists and equals "nizej"
                // exactly.
                case "kategorie": new dsKsiegowoscOpt().dodajKategorieWgNumeru(a[1], int.Parse(a[2]), int.Parse(a[3]), a.Length > 4 && a[4] == "nizej"); break;
                case "schematy4": new dsKsiegowoscOpt().dodajSchematyDekretow4ki(konto, int.Parse(a[a.Length - 1])); break;
                case "kregi4": new dsKsiegowoscOpt().dodajKregiKosztow4ki(konto, int.Parse(a[a.Length - 1])); break;
                case "grupy4": new dsKsiegowoscOpt().dodajGrupyKosztow4ki(konto, int.Parse(a[a.Length - 1])); break;
                default: Console.WriteLine(Komendy); break;
            }
        }

        /// <summary>Runs the import schema of that name by its kind.</summary>
        static void Schemat(string nazwa)
        {
            ImportSchematRow s = getSchemat(nazwa, Erp.conn);
            // When getSchemat returns null, the switch value is null and the first case prints the
            // missing name. Kinds not listed fall out of the switch and do nothing.
            switch (s?.Isc_Rodzaj)
            {
                case null: Console.WriteLine("Brak schematu: " + nazwa); break;
                case RodzajSchematu.Dokumenty: new dsDokumentOpt().importujZodleglejBazy(s, false, false, new dokForm(), new ImportZdalnyForm()); break;
                case RodzajSchematu.RejestrVat:
                // Both the VAT-register and the cash kinds go to the same data set, which chooses
                // the path by kind.
                case RodzajSchematu.Kasa: new dsKsiOpt().importuj(s); break;
                case RodzajSchematu.Wms: new dsWmsDocumentsOptima().importuj(s); break;
                case RodzajSchematu.Kontrahenci: new dsKontrahenciOpt().importuj(s); break;
                case RodzajSchematu.Delegacje: new dsDelegacjeOpt().importuj(s); break;
                case RodzajSchematu.Umowy:
                case RodzajSchematu.Dodatki: new dsPracownicyOpt().importuj(s); break;
                case RodzajSchematu.KsiegowoscVat:
                case RodzajSchematu.KsiegowoscDekrety:
                    dsKsiegowoscOpt k = new dsKsiegowoscOpt();
                    // The check passed in is a method of the same instance that runs the import.
                    k.importuj(s, k.SprawdzZmienioneZapisy);
                    break;
            }
        }
    }
}
