using System.Windows.Forms;

namespace DokumentLibraryCore
{
    /// <summary>Window showing the progress of an import from the source database.</summary>
    public class ImportZdalnyForm : Form
    {
        public ProgressBar Postep = new ProgressBar { Dock = DockStyle.Top, Step = 1 };

        public ImportZdalnyForm()
        {
            Text = "Import z odległej bazy";
            Height = 80;
            Controls.Add(Postep);
        }
    }
}
