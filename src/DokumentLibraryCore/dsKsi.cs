/*
 * Holds VAT register records and cash entries from the source database and sends each to the ERP
 * through two overridable save methods. Each result is logged. importuj picks the path by schema
 * kind: Kasa loads CashOperations and calls saveCashToERP once per entry, while every other kind
 * loads Naglowki and calls saveToERP once per header. importuj never fills Elementy and Platnosci.
 * GetNaglowekInfo reloads them for a single header, so they always describe the last header it was
 * called for. The four typed tables fix the column names and types the source tables must supply.
 */
using System;
using System.Data;

namespace DokumentLibraryCore
{
    /// <summary>
    /// VAT register records (headers, rate lines, payments) and cash/bank entries read from the source
    /// database (tables ImpNaglowki, ImpElementy, ImpPlatnosci, ImpCashOperations) to be saved in the ERP.
    /// </summary>
    public class dsKsi : DataSet
    {
        /// <summary>
        /// All four tables are created with the data set and registered in the constructor, so
        /// loading goes into the tables this object exposes.
        /// </summary>
        public NaglowkiDataTable Naglowki { get; } = new NaglowkiDataTable();
        public ElementyDataTable Elementy { get; } = new ElementyDataTable();
        public PlatnosciDataTable Platnosci { get; } = new PlatnosciDataTable();
        public CashOperationsDataTable CashOperations { get; } = new CashOperationsDataTable();

        public dsKsi()
        {
            Tables.Add(Naglowki);
            Tables.Add(Elementy);
            Tables.Add(Platnosci);
            Tables.Add(CashOperations);
        }

        /// <summary>
        /// Both save methods return null unless a derived class overrides them. importuj hands that
        /// value to loguj unchanged.
        /// </summary>
        public virtual dsSchematyImportu.ImportResoult saveToERP(NaglowkiRow row, dsSchematyImportu.ImportSchematRow schemat) => null;

        public virtual dsSchematyImportu.ImportResoult saveCashToERP(CashOperationsRow row, dsSchematyImportu.ImportSchematRow schemat) => null;

        /// <summary>Fills Elementy and Platnosci with the lines and payments of the given header.</summary>
        public void GetNaglowekInfo(NaglowkiRow row)
        {
            // Clearing first keeps lines and payments of a previously inspected header from mixing
            // with this one's. Without it, the two tables would accumulate rows across headers.
            Elementy.Clear();
            Platnosci.Clear();
            // Lines link to the header through VaT_VaNID and payments through VaNID. Both are
            // matched against the header's VaN_VaNID, passed as @Id.
            dsSchematyImportu.wczytaj(Elementy, "VaT_VaNID = @Id", row.VaN_VaNID);
            dsSchematyImportu.wczytaj(Platnosci, "VaNID = @Id", row.VaN_VaNID);
        }

        /// <summary>
        /// Runs a schema: kind Kasa saves the cash entries, any other kind the VAT records.
        /// </summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat)
        {
            // Only Kasa takes the cash path. RejestrVat and any other kind, including one not
            // meant for this class, fall through to the VAT path.
            if (schemat.Isc_Rodzaj == dsSchematyImportu.RodzajSchematu.Kasa)
            {
                dsSchematyImportu.wczytaj(CashOperations, schemat.Isc_Warunek);
                foreach (CashOperationsRow r in CashOperations)
                {
                    dsSchematyImportu.loguj("Zapis kasowy " + r.DocumentNumber, saveCashToERP(r, schemat));
                }
                // Returning here ensures a cash schema never loads VAT headers.
                return;
            }
            // The schema's Isc_Warunek filters the headers. Lines and payments are not loaded on
            // this path.
            dsSchematyImportu.wczytaj(Naglowki, schemat.Isc_Warunek);
            foreach (NaglowkiRow r in Naglowki)
            {
                // Each header is logged under its document number, whatever the save returns.
                dsSchematyImportu.loguj("Rejestr VAT " + r.VaN_Dokument, saveToERP(r, schemat));
            }
        }

