using System.Windows.Forms;

namespace DokumentLibraryCore
{
    /// <summary>Window listing the source documents of an import.</summary>
    public class dokForm : Form
    {
        public dokForm()
        {
            Text = "Dokumenty do importu";
        }
    }
}
