/*
 * Modal item picker. On load it queries the ERP database for all items, or for finished products
 * only, together with stock and price, and fills dsTowary.Towary. The results appear in a
 * read-only, multi-select, full-row grid. OK, Enter or a double-click record the current row in
 * wybrany and all selected rows in wybrane, then close. Anuluj, Escape or closing the window
 * leaves both fields null. ListType has to be set before the form is shown, because the query runs
 * in OnLoad.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DokumentLibraryCore;

namespace optimaEdi
{
    /// <summary>
    /// Lists the ERP's items (ListType: finished products only, or all items); the user selects one
    /// or more rows and confirms with OK.
    /// </summary>
    public class WybierzTowarModal : Form
    {
        public dsTowaryProdModal.TypListyType ListType = dsTowaryProdModal.TypListyType.Towary;
        /// <summary>The current row and the selected rows; both null when the user cancels.</summary>
        public dsTowaryProdModal.TowaryRow wybrany;
        /// <summary>
        /// These are the rows of dsTowary's own table, so they stay usable after the form closes.
        /// </summary>
        public List<dsTowaryProdModal.TowaryRow> wybrane;

        private readonly dsTowaryProdModal dsTowary = new dsTowaryProdModal();
        /// <summary>
        /// Full-row selection with MultiSelect makes SelectedRows hold whole rows, which Wybierz
        /// turns into wybrane.
        /// </summary>
        private readonly DataGridView grid = new DataGridView
        {
            Dock = DockStyle.Fill, ReadOnly = true, AllowUserToAddRows = false, MultiSelect = true,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect
        };

        // Stock from the warehouse documents (receipts PW, PZ add, issues RW, WZ take away): StanMG in the
        // default warehouse, StanPR in the others; Cena is the net price of the item's default price kind.
        private const string sql = @"select Twr_TwrId as TwrId, Twr_Kod as TwrKod, Twr_Nazwa as TwrNazwa, Twr_Drobnica as Drobnica,
 isnull((select sum(case when TrN_TypDokumentu in (303, 307) then TrE_Ilosc else -TrE_Ilosc end) from CDN.TraElem join CDN.TraNag on TrN_TrNId = TrE_TrNId
  where TrE_TwrId = Twr_TwrId and TrN_TypDokumentu in (303, 304, 306, 307) and TrN_Anulowany = 0 and TrN_MagZrdId in (select Mag_MagId from CDN.Magazyny where Mag_Symbol = @Mag)), 0) as StanMG,
 isnull((select sum(case when TrN_TypDokumentu in (303, 307) then TrE_Ilosc else -TrE_Ilosc end) from CDN.TraElem join CDN.TraNag on TrN_TrNId = TrE_TrNId
  where TrE_TwrId = Twr_TwrId and TrN_TypDokumentu in (303, 304, 306, 307) and TrN_Anulowany = 0 and TrN_MagZrdId not in (select Mag_MagId from CDN.Magazyny where Mag_Symbol = @Mag)), 0) as StanPR,
 isnull((select max(TwC_WartoscNetto) from CDN.TwrCeny where TwC_TwrId = Twr_TwrId and TwC_Typ = Twr_NumerCeny), 0) as Cena,
 isnull(TwG_Kod, '') as Grupa, Twr_Typ, Twr_Produkt
 from CDN.Towary left join CDN.TwrGrupy on TwG_GIDNumer = Twr_TwGGIDNumer
 where @Produkty = 0 or Twr_Produkt = 1 order by Twr_Kod";

        public WybierzTowarModal()
        {
            Text = "Wybierz towar";
            ClientSize = new Size(900, 450);
            StartPosition = FormStartPosition.CenterParent;
            grid.DataSource = dsTowary.Towary;
            Button bOK = new Button { Text = "OK" }, bAnuluj = new Button { Text = "Anuluj" };
            // RightToLeft flow puts bAnuluj, added first, at the right edge and OK to its left.
            FlowLayoutPanel panel = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 35, FlowDirection = FlowDirection.RightToLeft };
            panel.Controls.AddRange(new Control[] { bAnuluj, bOK });
            Controls.Add(grid);
            Controls.Add(panel);
            // Enter clicks OK and Escape clicks Anuluj, so both keys reach the same handlers as
            // the buttons.
            AcceptButton = bOK;
            CancelButton = bAnuluj;
            bOK.Click += Wybierz;
            grid.CellDoubleClick += Wybierz;
            bAnuluj.Click += (s, e) => Close();
        }

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            SqlDataAdapter da = new SqlDataAdapter(sql, Erp.conn);
            // With @Produkty = 0, the condition "@Produkty = 0 or …" is true for every item. In
            // StanMG, a receipt of 10 and an issue of 4 in the default warehouse give 6. Items
            // with no movement or price get 0 through isnull.
            da.SelectCommand.Parameters.AddWithValue("@Produkty", ListType == dsTowaryProdModal.TypListyType.Produkty ? 1 : 0);
            // The default warehouse symbol splits stock between StanMG and StanPR. It comes from
            // the setting Main copies into dsKonfiguracja.MagDef.
            da.SelectCommand.Parameters.AddWithValue("@Mag", dsKonfiguracja.MagDef);
            // The grid is already bound to this table, so the filled rows appear without
            // rebinding.
            da.Fill(dsTowary.Towary);
            grid.AutoResizeColumns();
        }

        private void Wybierz(object sender, EventArgs e)
        {
            // An empty grid has no current row; the form then closes with both results still null.
            if (grid.CurrentRow != null)
            {
                wybrany = Wiersz(grid.CurrentRow);
                wybrane = grid.SelectedRows.Cast<DataGridViewRow>().Select(Wiersz).ToList();
            }
            Close();
        }

        /// <summary>
        /// The grid is bound to a DataTable, so each grid row wraps a DataRowView. The cast to
        /// TowaryRow relies on TowaryDataTable's factory building rows of that type.
        /// </summary>
        private static dsTowaryProdModal.TowaryRow Wiersz(DataGridViewRow r) =>
            (dsTowaryProdModal.TowaryRow)((System.Data.DataRowView)r.DataBoundItem).Row;
    }
}
