/*
 * Shows the rows of dsPracownicy1.Pracownicy read-only in a grid that fills the window. The form
 * never fills that table itself; whatever a caller puts into the public data set appears through
 * the binding.
 */
using System.Windows.Forms;
using DokumentLibraryCore;

namespace optimaEdi
{
    /// <summary>
    /// Result of an employee import: each row's code, amount, old and new value and what happened.
    /// </summary>
    public class ImportPracInfoForm : Form
    {
        public dsPracownicy dsPracownicy1 = new dsPracownicy();

        public ImportPracInfoForm()
        {
            Text = "Wynik importu";
            Width = 800;
            Height = 450;
            StartPosition = FormStartPosition.CenterScreen;
            DataGridView grid = new DataGridView
            {
                Dock = DockStyle.Fill,
                ReadOnly = true,
                AllowUserToAddRows = false,
                AutoGenerateColumns = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            // Each pair is a bound property name followed by its header text, which gives five
            // columns.
            string[] kolumny = { "PracKod", "Kod", "Kwota", "Kwota", "WartoscPoprzenia", "Stara wartość", "WartoscNowa", "Nowa wartość", "Info", "Info" };
            for (int i = 0; i < kolumny.Length; i += 2)
            {
                // With AutoGenerateColumns off, only these five columns are shown, whatever else
                // the table holds.
                grid.Columns.Add(new DataGridViewTextBoxColumn { DataPropertyName = kolumny[i], HeaderText = kolumny[i + 1] });
            }
            // Index 4 is the fifth column, Info. Against the default weight of 100 for the other
            // four, it gets 300 / (400 + 300), which is 3/7 of the width.
            grid.Columns[4].FillWeight = 300;
            grid.DataSource = dsPracownicy1.Pracownicy;
            Controls.Add(grid);
        }
    }
}
