/*
 * Lets the user list finished products, pick one component, and either delete that component from
 * those products' recipes or replace it with a second component. bWybierzProdukt_Click fills the
 * grid's bound Towary table from a multi-select picker, bTowar_Click and bTowar2_Click store the
 * component ids in TwrId and TwrId2, and the radio buttons set Akcja. bWykonaj_Click checks these
 * fields, calls Program.ERP.PolaczSql, then runs ZamienTowary or UsunTowary once per listed
 * product over Erp.conn and reports the summed row count.
 */
using DokumentLibraryCore;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;
using System.Windows.Forms;

namespace optimaEdi
{
    public partial class ZmianyKompletacjiForm : Form
    {
        /// <summary>
        /// Zero means no component is chosen, and bWykonaj_Click does nothing while it stays zero.
        /// </summary>
        int TwrId = 0;
        string TwrLabel = "";

        /// <summary>
        /// Replacement component; bWykonaj_Click requires it to be non-zero only when Akcja is
        /// zamien.
        /// </summary>
        int TwrId2 = 0;
        string TwrLabel2 = "";

        /// <summary>
        /// Starts as usun, the enum's zero value, because the designer leaves both radio buttons
        /// unchecked.
        /// </summary>
        public ActionToDo Akcja;

        public enum ActionToDo
        {
            usun,
            zamien,
            dodaj
        }
        public ZmianyKompletacjiForm()
        {
            InitializeComponent();
        }

        private void bWybierzProdukt_Click(object sender, EventArgs e)
        {
            WybierzTowarModal frm = new WybierzTowarModal();
            frm.ListType = dsTowaryProdModal.TypListyType.Produkty;
            frm.ShowDialog();
            // Copies each row of the picker's wybrane collection into the local table, so pressing
            // the button again only appends products.
            if (frm.wybrany != null)
            {
                foreach (dsTowaryProdModal.TowaryRow row in frm.wybrane)
                {
                    //sprawdz czy jest już w tabeli
                    var c = dsTowaryProdModal1.Towary.Where(rr => rr.TwrId == row.TwrId).Count();
                    // Skips a product whose TwrId is already listed, so no product is processed
                    // twice by bWykonaj_Click.
                    if (c == 0)
                    {
                        dsTowaryProdModal.TowaryRow r = dsTowaryProdModal1.Towary.NewTowaryRow();
                        r.Cena = row.Cena;
                        r.Drobnica = row.Drobnica;
                        r.Grupa = row.Grupa;
                        r.StanMG = row.StanMG;
                        r.StanPR = row.StanPR;
                        r.TwrId = row.TwrId;
                        r.TwrKod = row.TwrKod;
                        r.TwrNazwa = row.TwrNazwa;
                        r.Twr_Produkt = row.Twr_Produkt;
                        r.Twr_Typ = row.Twr_Typ;
                        dsTowaryProdModal1.Towary.AddTowaryRow(r);
                    }
                }
            }
        }

        private void bTowar_Click(object sender, EventArgs e)
        {
            WybierzTowarModal frm = new WybierzTowarModal();
            frm.ListType = dsTowaryProdModal.TypListyType.Towary;
            frm.ShowDialog();
            // A pick that returns nothing clears both the id and the label, which blocks
            // bWykonaj_Click until a new component is chosen.
            if (frm.wybrany != null)
            {
                TwrId = frm.wybrany.TwrId;
                tTwrName.Text = "[" + frm.wybrany.TwrKod + "]" + frm.wybrany.TwrNazwa;
            }
            else
            {
                TwrId = 0;
                tTwrName.Text = "";
            }
        }

        private void bTowar2_Click(object sender, EventArgs e)
        {
            WybierzTowarModal frm = new WybierzTowarModal();
            frm.ListType = dsTowaryProdModal.TypListyType.Towary;
            // Same flow as bTowar_Click, but it fills the replacement slot TwrId2 and tTwrName2.
            frm.ShowDialog();
            if (frm.wybrany != null)
            {
                TwrId2 = frm.wybrany.TwrId;
                tTwrName2.Text = "[" + frm.wybrany.TwrKod + "]" + frm.wybrany.TwrNazwa;
            }
            else
            {
                TwrId2 = 0;
                tTwrName2.Text = "";
            }
        }

