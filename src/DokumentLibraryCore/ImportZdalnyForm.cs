using System.Windows.Forms;

namespace DokumentLibraryCore
{
    /// <summary>Window showing the progress of an import from the source database.</summary>
    public class ImportZdalnyForm : Form
    {
        public ImportZdalnyForm()
        {
            Text = "Import z odległej bazy";
        }
    }
}
