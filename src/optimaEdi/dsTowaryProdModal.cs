/*
 * A typed single-table data set for ERP items. Its column names match the aliases in
 * WybierzTowarModal's query, so a SqlDataAdapter fill places each selected value in the like-named
 * column with the declared type. Every property has a setter, so besides being filled from SQL,
 * rows can be built by hand with NewTowaryRow and added with AddTowaryRow.
 */
using System.Data;
using DokumentLibraryCore;

namespace optimaEdi
{
    /// <summary>Items of the ERP as WybierzTowarModal lists them and ZmianyKompletacjiForm keeps the chosen ones.</summary>
    public class dsTowaryProdModal : DataSet
    {
        /// <summary>Which items a list shows: finished products only, or all items.</summary>
        public enum TypListyType
        {
            Produkty,
            Towary
        }

        public TowaryDataTable Towary { get; } = new TowaryDataTable();

        public dsTowaryProdModal()
        {
            Tables.Add(Towary);
        }

        public class TowaryDataTable : TypedTable<TowaryRow>
        {
            /// <summary>
            /// Stock and price are decimal. For items without movements or a price, the query's
            /// isnull makes them 0 rather than null.
            /// </summary>
            public TowaryDataTable() : base("Towary", b => new TowaryRow(b),
                "TwrId", typeof(int), "TwrKod", typeof(string), "TwrNazwa", typeof(string), "Drobnica", typeof(int),
                "StanMG", typeof(decimal), "StanPR", typeof(decimal), "Cena", typeof(decimal), "Grupa", typeof(string),
                "Twr_Typ", typeof(int), "Twr_Produkt", typeof(int))
            {
            }

            /// <summary>
            /// The cast holds because the table's factory creates TowaryRow objects. The new row
            /// stays outside the table until AddTowaryRow adds it.
            /// </summary>
            public TowaryRow NewTowaryRow() => (TowaryRow)NewRow();
            public void AddTowaryRow(TowaryRow r) => Rows.Add(r);
        }

        public class TowaryRow : TypedRow
        {
            public TowaryRow(DataRowBuilder b) : base(b) { }
            /// <summary>
            /// The column names here must stay identical to the query aliases, or a fill leaves
            /// these columns empty.
            /// </summary>
            public int TwrId { get => Get<int>("TwrId"); set => Set("TwrId", value); }
            public string TwrKod { get => Get<string>("TwrKod"); set => Set("TwrKod", value); }
            public string TwrNazwa { get => Get<string>("TwrNazwa"); set => Set("TwrNazwa", value); }
            public int Drobnica { get => Get<int>("Drobnica"); set => Set("Drobnica", value); }
            public decimal StanMG { get => Get<decimal>("StanMG"); set => Set("StanMG", value); }
            public decimal StanPR { get => Get<decimal>("StanPR"); set => Set("StanPR", value); }
            public decimal Cena { get => Get<decimal>("Cena"); set => Set("Cena", value); }
            public string Grupa { get => Get<string>("Grupa"); set => Set("Grupa", value); }
            public int Twr_Typ { get => Get<int>("Twr_Typ"); set => Set("Twr_Typ", value); }
            public int Twr_Produkt { get => Get<int>("Twr_Produkt"); set => Set("Twr_Produkt", value); }
        }
    }
}