        public class NaglowkiDataTable : TypedTable<NaglowkiRow>
        {
            /// <summary>
            /// Each header carries its own copy of the contractor's tax number, country, name and
            /// address in the VaN_Knt columns, rather than a reference to a dsKontrahenci row.
            /// </summary>
            public NaglowkiDataTable() : base("ImpNaglowki", b => new NaglowkiRow(b),
                "VaN_VaNID", typeof(int), "VaN_Dokument", typeof(string), "VaN_Typ", typeof(int), "VaN_Rejestr", typeof(string),
                "VaN_DeklRokMies", typeof(int), "VaN_DataWys", typeof(DateTime), "VaN_DataZap", typeof(DateTime),
                "VaN_DataOpe", typeof(DateTime), "VaN_RozliczacVat7", typeof(int), "VaN_RozliczacVatUE", typeof(int),
                "VaN_Finalny", typeof(int), "VaN_Export", typeof(int), "VaN_Detal", typeof(int), "VaN_Kategoria", typeof(string),
                "VaN_Korekta", typeof(int), "VaN_KorektaDo", typeof(string), "VaN_KorektaVAT", typeof(int), "VaN_Waluta", typeof(string),
                "VaN_PodID", typeof(int), "VaN_KntNipE", typeof(string), "VaN_KntNipKraj", typeof(string),
                "VaN_KntNazwa1", typeof(string), "VaN_KntNazwa2", typeof(string), "VaN_KntUlica", typeof(string),
                "VaN_KntNrDomu", typeof(string), "VaN_KntNrLokalu", typeof(string), "VaN_KntKodPocztowy", typeof(string),
                "VaN_KntMiasto", typeof(string))
            {
            }
        }

        public class NaglowkiRow : TypedRow
        {
            public NaglowkiRow(DataRowBuilder b) : base(b) { }
            /// <summary>
            /// Every header property is read-only; nothing in this class writes to a header.
            /// </summary>
            public int VaN_VaNID => Get<int>("VaN_VaNID");
            public string VaN_Dokument => Get<string>("VaN_Dokument");
            public int VaN_Typ => Get<int>("VaN_Typ");
            public string VaN_Rejestr => Get<string>("VaN_Rejestr");
            public int VaN_DeklRokMies => Get<int>("VaN_DeklRokMies");
            public DateTime VaN_DataWys => Get<DateTime>("VaN_DataWys");
            public DateTime VaN_DataZap => Get<DateTime>("VaN_DataZap");
            public DateTime VaN_DataOpe => Get<DateTime>("VaN_DataOpe");
            public int VaN_RozliczacVat7 => Get<int>("VaN_RozliczacVat7");
            public int VaN_RozliczacVatUE => Get<int>("VaN_RozliczacVatUE");
            public int VaN_Finalny => Get<int>("VaN_Finalny");
            public int VaN_Export => Get<int>("VaN_Export");
            public int VaN_Detal => Get<int>("VaN_Detal");
            public string VaN_Kategoria => Get<string>("VaN_Kategoria");
            public int VaN_Korekta => Get<int>("VaN_Korekta");
            public string VaN_KorektaDo => Get<string>("VaN_KorektaDo");
            public int VaN_KorektaVAT => Get<int>("VaN_KorektaVAT");
            public string VaN_Waluta => Get<string>("VaN_Waluta");
            public int VaN_PodID => Get<int>("VaN_PodID");
            public string VaN_KntNipE => Get<string>("VaN_KntNipE");
            public string VaN_KntNipKraj => Get<string>("VaN_KntNipKraj");
            public string VaN_KntNazwa1 => Get<string>("VaN_KntNazwa1");
            public string VaN_KntNazwa2 => Get<string>("VaN_KntNazwa2");
            public string VaN_KntUlica => Get<string>("VaN_KntUlica");
            public string VaN_KntNrDomu => Get<string>("VaN_KntNrDomu");
            public string VaN_KntNrLokalu => Get<string>("VaN_KntNrLokalu");
            public string VaN_KntKodPocztowy => Get<string>("VaN_KntKodPocztowy");
            public string VaN_KntMiasto => Get<string>("VaN_KntMiasto");
        }

