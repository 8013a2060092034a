// Stand-in for the ERP's COM server (CDNRVAT): VAT register records with their elements and extra
// amounts, business trips with their elements and advances.
using System;
using System.Linq;
using CDNBase;

namespace CDNRVAT
{
    public interface VAT
    {
        int ID { get; }
        string NumerPelny { get; }
        int Typ { get; set; }
        CDNHeal.IPodmiot Podmiot { get; set; }
        string Rejestr { get; set; }
        DateTime DataWys { get; set; }
        DateTime DataZap { get; set; }
        DateTime DataOpe { get; set; }
        DateTime DataPrawaOdliczenia { get; set; }
        DateTime DataObowiazkuPodatkowego { get; set; }
        int DeklRokMies { get; set; }
        string Dokument { get; set; }
        string IdentKsieg { get; set; }
        int RozliczacVAT { get; set; }
        int RozliczacVATUE { get; set; }
        int Rolnik { get; set; }
        int Finalny { get; set; }
        int Fiskalna { get; set; }
        int Export { get; set; }
        int Detal { get; set; }
        string KategoriaOpis { get; set; }
        int Korekta { get; set; }
        string KorektaDo { get; set; }
        int KorektaVAT { get; set; }
        CDNHeal.Waluta Waluta { get; set; }
        OP_KASBOLib.FormaPlatnosci FormaPlatnosci { get; set; }
        DateTime Termin { get; set; }
        ICollection Elementy { get; }
        ICollection KwotyDodatkowe { get; }
    }

    public interface VATElement
    {
        int RodzajZakupu { get; set; }
        CDNHeal.Kategoria Kategoria { get; set; }
        CDNHeal.Kategoria Kategoria2 { get; set; }
        int Flaga { get; set; }
        double Stawka { get; set; }
        decimal Netto { get; set; }
        decimal VAT { get; set; }
        int Odliczenia { get; set; }
        string KatOpis { get; set; }
    }

    public interface KwotaDodatkowa
    {
        CDNHeal.Kategoria Kategoria { get; set; }
        decimal Kwota { get; set; }
    }

    public interface IDelegacja
    {
        int ID { get; }
        int PodmiotId { get; set; }
        int PodmiotTyp { get; set; }
        DateTime DataDok { get; set; }
        DateTime DataOd { get; set; }
        DateTime DataDo { get; set; }
        DateTime DataRozliczenia { get; set; }
        int PolecenieWyjazduOperatorId { get; set; }
        DateTime PolecenieWyjazduData { get; set; }
        int Status { get; set; }
        ICollection Elementy { get; }
        int WydatkiOperatorId { get; set; }
        DateTime WydatkiData { get; set; }
        void AktualizujDelegacje();
    }

    public interface IDelegacjaElement
    {
        DateTime DataOd { get; set; }
        DateTime DataDo { get; set; }
        ICollection Zaliczki { get; }
        decimal DietyKwota { get; set; }
        decimal RazemWydatkiNoclegi { get; set; }
    }

    public interface IDelegacjaZaliczka
    {
        OP_KASBOLib.ZapisKB ZapisKB { get; set; }
    }

    internal class VatObj : Obiekt, VAT
    {
        internal VatObj() : base("VatNag", "VaN_VaNID")
        {
        }

        internal override string[] Kaskada => new[] { "VatTab.VaT_VaNID", "VatKwotyDod.VaK_VaNID" };

        /// <summary>Number from the register and a counter; the change time for the re-import check.</summary>
        internal override void PrzedZapisem()
        {
            if (Nowy) Numeruj("VaN_NumerPelny", Rejestr == "" ? "VAT" : Rejestr, DataWys);
            S("VaN_TS_Zmiany", DateTime.Now);
        }

