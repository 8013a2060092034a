using System;
using System.Data;
using System.Globalization;
using System.IO;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Amounts per employee for contracts or payslips, read from a file or from the source database
    /// (table ImpPracownicy), with the result of saving each in the ERP.
    /// </summary>
    public class dsPracownicy : DataSet
    {
        public PracownicyDataTable Pracownicy { get; } = new PracownicyDataTable();

        public dsPracownicy()
        {
            Tables.Add(Pracownicy);
        }

        public virtual dsSchematyImportu.ImportResoult saveToERPZlecenia(PracownicyRow pr, dsSchematyImportu.ImportSchematRow schemat) => null;

        public virtual dsSchematyImportu.ImportResoult saveToERPWyplaty(PracownicyRow pr, dsSchematyImportu.ImportSchematRow schemat) => null;

        /// <summary>Shows the result of the rows; gives what the user is told.</summary>
        public virtual string PresentResoult() => "";

        /// <summary>
        /// Reads a semicolon-separated file: the first line names the columns, each further line is
        /// one row; columns not in the table are skipped, decimals may use a comma.
        /// </summary>
        public void readPracownicy(string fileName)
        {
            string[] linie = File.ReadAllLines(fileName);
            string[] kolumny = linie[0].Split(';');
            for (int i = 1; i < linie.Length; i++)
            {
                if (linie[i].Trim() == "") continue;
                string[] pola = linie[i].Split(';');
                DataRow r = Pracownicy.NewRow();
                for (int k = 0; k < kolumny.Length && k < pola.Length; k++)
                {
                    DataColumn c = Pracownicy.Columns[kolumny[k].Trim()];
                    if (c != null && pola[k].Trim() != "")
                    {
                        r[c] = Convert.ChangeType(c.DataType == typeof(string) ? pola[k].Trim() : pola[k].Trim().Replace(',', '.'), c.DataType, CultureInfo.InvariantCulture);
                    }
                }
                Pracownicy.Rows.Add(r);
            }
        }

        /// <summary>
        /// Runs a schema: kind Dodatki sets payslip components, any other kind adds to contracts; each
        /// row's Info is logged and the result shown.
        /// </summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat)
        {
            dsSchematyImportu.wczytaj(Pracownicy, schemat.Isc_Warunek);
            foreach (PracownicyRow r in Pracownicy)
            {
                if (schemat.Isc_Rodzaj == dsSchematyImportu.RodzajSchematu.Dodatki)
                {
                    saveToERPWyplaty(r, schemat);
                }
                else
                {
                    saveToERPZlecenia(r, schemat);
                }
                Log.LogAdd("Pracownik " + r.PracKod + ": " + r.Info);
            }
            Log.LogAdd(PresentResoult());
        }

        public class PracownicyDataTable : TypedTable<PracownicyRow>
        {
            public PracownicyDataTable() : base("ImpPracownicy", b => new PracownicyRow(b),
                "PracKod", typeof(string), "PracId", typeof(int), "Kwota", typeof(decimal), "Miesiac", typeof(int),
                "Rok", typeof(int), "ElementId", typeof(int), "WartoscPoprzenia", typeof(decimal),
                "WartoscNowa", typeof(decimal), "Info", typeof(string), "TS", typeof(DateTime), "OperatorId", typeof(int))
            {
            }
        }

        public class PracownicyRow : TypedRow
        {
            public PracownicyRow(DataRowBuilder b) : base(b) { }
            public string PracKod { get => Get<string>("PracKod"); set => Set("PracKod", value); }
            public int PracId => Get<int>("PracId");
            public decimal Kwota => Get<decimal>("Kwota");
            public int Miesiac { get => Get<int>("Miesiac"); set => Set("Miesiac", value); }
            public int Rok { get => Get<int>("Rok"); set => Set("Rok", value); }
            public int ElementId => Get<int>("ElementId");
            public decimal WartoscPoprzenia { get => Get<decimal>("WartoscPoprzenia"); set => Set("WartoscPoprzenia", value); }
            public decimal WartoscNowa { get => Get<decimal>("WartoscNowa"); set => Set("WartoscNowa", value); }
            public string Info { get => Get<string>("Info"); set => Set("Info", value); }
            public DateTime TS { set => Set("TS", value); }
            public int OperatorId { set => Set("OperatorId", value); }
        }
    }
}