        public class ElementyDataTable : TypedTable<ElementyRow>
        {
            /// <summary>
            /// VaT_VaNID ties a line to its header. ElementyRow has no property for it, so the link
            /// is used only in GetNaglowekInfo's filter.
            /// </summary>
            public ElementyDataTable() : base("ImpElementy", b => new ElementyRow(b),
                "VaT_VaNID", typeof(int), "VaT_Stawka", typeof(decimal), "VaT_Flaga", typeof(int), "VaT_Netto", typeof(decimal),
                "VaT_VAT", typeof(decimal), "VaT_RodzajZakupu", typeof(int), "VaT_Odliczenia", typeof(int),
                "VaT_KatOpis", typeof(string), "VaT_Kat2Opis", typeof(string))
            {
            }
        }

        public class ElementyRow : TypedRow
        {
            public ElementyRow(DataRowBuilder b) : base(b) { }
            /// <summary>
            /// Rate, net and VAT are decimal, so amounts keep their exact scale from the source.
            /// </summary>
            public decimal VaT_Stawka => Get<decimal>("VaT_Stawka");
            public int VaT_Flaga => Get<int>("VaT_Flaga");
            public decimal VaT_Netto => Get<decimal>("VaT_Netto");
            public decimal VaT_VAT => Get<decimal>("VaT_VAT");
            public int VaT_RodzajZakupu => Get<int>("VaT_RodzajZakupu");
            public int VaT_Odliczenia => Get<int>("VaT_Odliczenia");
            public string VaT_KatOpis => Get<string>("VaT_KatOpis");
            public string VaT_Kat2Opis => Get<string>("VaT_Kat2Opis");
        }

        public class PlatnosciDataTable : TypedTable<PlatnosciRow>
        {
            /// <summary>
            /// VaNID ties a payment to its header and, like VaT_VaNID, is used only in the filter;
            /// PlatnosciRow exposes just the method and due date.
            /// </summary>
            public PlatnosciDataTable() : base("ImpPlatnosci", b => new PlatnosciRow(b),
                "VaNID", typeof(int), "Sposob", typeof(string), "Termin", typeof(DateTime))
            {
            }
        }

        public class PlatnosciRow : TypedRow
        {
            public PlatnosciRow(DataRowBuilder b) : base(b) { }
            public string Sposob => Get<string>("Sposob");
            public DateTime Termin => Get<DateTime>("Termin");
        }

        public class CashOperationsDataTable : TypedTable<CashOperationsRow>
        {
            /// <summary>
            /// Id is a column but has no row property. DocumentNumber names the entry in the log,
            /// and CustCode identifies the customer by code rather than by id.
            /// </summary>
            public CashOperationsDataTable() : base("ImpCashOperations", b => new CashOperationsRow(b),
                "Id", typeof(int), "CashRegistryCode", typeof(string), "Date", typeof(DateTime), "Direction", typeof(int),
                "Value", typeof(decimal), "Description", typeof(string), "ForSettelment", typeof(int),
                "AccountSymbol", typeof(string), "DocumentNumber", typeof(string), "CustCode", typeof(string))
            {
            }
        }

        public class CashOperationsRow : TypedRow
        {
            public CashOperationsRow(DataRowBuilder b) : base(b) { }
            public string CashRegistryCode => Get<string>("CashRegistryCode");
            public DateTime Date => Get<DateTime>("Date");
            /// <summary>
            /// Direction is an int whose values are not interpreted anywhere in this class. Value
            /// carries the amount.
            /// </summary>
            public int Direction => Get<int>("Direction");
            public decimal Value => Get<decimal>("Value");
            public string Description => Get<string>("Description");
            public int ForSettelment => Get<int>("ForSettelment");
            public string AccountSymbol => Get<string>("AccountSymbol");
            public string DocumentNumber => Get<string>("DocumentNumber");
            public string CustCode => Get<string>("CustCode");
        }
    }
}