        public string NumerPelny => G<string>("VaN_NumerPelny");
        public int Typ { get => G<int>("VaN_Typ"); set => S("VaN_Typ", value); }
        public CDNHeal.IPodmiot Podmiot
        {
            get => (CDNHeal.IPodmiot)R("VaN_PodID", () => new CDNHeal.KontrahentObj());
            set => SR("VaN_PodID", value);
        }
        public string Rejestr { get => G<string>("VaN_Rejestr"); set => S("VaN_Rejestr", value); }
        public DateTime DataWys { get => G<DateTime>("VaN_DataWys"); set => S("VaN_DataWys", value); }
        public DateTime DataZap { get => G<DateTime>("VaN_DataZap"); set => S("VaN_DataZap", value); }
        public DateTime DataOpe { get => G<DateTime>("VaN_DataOpe"); set => S("VaN_DataOpe", value); }
        public DateTime DataPrawaOdliczenia { get => G<DateTime>("VaN_DataPrawaOdl"); set => S("VaN_DataPrawaOdl", value); }
        public DateTime DataObowiazkuPodatkowego { get => G<DateTime>("VaN_DataObowiazku"); set => S("VaN_DataObowiazku", value); }
        public int DeklRokMies { get => G<int>("VaN_DeklRokMies"); set => S("VaN_DeklRokMies", value); }
        public string Dokument { get => G<string>("VaN_Dokument"); set => S("VaN_Dokument", value); }
        public string IdentKsieg { get => G<string>("VaN_IdentKsieg"); set => S("VaN_IdentKsieg", value); }
        public int RozliczacVAT { get => G<int>("VaN_RozliczacVat7"); set => S("VaN_RozliczacVat7", value); }
        public int RozliczacVATUE { get => G<int>("VaN_RozliczacVatUE"); set => S("VaN_RozliczacVatUE", value); }
        public int Rolnik { get => G<int>("VaN_Rolnik"); set => S("VaN_Rolnik", value); }
        public int Finalny { get => G<int>("VaN_Finalny"); set => S("VaN_Finalny", value); }
        public int Fiskalna { get => G<int>("VaN_Fiskalna"); set => S("VaN_Fiskalna", value); }
        public int Export { get => G<int>("VaN_Export"); set => S("VaN_Export", value); }
        public int Detal { get => G<int>("VaN_Detal"); set => S("VaN_Detal", value); }
        public string KategoriaOpis { get => G<string>("VaN_Kategoria"); set => S("VaN_Kategoria", value); }
        public int Korekta { get => G<int>("VaN_Korekta"); set => S("VaN_Korekta", value); }
        public string KorektaDo { get => G<string>("VaN_KorektaDo"); set => S("VaN_KorektaDo", value); }
        public int KorektaVAT { get => G<int>("VaN_KorektaVAT"); set => S("VaN_KorektaVAT", value); }
        public CDNHeal.Waluta Waluta
        {
            get => WalutaWg("VaN_Waluta");
            set => UstawWalute("VaN_Waluta", value);
        }
        public OP_KASBOLib.FormaPlatnosci FormaPlatnosci
        {
            get => (OP_KASBOLib.FormaPlatnosci)R("VaN_FPlId", () => new OP_KASBOLib.FormaPlatnosciObj());
            set => SR("VaN_FPlId", value);
        }
        public DateTime Termin { get => G<DateTime>("VaN_TerminPlatn"); set => S("VaN_TerminPlatn", value); }
        public ICollection Elementy => D("VaT_VaNID", () => new VatElementObj());
        public ICollection KwotyDodatkowe => D("VaK_VaNID", () => new KwotaDodatkowaObj());
    }

    internal class VatElementObj : Obiekt, VATElement
    {
        internal VatElementObj() : base("VatTab", "VaT_VaTID")
        {
        }

        public int RodzajZakupu { get => G<int>("VaT_RodzajZakupu"); set => S("VaT_RodzajZakupu", value); }
        public CDNHeal.Kategoria Kategoria
        {
            get => (CDNHeal.Kategoria)R("VaT_KatID", () => new CDNHeal.KategoriaObj());
            set => SR("VaT_KatID", value);
        }
        public CDNHeal.Kategoria Kategoria2
        {
            get => (CDNHeal.Kategoria)R("VaT_Kat2ID", () => new CDNHeal.KategoriaObj());
            set => SR("VaT_Kat2ID", value);
        }
        public int Flaga { get => G<int>("VaT_Flaga"); set => S("VaT_Flaga", value); }
        public double Stawka { get => G<double>("VaT_Stawka"); set => S("VaT_Stawka", value); }
        public decimal Netto { get => G<decimal>("VaT_Netto"); set => S("VaT_Netto", value); }
        public decimal VAT { get => G<decimal>("VaT_VAT"); set => S("VaT_VAT", value); }
        public int Odliczenia { get => G<int>("VaT_Odliczenia"); set => S("VaT_Odliczenia", value); }
        public string KatOpis { get => G<string>("VaT_KatOpis"); set => S("VaT_KatOpis", value); }
    }

