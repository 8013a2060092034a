/*
 * Drives ZmianyKompletacjiForm through its buttons against a fresh ERP database, then reads
 * CDN.ProdSkladniki to see which recipe lines the replace and delete actions changed. Towar and
 * Receptura seed items and one-line recipes, Wybierz answers the WybierzTowarModal a button opens,
 * and Linie counts lines afterwards. Each test starts with Baza.Nowa, so ids and counts begin from
 * an empty database.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using DokumentLibraryCore;
using Xunit;

namespace optimaEdi.Tests
{
    /// <summary>Recipe changes in ZmianyKompletacjiForm, items picked in WybierzTowarModal, on the ERP database.</summary>
    public class KompletacjaTests
    {
        /// <summary>
        /// Returns the new Twr_TwrId by reading it back by code, so codes must be unique within a
        /// test; here produkt 1 marks a finished product and 0 a component.
        /// </summary>
        private static int Towar(string kod, int produkt)
        {
            Baza.Sql(Erp.conn, "insert into CDN.Towary (Twr_Kod, Twr_Nazwa, Twr_Produkt) values (@p0, @p1, @p2)", kod, "Towar " + kod, produkt);
            return Convert.ToInt32(Baza.Sql(Erp.conn, "select Twr_TwrId from CDN.Towary where Twr_Kod = @p0", kod));
        }

        /// <summary>A recipe of the product with one line of the component.</summary>
        private static void Receptura(int produkt, int skladnik)
        {
            Baza.Sql(Erp.conn, "insert into CDN.ProdReceptury (PdR_TwrId, PdR_Nazwa) values (@p0, 'R')", produkt);
            // The line is joined through max(PdR_PdRId), which is the recipe just inserted only
            // while nothing else adds recipes in between.
            Baza.Sql(Erp.conn, "insert into CDN.ProdSkladniki (PdS_PdRId, PdS_TwrId, PdS_Ilosc) values ((select max(PdR_PdRId) from CDN.ProdReceptury), @p0, 1)", skladnik);
        }

        /// <summary>
        /// Counts the component's lines over all recipes of the product; after a replace or delete
        /// the tests expect 0 or 1.
        /// </summary>
        private static int Linie(int produkt, int skladnik) => Convert.ToInt32(Baza.Sql(Erp.conn,
            "select count(*) from CDN.ProdSkladniki join CDN.ProdReceptury on PdR_PdRId = PdS_PdRId where PdR_TwrId = @p0 and PdS_TwrId = @p1", produkt, skladnik));

        private static Control K(Form f, string nazwa) => f.Controls.Find(nazwa, true)[0];

        /// <summary>
        /// Clicks the form's button; in the WybierzTowarModal that opens, selects the rows of the codes
        /// given and confirms (no codes: cancels). Gives the codes the window listed.
        /// </summary>
        private static List<string> Wybierz(Form f, string przycisk, params string[] kody)
        {
            var lista = new List<string>();
            // The click below blocks while the modal runs its own message loop, so the dialog can
            // only be answered from a timer tick inside that loop.
            var timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                WybierzTowarModal m = Application.OpenForms.OfType<WybierzTowarModal>().FirstOrDefault(o => o.Visible);
                if (m == null) return;
                timer.Stop();
                DataGridView grid = m.Controls.OfType<DataGridView>().Single();
                var wiersze = grid.Rows.Cast<DataGridViewRow>().ToList();
                lista.AddRange(wiersze.Select(r => (string)r.Cells["TwrKod"].Value));
                var wybrane = wiersze.Where(r => kody.Contains(r.Cells["TwrKod"].Value)).ToList();
                // Setting CurrentCell changes the selection, so it comes before the loop that sets
                // Selected row by row.
                if (wybrane.Count > 0) grid.CurrentCell = wybrane[0].Cells[0];
                foreach (DataGridViewRow r in wiersze) r.Selected = wybrane.Contains(r);
                (kody.Length > 0 ? m.AcceptButton : m.CancelButton).PerformClick();
            };
            timer.Start();
            ((Button)K(f, przycisk)).PerformClick();
            timer.Dispose();
            return lista;
        }

        /// <summary>
        /// Its result is the list Baza.ZamykajOkna gives for the click; the tests expect one entry
        /// holding the result message, or none when the form had nothing to do.
        /// </summary>
        private static List<string> Wykonaj(Form f) => Baza.ZamykajOkna(() => ((Button)K(f, "bWykonaj")).PerformClick());

        [Fact]
        public void ZamienPotemUsunSkladnikTylkoWWybranychProduktach()
        {
            Baza.Nowa();
            // P1 to P3 are products, each holding C1 in its recipe; C2 has no recipe line yet and
            // serves as the replacement.
            int p1 = Towar("P1", 1), p2 = Towar("P2", 1), p3 = Towar("P3", 1), c1 = Towar("C1", 0), c2 = Towar("C2", 0);
            foreach (int p in new[] { p1, p2, p3 }) Receptura(p, c1);
            Baza.Sql(Erp.conn, "update CDN.Towary set Twr_Drobnica = 1 where Twr_TwrId = @p0", p2);
            using (var f = new ZmianyKompletacjiForm())
            {
                f.Show();
                // The product list offers finished products only; a product chosen again is listed once, with the item's Drobnica.
                Assert.Equal(new[] { "P1", "P2", "P3" }, Wybierz(f, "bWybierzProdukt", "P1", "P2"));
                Wybierz(f, "bWybierzProdukt", "P1");
                Assert.Equal(new[] { "P1:0", "P2:1" }, ((DataGridView)K(f, "dataGridView1")).Rows.Cast<DataGridViewRow>()
                    .Select(r => r.Cells["twrKodDataGridViewTextBoxColumn"].Value + ":" + r.Cells["drobnicaDataGridViewTextBoxColumn"].Value).OrderBy(t => t));
                Assert.Equal(5, Wybierz(f, "bTowar", "C1").Count);
                Wybierz(f, "bTowar2", "C2");
                ((RadioButton)K(f, "rZamien")).Checked = true;
                // Replacing touches only the chosen P1 and P2, so the message counts 2 and P3
                // keeps C1.
                Assert.Contains("Zamieniono: 2 surowców", Assert.Single(Wykonaj(f)));
                Assert.Equal(new[] { 0, 1, 0, 1, 1 }, new[] { Linie(p1, c1), Linie(p1, c2), Linie(p2, c1), Linie(p2, c2), Linie(p3, c1) });

                Wybierz(f, "bTowar", "C2");
                ((RadioButton)K(f, "rUsun")).Checked = true;
                Assert.Contains("Usunięto: 2 surowców", Assert.Single(Wykonaj(f)));
                // Deleting C2 removes it from P1 and P2 only; P3, never chosen, still has its C1
                // line.
                Assert.Equal(new[] { 0, 0, 1 }, new[] { Linie(p1, c2), Linie(p2, c2), Linie(p3, c1) });
            }
        }

        [Fact]
        public void BezProduktuSkladnikaLubZamiennikaWykonajNicNieZmienia()
        {
            Baza.Nowa();
            int p1 = Towar("P1", 1), c1 = Towar("C1", 0);
            // C2 exists as a possible replacement but is never chosen, so the replace step lacks
            // its second item.
            Towar("C2", 0);
            Receptura(p1, c1);
            using (var f = new ZmianyKompletacjiForm())
            {
                f.Show();
                ((RadioButton)K(f, "rUsun")).Checked = true;
                Wybierz(f, "bTowar", "C1");
                Assert.Empty(Wykonaj(f));   // no product
                Wybierz(f, "bWybierzProdukt", "P1");
                // The earlier C1 choice does not survive the cancel, as the empty result below
                // shows.
                Wybierz(f, "bTowar");       // cancelled: no component
                Assert.Empty(Wykonaj(f));
                Wybierz(f, "bTowar", "C1");
                ((RadioButton)K(f, "rZamien")).Checked = true;
                Assert.Empty(Wykonaj(f));   // no second component
                Assert.Equal(1, Linie(p1, c1));
            }
        }
    }
}
