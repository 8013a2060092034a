// Stand-in for the ERP's COM server (OP_KASBOLib): payment forms, cash accounts, cash reports and entries.
using System;
using CDNBase;

namespace OP_KASBOLib
{
    public interface FormaPlatnosci
    {
        int Termin { get; }
        int Typ { get; }
    }

    public enum OP_KASBO_TYP
    {
        OP_KASBO_FAKTURA_ZAKUPU = 301,
        OP_KASBO_FAKTURA_SPRZEDAZY = 302,
        OP_KASBO_ZWROT_SPRZEDAZY = 308
    }

    public enum OP_KASBO_PLATNOSC
    {
        OP_KASBO_PLATNOSC_PRZELEW = 2
    }

    public interface INumerator
    {
        CDNHeal.DefinicjaDokumentu DefinicjaDokumentu { get; set; }
    }

    public interface IRachunek
    {
    }

    public interface Rachunek : IRachunek
    {
    }

    public interface ZapisyKB : ICollection
    {
    }

    public interface IZapisKB
    {
        int ID { get; }
        string NumerPelny { get; }
        Rachunek Rachunek { get; set; }
        RaportKB RaportKB { get; set; }
        CDNHeal.DefinicjaDokumentu DefinicjaDokumentu { get; set; }
        CDNHeal.IPodmiot Podmiot { get; set; }
        DateTime DataDok { get; set; }
        decimal Kwota { get; set; }
        string Opis { get; set; }
        int Rozliczono { get; set; }
        string KontoPrzeciwstawne { get; set; }
        string NumerObcy { get; set; }
    }

    public interface ZapisKB : IZapisKB
    {
    }

    public interface RaportyKB : ICollection
    {
    }

    public interface IRaportKB
    {
        Rachunek Rachunek { get; set; }
        DateTime DataOtw { get; set; }
        DateTime DataZam { get; set; }
    }

    public interface RaportKB : IRaportKB
    {
    }

    internal class FormaPlatnosciObj : Obiekt, FormaPlatnosci
    {
        internal FormaPlatnosciObj() : base("FormyPlatnosci", "FPl_FPlId")
        {
        }

        public int Termin => G<int>("FPl_Termin");
        public int Typ => G<int>("FPl_Typ");
    }

    /// <summary>A report of a cash account; its opening date is BRp_DataDok.</summary>
    internal class RaportKBObj : Obiekt, RaportKB
    {
        internal RaportKBObj() : base("BnkRaporty", "BRp_BRpID")
        {
        }

        public Rachunek Rachunek
        {
            get => (Rachunek)R("BRp_BRaID", Obiekt.Fabryka("CDN.Rachunki"));
            set => SR("BRp_BRaID", value);
        }
        public DateTime DataOtw { get => G<DateTime>("BRp_DataDok"); set => S("BRp_DataDok", value); }
        public DateTime DataZam { get => G<DateTime>("BRp_DataZam"); set => S("BRp_DataZam", value); }
    }

    /// <summary>An entry of a cash account (and of one of its reports), numbered by its definition.</summary>
    internal class ZapisKBObj : Obiekt, ZapisKB
    {
        internal ZapisKBObj() : base("BnkZapisy", "BZp_BZpID")
        {
        }

        internal override void PrzedZapisem()
        {
            if (Nowy) Numeruj("BZp_NumerPelny", Definicja(G<int>("BZp_DDfId")) ?? "KB", DataDok);
        }

        public string NumerPelny => G<string>("BZp_NumerPelny");
        public Rachunek Rachunek
        {
            get => (Rachunek)R("BZp_BRaID", Obiekt.Fabryka("CDN.Rachunki"));
            set => SR("BZp_BRaID", value);
        }
        public RaportKB RaportKB
        {
            get => (RaportKB)R("BZp_BRpID", () => new RaportKBObj());
            set => SR("BZp_BRpID", value);
        }
        public CDNHeal.DefinicjaDokumentu DefinicjaDokumentu
        {
            get => (CDNHeal.DefinicjaDokumentu)R("BZp_DDfId", Obiekt.Fabryka("CDN.DefinicjeDokumentow"));
            set => SR("BZp_DDfId", value);
        }
        public CDNHeal.IPodmiot Podmiot
        {
            get => (CDNHeal.IPodmiot)R("BZp_PodId", () => new CDNHeal.KontrahentObj());
            set => SR("BZp_PodId", value);
        }
        public DateTime DataDok { get => G<DateTime>("BZp_DataDok"); set => S("BZp_DataDok", value); }
        public decimal Kwota { get => G<decimal>("BZp_Kwota"); set => S("BZp_Kwota", value); }
        public string Opis { get => G<string>("BZp_Opis"); set => S("BZp_Opis", value); }
        public int Rozliczono { get => G<int>("BZp_Rozliczono"); set => S("BZp_Rozliczono", value); }
        public string KontoPrzeciwstawne { get => G<string>("BZp_KontoPrzeciwstawne"); set => S("BZp_KontoPrzeciwstawne", value); }
        public string NumerObcy { get => G<string>("BZp_NumerObcy"); set => S("BZp_NumerObcy", value); }
    }
}
