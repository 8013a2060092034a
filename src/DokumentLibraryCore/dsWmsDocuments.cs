/*
 * Loads warehouse-system documents by a schema's condition and passes each to saveToERP, logging
 * the result under the document's number. saveToERP returns null unless a derived class overrides
 * it. Lines are never loaded with the documents. getLinesFromDb reloads them for one document at a
 * time, matching DocumentId against the id it is given.
 */
using System.Data;

namespace DokumentLibraryCore
{
    /// <summary>
    /// Documents of the warehouse system and their lines, read from the source database (tables
    /// ImpWmsDocuments, ImpWmsLines) to be saved in the ERP.
    /// </summary>
    public class dsWmsDocuments : DataSet
    {
        public WmsDocumentsDataTable WmsDocuments { get; } = new WmsDocumentsDataTable();
        public WmsLinesDataTable WmsLines { get; } = new WmsLinesDataTable();

        public dsWmsDocuments()
        {
            Tables.Add(WmsDocuments);
            Tables.Add(WmsLines);
        }

        /// <summary>
        /// Returns null here; importuj logs whatever comes back without checking it.
        /// </summary>
        public virtual dsSchematyImportu.ImportResoult saveToERP(WmsDocumentsRow row, dsSchematyImportu.ImportSchematRow schemat) => null;

        /// <summary>Fills WmsLines with the lines of the given document only.</summary>
        public void getLinesFromDb(int id)
        {
            // Clearing first makes WmsLines hold the lines of this one document and no leftovers
            // from an earlier call.
            WmsLines.Clear();
            dsSchematyImportu.wczytaj(WmsLines, "DocumentId = @Id", id);
        }

        /// <summary>Runs a schema: saves each document of the source database in the ERP.</summary>
        public void importuj(dsSchematyImportu.ImportSchematRow schemat)
        {
            // Isc_Warunek of the schema selects the documents. Their lines stay unloaded until
            // getLinesFromDb is called.
            dsSchematyImportu.wczytaj(WmsDocuments, schemat.Isc_Warunek);
            foreach (WmsDocumentsRow r in WmsDocuments)
            {
                dsSchematyImportu.loguj("Dokument WMS " + r.NumberString, saveToERP(r, schemat));
            }
        }

        public class WmsDocumentsDataTable : TypedTable<WmsDocumentsRow>
        {
            /// <summary>
            /// ErpId and RepositoryId are read as plain ints; this class does not resolve them to
            /// other rows.
            /// </summary>
            public WmsDocumentsDataTable() : base("ImpWmsDocuments", b => new WmsDocumentsRow(b),
                "Id", typeof(int), "ErpId", typeof(int), "NumberString", typeof(string), "RepositoryId", typeof(int))
            {
            }
        }

        public class WmsDocumentsRow : TypedRow
        {
            public WmsDocumentsRow(DataRowBuilder b) : base(b) { }
            public int Id => Get<int>("Id");
            public int ErpId => Get<int>("ErpId");
            public string NumberString => Get<string>("NumberString");
            public int RepositoryId => Get<int>("RepositoryId");
        }

        public class WmsLinesDataTable : TypedTable<WmsLinesRow>
        {
            /// <summary>
            /// DocumentId links a line to WmsDocuments.Id. WmsLinesRow has no property for it, as
            /// the link is used only in getLinesFromDb's filter.
            /// </summary>
            public WmsLinesDataTable() : base("ImpWmsLines", b => new WmsLinesRow(b),
                "DocumentId", typeof(int), "ItemCode", typeof(string), "Quantity", typeof(decimal))
            {
            }
        }

        public class WmsLinesRow : TypedRow
        {
            public WmsLinesRow(DataRowBuilder b) : base(b) { }
            public string ItemCode => Get<string>("ItemCode");
            public decimal Quantity => Get<decimal>("Quantity");
        }
    }
}
