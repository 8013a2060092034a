using System.Windows.Forms;

namespace optimaEdi
{
    /// <summary>
    /// Asks what to do with a document imported before and changed in the ERP since: delete it and
    /// import it again, or skip it. "Zapamiętaj" applies the answer to the rest without asking.
    /// </summary>
    public class PowtornyImportPytanieForm : Form
    {
        public enum Odpowiedz
        {
            Kasowanie_Podmien,
            Pomin
        }

        public Odpowiedz Odp;
        public bool Zapamietaj;
        private string numerDok;
        private Label pytanie = new Label { Left = 12, Top = 12, Width = 410, Height = 40 };
        private CheckBox zapamietaj = new CheckBox { Text = "Zapamiętaj odpowiedź dla pozostałych dokumentów", Left = 12, Top = 58, Width = 410 };

        public string NumerDok
        {
            get { return numerDok; }
            set
            {
                numerDok = value;
                pytanie.Text = "Dokument " + value + " był zmieniony po imporcie. Usunąć go i zaimportować ponownie?";
            }
        }

        public PowtornyImportPytanieForm()
        {
            Text = "Powtórny import";
            ClientSize = new System.Drawing.Size(434, 126);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterScreen;
            Controls.Add(pytanie);
            Controls.Add(zapamietaj);
            dodajPrzycisk("Usuń i zastąp", Odpowiedz.Kasowanie_Podmien, 12);
            dodajPrzycisk("Pomiń", Odpowiedz.Pomin, 140);
            // A window closed without an answer keeps the document.
            VisibleChanged += (s, e) => { if (Visible) Odp = Odpowiedz.Pomin; };
        }

        private void dodajPrzycisk(string tekst, Odpowiedz odpowiedz, int left)
        {
            Button b = new Button { Text = tekst, Left = left, Top = 88, Width = 120 };
            b.Click += (s, e) =>
            {
                Odp = odpowiedz;
                Zapamietaj = zapamietaj.Checked;
                Close();
            };
            Controls.Add(b);
        }
    }
}
