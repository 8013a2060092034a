using System.Windows.Forms;

namespace DokumentLibraryCore
{
    /// <summary>Window listing the source documents of an import.</summary>
    public class dokForm : Form
    {
        public DataGridView Lista = new DataGridView { Dock = DockStyle.Fill, ReadOnly = true };

        public dokForm()
        {
            Text = "Dokumenty do importu";
            Controls.Add(Lista);
        }
    }
}
