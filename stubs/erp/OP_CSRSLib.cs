// Stand-in for the ERP's COM server (OP_CSRSLib): links of documents to a parent
// (the interface IDokRelacja is the project's own file in src/OP_CSRSLib).
using CDNBase;

namespace OP_CSRSLib
{
    public enum OP_CSRS_ParenTypEnum
    {
        OP_CSRS_PT_Kontakt = 1
    }

    internal class DokRelacjaObj : Obiekt, IDokRelacja
    {
        internal DokRelacjaObj() : base("DokRelacje", "DoR_DoRId")
        {
        }

        public int ParentTyp { get => G<int>("DoR_ParentTyp"); set => S("DoR_ParentTyp", value); }
        public int DokumentTyp { get => G<int>("DoR_DokumentTyp"); set => S("DoR_DokumentTyp", value); }
        public int DokumentId { get => G<int>("DoR_DokumentId"); set => S("DoR_DokumentId", value); }
    }
}
