// Stand-in for the ERP's COM server (OP_CCRMLib): CRM contacts (tasks) with participants and linked documents
// (the interfaces IKontakt, ICrmUczestnik are the project's own files in src/OP_CCRMLib).
using System;
using CDNBase;

namespace OP_CCRMLib
{
    internal class KontaktObj : Obiekt, IKontakt
    {
        internal KontaktObj() : base("Kontakty", "Kon_KonId")
        {
        }

        internal override void PrzedZapisem()
        {
            if (Nowy) Numeruj("Kon_NumerPelny", "CRM", DateTime.Today);
        }

        public CDNHeal.IPodmiot Podmiot
        {
            get => (CDNHeal.IPodmiot)R("Kon_PodId", () => new CDNHeal.KontrahentObj());
            set => SR("Kon_PodId", value);
        }
        public string NumerPelny => G<string>("Kon_NumerPelny");
        public int PodID { get => G<int>("Kon_PodId"); set => S("Kon_PodId", value); }
        public int OpiekunId { get => G<int>("Kon_OpiekunId"); set => S("Kon_OpiekunId", value); }
        public int Zadanie { get => G<int>("Kon_Zadanie"); set => S("Kon_Zadanie", value); }
        public int Przypomnienie { get => G<int>("Kon_Przypomnienie"); set => S("Kon_Przypomnienie", value); }
        public string Opis { get => G<string>("Kon_Opis"); set => S("Kon_Opis", value); }
        public ICollection Dokumenty => D("DoR_ParentId", () => new OP_CSRSLib.DokRelacjaObj());
        public ICollection Uczestnicy => D("KoU_KonId", () => new UczestnikObj());
    }

    internal class UczestnikObj : Obiekt, ICrmUczestnik
    {
        internal UczestnikObj() : base("KontaktyUcz", "KoU_KoUId")
        {
        }

        public int PodmiotTyp { get => G<int>("KoU_PodmiotTyp"); set => S("KoU_PodmiotTyp", value); }
        public int PodmiotId { get => G<int>("KoU_PodmiotId"); set => S("KoU_PodmiotId", value); }
    }
}
