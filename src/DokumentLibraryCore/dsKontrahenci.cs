/*
 * Loads contractors from the source database by an import schema's condition and hands each row to
 * saveKntToErp, logging the result under the contractor's code. sprawdzKnt normalizes one row into
 * a separate copy: it cleans the tax number, derives the country, sets the final-customer and
 * export flags, and splits the street. The row in Kontrahenci is left untouched. The ERP-side save
 * and lookup methods return null unless a derived class overrides them. The typed table fixes the
 * column names and types the source table must supply, and the row properties read and write those
 * columns by name.
 */
using System.Data;
using System.Linq;
using System.Text.RegularExpressions;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Contractors read from the source database (table ImpKontrahenci) to be found or added in the ERP.
    /// </summary>
    public class dsKontrahenci : DataSet
    {
        /// <summary>
        /// Created with the data set and registered in the constructor, so importuj fills the same
        /// table the data set exposes.
        /// </summary>
        public KontrahenciDataTable Kontrahenci { get; } = new KontrahenciDataTable();

        public dsKontrahenci()
        {
            Tables.Add(Kontrahenci);
        }

        /// <summary>
        /// This and the three lookups below do nothing here and return null. importuj passes
        /// whatever saveKntToErp returns straight to loguj.
        /// </summary>
        public virtual dsSchematyImportu.ImportResoult saveKntToErp(dsSchematyImportu.ImportSchematRow schemat, KontrahenciRow knt) => null;

        public virtual object GetKntByErpId(int ErpId) => null;

        public virtual object GetKntByNIP(string nip) => null;

        public virtual object GetKntByKod(string Kod) => null;

        /// <summary>
        /// A checked copy of the row: tax number without separators and country prefix, upper case
        /// (NIP), with the country prefix (NIPE), country code (prefix of the tax number, else KrajISO,
        /// else PL), final customer when there is no tax number, export when the country is not PL,
        /// house and flat number split off the street ("Polna 12/4") when no house number is given.
        /// </summary>
        public KontrahenciRow sprawdzKnt(KontrahenciRow knt)
        {
            // A fresh table with the same columns receives the copy, so the edits below never
            // reach the row held in Kontrahenci.
            KontrahenciDataTable kopia = new KontrahenciDataTable();
            KontrahenciRow kr = (KontrahenciRow)kopia.NewRow();
            // Both tables come from the same constructor, so every column name exists on both
            // sides.
            foreach (DataColumn c in kopia.Columns)
            {
                kr[c.ColumnName] = knt[c.ColumnName];
            }
            kopia.Rows.Add(kr);

            // Keeps only letters and digits, then upper-cases. For example, " pl 123-456-78-90"
            // becomes "PL1234567890".
            string nip = new string(kr.NIP.Where(char.IsLetterOrDigit).ToArray()).ToUpper();
            string kraj = kr.KrajISO.Trim().ToUpper();
            // The prefix is split off only when more than two characters remain. "PL1234567890"
            // gives kraj "PL" and nip "1234567890". A bare "DE" stays as the number, and the
            // country then comes from KrajISO.
            if (nip.Length > 2 && char.IsLetter(nip[0]) && char.IsLetter(nip[1]))
            {
                kraj = nip.Substring(0, 2);
                nip = nip.Substring(2);
            }
            // When there is neither a prefix nor a KrajISO, the country defaults to PL.
            if (kraj == "")
            {
                kraj = "PL";
            }
            kr.NIP = nip;
            // "1234567890" with country PL gives NIPE "PL1234567890". An empty number leaves NIPE
            // empty rather than just the country code.
            kr.NIPE = nip == "" ? "" : kraj + nip;
            kr.KrajISO = kraj;
            kr.Finalny = nip == "" ? 1 : 0;
            // A foreign prefix in the tax number overrides KrajISO. "DE123456789" therefore marks
            // the contractor as export even when KrajISO says PL.
            kr.Knt_Export = kraj == "PL" ? 0 : 1;

            // The lazy first group takes the shortest street name that still lets a number end the
            // text. "Aleja 3 Maja 5a" gives street "Aleja 3 Maja" and house "5a". A street with no
            // trailing number does not match and stays as it is.
            Match m = Regex.Match(kr.Ulica.Trim(), @"^(.+?)\s+(\d+\w*)(?:\s*/\s*(\w+))?$");
            // An existing house number wins: the street is then kept unsplit and untrimmed.
            if (kr.NrDomu.Trim() == "" && m.Success)
            {
                kr.Ulica = m.Groups[1].Value;
                kr.NrDomu = m.Groups[2].Value;
                // Without a "/…" part, NrLokalu keeps its source value.
                if (m.Groups[3].Success)
                {
                    kr.NrLokalu = m.Groups[3].Value;
                }
            }
            kr.Grupa = kr.Grupa.Trim();
            return kr;
        }

        /// <summary>Runs a schema: finds or adds each contractor of the source database in the ERP.</summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat)
        {
            // The schema's Isc_Warunek selects which source rows are loaded.
            dsSchematyImportu.wczytaj(Kontrahenci, schemat.Isc_Warunek);
            foreach (KontrahenciRow r in Kontrahenci)
            {
                // The raw rows are passed on, not sprawdzKnt copies, so any normalization must
                // happen inside saveKntToErp.
                dsSchematyImportu.loguj("Kontrahent " + r.Kod, saveKntToErp(schemat, r));
            }
        }

        public class KontrahenciDataTable : TypedTable<KontrahenciRow>
        {
            /// <summary>
            /// The arguments after the row factory are name/type pairs, one pair per column.
            /// </summary>
            public KontrahenciDataTable() : base("ImpKontrahenci", b => new KontrahenciRow(b),
                "OptimaId", typeof(int), "Kod", typeof(string), "NIP", typeof(string), "NIPE", typeof(string),
                "KrajISO", typeof(string), "Finalny", typeof(int), "Knt_Export", typeof(int), "Nazwa1", typeof(string),
                "Nazwa2", typeof(string), "Nazwa3", typeof(string), "Ulica", typeof(string), "NrDomu", typeof(string),
                "NrLokalu", typeof(string), "KodPocztowy", typeof(string), "Miasto", typeof(string), "Telefon1", typeof(string),
                "Telefon2", typeof(string), "Email", typeof(string), "FormaPlatnosci", typeof(string),
                "TerminPlatnosci", typeof(int), "Grupa", typeof(string))
            {
            }
        }

        public class KontrahenciRow : TypedRow
        {
            public KontrahenciRow(DataRowBuilder b) : base(b) { }
            /// <summary>
            /// Only OptimaId and the fields sprawdzKnt rewrites have setters. The rest are
            /// read-only views of the source values.
            /// </summary>
            public int OptimaId { get => Get<int>("OptimaId"); set => Set("OptimaId", value); }
            public string Kod => Get<string>("Kod");
            public string NIP { get => Get<string>("NIP"); set => Set("NIP", value); }
            public string NIPE { get => Get<string>("NIPE"); set => Set("NIPE", value); }
            public string KrajISO { get => Get<string>("KrajISO"); set => Set("KrajISO", value); }
            public int Finalny { get => Get<int>("Finalny"); set => Set("Finalny", value); }
            public int Knt_Export { get => Get<int>("Knt_Export"); set => Set("Knt_Export", value); }
            public string Nazwa1 => Get<string>("Nazwa1");
            public string Nazwa2 => Get<string>("Nazwa2");
            public string Nazwa3 => Get<string>("Nazwa3");
            public string Ulica { get => Get<string>("Ulica"); set => Set("Ulica", value); }
            public string NrDomu { get => Get<string>("NrDomu"); set => Set("NrDomu", value); }
            public string NrLokalu { get => Get<string>("NrLokalu"); set => Set("NrLokalu", value); }
            public string KodPocztowy => Get<string>("KodPocztowy");
            public string Miasto => Get<string>("Miasto");
            public string Telefon1 => Get<string>("Telefon1");
            public string Telefon2 => Get<string>("Telefon2");
            public string Email => Get<string>("Email");
            public string FormaPlatnosci => Get<string>("FormaPlatnosci");
            public int TerminPlatnosci => Get<int>("TerminPlatnosci");
            public string Grupa { get => Get<string>("Grupa"); set => Set("Grupa", value); }
        }
    }
}
