using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Globalization;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using DokumentLibraryCore;
using optimaEdi;
using Xunit;

// The program's ERP object and connections are static: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace optimaEdi.Tests
{
    /// <summary>
    /// Test databases: fresh ERP and source catalogs on the SQL Server replacement that tests/run.sh
    /// started (SQLSERVER_PORT, SQLSERVER_DATA, SQLSERVER_DLL), and the program's ERP object over them.
    /// </summary>
    public static class Baza
    {
        private static int licznik;

        public static string Katalog(string nazwa) => Path.GetFullPath(Path.Combine(Korzen, nazwa));

        public static string Korzen
        {
            get
            {
                string d = AppDomain.CurrentDomain.BaseDirectory;
                while (!Directory.Exists(Path.Combine(d, "stubs"))) d = Path.GetDirectoryName(d.TrimEnd('/'));
                return d;
            }
        }

        public static string Polaczenie(string katalog) =>
            "Data Source=127.0.0.1," + (Environment.GetEnvironmentVariable("SQLSERVER_PORT") ?? "14330") +
            ";Initial Catalog=" + katalog + ";User ID=sa;Password=x;Encrypt=false";

        /// <summary>Runs script files into a catalog through the replacement's script mode.</summary>
        public static void Skrypt(string katalog, IEnumerable<string> pliki)
        {
            var p = Process.Start(new ProcessStartInfo("dotnet",
                "\"" + Environment.GetEnvironmentVariable("SQLSERVER_DLL") + "\" script \"" + Environment.GetEnvironmentVariable("SQLSERVER_DATA") +
                "\" " + katalog + " " + string.Join(" ", pliki.Select(f => "\"" + f + "\"")))
            { UseShellExecute = false, RedirectStandardError = true });
            string bledy = p.StandardError.ReadToEnd();
            p.WaitForExit();
            if (p.ExitCode != 0) throw new Exception("script " + katalog + ": " + bledy);
        }

        /// <summary>The scripts laid into the ERP database ("Erp") or the source database ("Zrodlo").</summary>
        public static IEnumerable<string> Skrypty(string rodzaj) =>
            Directory.GetFiles(Katalog("stubs/erp"), "*.sql").OrderBy(f => f)
                .Concat(Directory.GetFiles(Katalog("src/optimaEdi/Sql"), rodzaj + ".*.sql").OrderBy(f => f));

        /// <summary>New ERP and source databases, with the program's ERP object logged in over them.</summary>
        public static ErpProgramu Nowa()
        {
            string nr = DateTime.Now.ToString("HHmmssfff") + "_" + (++licznik);
            Skrypt("ERP" + nr, Skrypty("Erp"));
            Skrypt("ZRODLO" + nr, Skrypty("Zrodlo"));
            ErpProgramu erp = new ErpProgramu(Polaczenie("ERP" + nr), Polaczenie("ZRODLO" + nr));
            Program.ERP = erp;
            erp.PolaczSql();
            erp.LogIn();
            return erp;
        }

        /// <summary>Runs SQL on a connection, values as @p0, @p1 …; gives the first value of the first row.</summary>
        public static object Sql(SqlConnection conn, string sql, params object[] wartosci) => Erp.Polecenie(conn, sql, wartosci);

        /// <summary>Rows of a query (values as @p0, @p1 …), each as its values joined by "|" (dates as yyyy-MM-dd).</summary>
        public static List<string> Wiersze(SqlConnection conn, string sql, params object[] wartosci)
        {
            DataTable t = new DataTable();
            SqlDataAdapter a = new SqlDataAdapter(sql, conn);
            for (int i = 0; i < wartosci.Length; i++) a.SelectCommand.Parameters.AddWithValue("@p" + i, wartosci[i]);
            a.Fill(t);
            return t.Rows.Cast<DataRow>().Select(r => string.Join("|", r.ItemArray.Select(v =>
                v is DateTime d ? d.ToString("yyyy-MM-dd") : Convert.ToString(v, CultureInfo.InvariantCulture)))).ToList();
        }

        /// <summary>
        /// Runs an action that may show modal windows: each window that opens is recorded (title and
        /// text of its controls) and closed, so the action goes on as if the user had closed it.
        /// </summary>
        public static List<string> ZamykajOkna(Action akcja)
        {
            var okna = new List<string>();
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    // Mono's MessageBox paints its text (field msgbox_text) instead of holding it in a control.
                    object tekst = f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance)?.GetValue(f);
                    okna.Add(f.Text + "|" + (tekst == null ? "" : tekst + "|") + string.Join("|", Teksty(f)));
                    f.Close();
                }
            };
            timer.Start();
            try { akcja(); } finally { timer.Stop(); timer.Dispose(); }
            return okna;
        }

        private static IEnumerable<string> Teksty(Control c) =>
            c.Controls.Cast<Control>().SelectMany(k => new[] { k.Text }.Concat(Teksty(k)));
    }
}