        /// <summary>
        /// CheckedChanged fires on both the checked and the unchecked button, so each handler
        /// writes Akcja only for its own checked state.
        /// </summary>
        private void rZamien_CheckedChanged(object sender, EventArgs e)
        {
            if (rZamien.Checked)
            {
                Akcja = ActionToDo.zamien;
            }
        }

        private void rUsun_CheckedChanged(object sender, EventArgs e)
        {
            if (rUsun.Checked)
            {
                Akcja = ActionToDo.usun;
            }
        }

        private void bWykonaj_Click(object sender, EventArgs e)
        {
            Program.ERP.PolaczSql();
            //warunki poczatkowe
            if (dsTowaryProdModal1.Towary.Count > 0 && TwrId != 0 && (Akcja == ActionToDo.usun || (Akcja == ActionToDo.zamien && TwrId2 != 0)))
            {
                int iChanged = 0;
                // Each product gets its own command; a failure shows a message, adds 0 and the
                // loop goes on to the next product.
                foreach (dsTowaryProdModal.TowaryRow row2 in dsTowaryProdModal1.Towary)
                {
                    if (Akcja == ActionToDo.zamien)
                        iChanged += ZamienTowary(row2.TwrId, TwrId, TwrId2);
                    else if(Akcja == ActionToDo.usun)
                        iChanged += UsunTowary(row2.TwrId, TwrId);
                }
            
                // The total counts affected recipe lines, not products: two products with one
                // matching line each give "Zamieniono: 2".
                if(Akcja == ActionToDo.zamien)
                    MessageBox.Show("Zamieniono: " + iChanged.ToString() + " surowców ");

                if (Akcja == ActionToDo.usun)
                    MessageBox.Show("Usunięto: " + iChanged.ToString() + " surowców ");
            }
        }

        /// <summary>
        /// Repoints every recipe line of component TwrId to TwrId2, but only in recipes whose
        /// finished product is ProductId; the EXISTS ties each line to its recipe header. Returns
        /// the rows affected, or 0 after showing the error if the command throws.
        /// </summary>
        public int ZamienTowary(int ProductId, int TwrId, int TwrId2)
        {
            int ires = 0;
            //optymalizacja: sprawdz czy na pewno jest składnik w danym produkcie
            string ssql = "update CDN.ProdSkladniki set PdS_TwrId =  @TwrId2 where EXISTS(select* from CDN.ProdReceptury where Pds_PdRId = PdR_PdRId and PdR_TwrId = @ProductId) and PdS_TwrId = @TwrId";

            SqlCommand cmd = new SqlCommand(ssql, Erp.conn);
            cmd.Parameters.AddWithValue("@TwrId2", TwrId2);
            cmd.Parameters.AddWithValue("@ProductId", ProductId);
            cmd.Parameters.AddWithValue("@TwrId", TwrId);
            try
            {
                // ExecuteNonQuery returns the number of ProdSkladniki rows updated, which becomes
                // this method's result.
                ires = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd dla produktu " + ProductId + ": " + ex.Message);
            }

            return ires;
        }

        /// <summary>
        /// Deletes component TwrId lines only from recipes whose finished product is ProductId.
        /// Returns the rows deleted, or 0 after showing the error if the command throws.
        /// </summary>
        public int UsunTowary(int ProductId, int TwrId)
        {
            int ires = 0;
            //optymalizacja: sprawdz czy na pewno jest składnik w danym produkcie
            string ssql = "delete CDN.ProdSkladniki   where EXISTS(select* from CDN.ProdReceptury where Pds_PdRId = PdR_PdRId and PdR_TwrId = @ProductId) and PdS_TwrId = @TwrId";

            SqlCommand cmd = new SqlCommand(ssql, Erp.conn);
            cmd.Parameters.AddWithValue("@ProductId", ProductId);
            cmd.Parameters.AddWithValue("@TwrId", TwrId);
            try
            {
                // The delete's row count is returned and summed by bWykonaj_Click; if nothing
                // matches, the result is 0.
                ires = cmd.ExecuteNonQuery();
            }
            catch (Exception ex)
            {
                MessageBox.Show("Błąd dla produktu " + ProductId + ": " + ex.Message);
            }

            return ires;
        }
    }
}