    internal class KwotaDodatkowaObj : Obiekt, KwotaDodatkowa
    {
        internal KwotaDodatkowaObj() : base("VatKwotyDod", "VaK_VaKID")
        {
        }

        public CDNHeal.Kategoria Kategoria
        {
            get => (CDNHeal.Kategoria)R("VaK_KatID", () => new CDNHeal.KategoriaObj());
            set => SR("VaK_KatID", value);
        }
        public decimal Kwota { get => G<decimal>("VaK_Kwota"); set => S("VaK_Kwota", value); }
    }

    internal class DelegacjaObj : Obiekt, IDelegacja
    {
        internal DelegacjaObj() : base("DelNag", "DeL_DeLId")
        {
        }

        public int PodmiotId { get => G<int>("DeL_PodmiotId"); set => S("DeL_PodmiotId", value); }
        public int PodmiotTyp { get => G<int>("DeL_PodmiotTyp"); set => S("DeL_PodmiotTyp", value); }
        public DateTime DataDok { get => G<DateTime>("DeL_DataDok"); set => S("DeL_DataDok", value); }
        public DateTime DataOd { get => G<DateTime>("DeL_DataOd"); set => S("DeL_DataOd", value); }
        public DateTime DataDo { get => G<DateTime>("DeL_DataDo"); set => S("DeL_DataDo", value); }
        public DateTime DataRozliczenia { get => G<DateTime>("DeL_DataRozliczenia"); set => S("DeL_DataRozliczenia", value); }
        public int PolecenieWyjazduOperatorId { get => G<int>("DeL_PWOpeId"); set => S("DeL_PWOpeId", value); }
        public DateTime PolecenieWyjazduData { get => G<DateTime>("DeL_PWData"); set => S("DeL_PWData", value); }
        public int Status { get => G<int>("DeL_Status"); set => S("DeL_Status", value); }
        public ICollection Elementy => D("DlE_DeLId", () => new DelegacjaElementObj());
        public int WydatkiOperatorId { get => G<int>("DeL_WydOpeId"); set => S("DeL_WydOpeId", value); }
        public DateTime WydatkiData { get => G<DateTime>("DeL_WydData"); set => S("DeL_WydData", value); }

        /// <summary>Totals the trip: per-diem, lodging, their sum, the advances paid and what is left to pay.</summary>
        public void AktualizujDelegacje()
        {
            var el = ((Kolekcja)Elementy).Lista.Cast<DelegacjaElementObj>().ToList();
            decimal diety = el.Sum(e => e.DietyKwota), noclegi = el.Sum(e => e.RazemWydatkiNoclegi);
            decimal zaliczki = el.SelectMany(e => ((Kolekcja)e.Zaliczki).Lista.Cast<IDelegacjaZaliczka>())
                .Sum(z => z.ZapisKB == null ? 0 : ((OP_KASBOLib.IZapisKB)z.ZapisKB).Kwota);
            S("DeL_Diety", diety);
            S("DeL_Noclegi", noclegi);
            S("DeL_Razem", diety + noclegi);
            S("DeL_Zaliczki", zaliczki);
            S("DeL_DoWyplaty", diety + noclegi - zaliczki);
        }
    }

    internal class DelegacjaElementObj : Obiekt, IDelegacjaElement
    {
        internal DelegacjaElementObj() : base("DelElem", "DlE_DlEId")
        {
        }

        public DateTime DataOd { get => G<DateTime>("DlE_DataOd"); set => S("DlE_DataOd", value); }
        public DateTime DataDo { get => G<DateTime>("DlE_DataDo"); set => S("DlE_DataDo", value); }
        public ICollection Zaliczki => D("DlZ_DlEId", () => new ZaliczkaObj());
        public decimal DietyKwota { get => G<decimal>("DlE_Diety"); set => S("DlE_Diety", value); }
        public decimal RazemWydatkiNoclegi { get => G<decimal>("DlE_Noclegi"); set => S("DlE_Noclegi", value); }
    }

    internal class ZaliczkaObj : Obiekt, IDelegacjaZaliczka
    {
        internal ZaliczkaObj() : base("DelZaliczki", "DlZ_DlZId")
        {
        }

        public OP_KASBOLib.ZapisKB ZapisKB
        {
            get => (OP_KASBOLib.ZapisKB)R("DlZ_BZpId", () => new OP_KASBOLib.ZapisKBObj());
            set => SR("DlZ_BZpId", value);
        }
    }
}
