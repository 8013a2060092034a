/*
 * Loads the business trips a schema selects into Delegacje and passes each one to saveDelToErp.
 * Each result is logged under the driver's name and start date. The base saveDelToErp does nothing
 * and returns null, so a subclass overrides it to save anything.
 */
using System;
using System.Data;

namespace DokumentLibraryCore
{
    /// <summary>Business trips read from the source database (table ImpDelegacje) to be saved in the ERP.</summary>
    public class dsDelegacje : DataSet
    {
        public DelegacjeDataTable Delegacje { get; } = new DelegacjeDataTable();

        public dsDelegacje()
        {
            Tables.Add(Delegacje);
        }

        /// <summary>
        /// Without an override every trip yields null, which is then handed to loguj.
        /// </summary>
        public virtual dsSchematyImportu.ImportResoult saveDelToErp(dsSchematyImportu.ImportSchematRow schemat, DelegacjeRow dlgRow) => null;

        /// <summary>Runs a schema: saves each trip of the source database in the ERP.</summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat)
        {
            // Reads from the source table named ImpDelegacje, the name given to
            // DelegacjeDataTable, narrowed by Isc_Warunek.
            dsSchematyImportu.wczytaj(Delegacje, schemat.Isc_Warunek);
            foreach (DelegacjeRow r in Delegacje)
            {
                // saveDelToErp runs first, as an argument, and its result is logged with the start
                // date formatted as yyyy-MM-dd.
                dsSchematyImportu.loguj("Delegacja " + r.Kierowca + " " + r.Poczatek.ToString("yyyy-MM-dd"), saveDelToErp(schemat, r));
            }
        }

        public class DelegacjeDataTable : TypedTable<DelegacjeRow>
        {
            /// <summary>
            /// Id is loaded but DelegacjeRow has no property for it.
            /// </summary>
            public DelegacjeDataTable() : base("ImpDelegacje", b => new DelegacjeRow(b),
                "Id", typeof(int), "Kierowca", typeof(string), "Poczatek", typeof(DateTime), "Koniec", typeof(DateTime),
                "Zaliczki", typeof(decimal), "Diety", typeof(decimal), "Noclegi", typeof(decimal))
            {
            }
        }

        public class DelegacjeRow : TypedRow
        {
            public DelegacjeRow(DataRowBuilder b) : base(b) { }
            public string Kierowca => Get<string>("Kierowca");
            public DateTime Poczatek => Get<DateTime>("Poczatek");
            public DateTime Koniec => Get<DateTime>("Koniec");
            public decimal Zaliczki => Get<decimal>("Zaliczki");
            public decimal Diety => Get<decimal>("Diety");
            public decimal Noclegi => Get<decimal>("Noclegi");
        }
    }
}
