// Stand-in for the ERP's COM server (CDNHeal): contractors, groups, categories, currencies, definitions.
using System;
using System.Linq;
using CDNBase;

namespace CDNHeal
{
    public interface IPodmiot
    {
    }

    public interface IKontrahent : IPodmiot
    {
        int ID { get; }
        string Akronim { get; set; }
        string Nazwa1 { get; set; }
        string Nazwa2 { get; set; }
        string Nazwa3 { get; set; }
        string NazwaPelna { get; }
        string GLN { get; set; }
        string RachunekNr { get; set; }
        string Telefon { get; set; }
        string Telefon2 { get; set; }
        string Email { get; set; }
        int Export { get; set; }
        int Finalny { get; set; }
        int TerminPlat { get; set; }
        string Grupa { get; set; }
        OP_KASBOLib.FormaPlatnosci FormaPlatnosci { get; set; }
        IAdres Adres { get; }
        INumerNIP NumerNIP { get; }
    }

    public interface IAdres
    {
        string Ulica { get; set; }
        string NrDomu { get; set; }
        string NrLokalu { get; set; }
        string KodPocztowy { get; set; }
        string Kraj { get; set; }
        string Miasto { get; set; }
    }

    public interface INumerNIP
    {
        void UstawNIP(string Kraj, string Nip, int Typ);
    }

    public interface Kontrahenci : ICollection
    {
    }

    public interface DefinicjeDokumentow : ICollection
    {
    }

    public interface DefinicjaDokumentu
    {
    }

    public interface CfgGrupy : ICollection
    {
    }

    public interface ICfgGrupa
    {
        string Nazwa { get; }
    }

    public interface CfgGrupa : ICfgGrupa
    {
        int Typ { get; set; }
        new string Nazwa { get; set; }
        string Opis { get; set; }
    }

    public enum DefinicjaCfgGrupyPodstawowe
    {
        pmCWiersz = 1
    }

    public interface Waluta
    {
    }

    public interface IKategoria
    {
    }

    public interface Kategoria : IKategoria
    {
        string Kod { get; set; }
        string Opis { get; set; }
        string KodOgolny { get; set; }
        string KontoSegmentMA { get; set; }
        string KontoSegmentWN { get; set; }
        int Typ { get; set; }
        int Poziom { get; set; }
        int RodzajZakupu { get; set; }
        int Flaga { get; set; }
        double Stawka { get; set; }
        int Odliczenia { get; set; }
    }

    public interface Kategorie : ICollection
    {
    }

    internal class KontrahentObj : Obiekt, IKontrahent, IAdres, INumerNIP
    {
        internal KontrahentObj() : base("Kontrahenci", "Knt_KntId")
        {
        }

        public string Akronim { get => G<string>("Knt_Kod"); set => S("Knt_Kod", value); }
        public string Nazwa1 { get => G<string>("Knt_Nazwa1"); set => S("Knt_Nazwa1", value); }
        public string Nazwa2 { get => G<string>("Knt_Nazwa2"); set => S("Knt_Nazwa2", value); }
        public string Nazwa3 { get => G<string>("Knt_Nazwa3"); set => S("Knt_Nazwa3", value); }
        public string NazwaPelna => string.Join(" ", new[] { Nazwa1, Nazwa2, Nazwa3 }.Where(n => n != ""));
        public string GLN { get => G<string>("Knt_GLN"); set => S("Knt_GLN", value); }
        public string RachunekNr { get => G<string>("Knt_RachunekNr"); set => S("Knt_RachunekNr", value); }
        public string Telefon { get => G<string>("Knt_Telefon1"); set => S("Knt_Telefon1", value); }
        public string Telefon2 { get => G<string>("Knt_Telefon2"); set => S("Knt_Telefon2", value); }
        public string Email { get => G<string>("Knt_Email"); set => S("Knt_Email", value); }
        public int Export { get => G<int>("Knt_Export"); set => S("Knt_Export", value); }
        public int Finalny { get => G<int>("Knt_Finalny"); set => S("Knt_Finalny", value); }
        public int TerminPlat { get => G<int>("Knt_Termin"); set => S("Knt_Termin", value); }
        public string Grupa { get => G<string>("Knt_Grupa"); set => S("Knt_Grupa", value); }
        /// <summary>A contractor needs a payment form: an empty one is refused.</summary>
        public OP_KASBOLib.FormaPlatnosci FormaPlatnosci
        {
            get => (OP_KASBOLib.FormaPlatnosci)R("Knt_FPlId", () => new OP_KASBOLib.FormaPlatnosciObj());
            set => SR("Knt_FPlId", value ?? throw new ArgumentNullException("FormaPlatnosci"));
        }
        public IAdres Adres => this;
        public INumerNIP NumerNIP => this;
        public string Ulica { get => G<string>("Knt_Ulica"); set => S("Knt_Ulica", value); }
        public string NrDomu { get => G<string>("Knt_NrDomu"); set => S("Knt_NrDomu", value); }
        public string NrLokalu { get => G<string>("Knt_NrLokalu"); set => S("Knt_NrLokalu", value); }
        public string KodPocztowy { get => G<string>("Knt_KodPocztowy"); set => S("Knt_KodPocztowy", value); }
        public string Kraj { get => G<string>("Knt_Kraj"); set => S("Knt_Kraj", value); }
        public string Miasto { get => G<string>("Knt_Miasto"); set => S("Knt_Miasto", value); }

        /// <summary>The number without dashes and without a letter prefix; NipE is it with the country.</summary>
        public void UstawNIP(string Kraj, string Nip, int Typ)
        {
            string nr = (Nip ?? "").Replace("-", "").Replace(" ", "").ToUpper();
            if (nr.Length > 2 && char.IsLetter(nr[0]) && char.IsLetter(nr[1])) nr = nr.Substring(2);
            S("Knt_NipKraj", Kraj);
            S("Knt_NIP", nr);
            S("Knt_NipE", Kraj + nr);
        }
    }

    internal class CfgGrupaObj : Obiekt, CfgGrupa
    {
        internal CfgGrupaObj() : base("Grupy", "Gru_GruId")
        {
        }

        public int Typ { get => G<int>("Gru_Typ"); set => S("Gru_Typ", value); }
        public string Nazwa { get => G<string>("Gru_Nazwa"); set => S("Gru_Nazwa", value); }
        public string Opis { get => G<string>("Gru_Opis"); set => S("Gru_Opis", value); }
    }

    internal class KategoriaObj : Obiekt, Kategoria
    {
        internal KategoriaObj() : base("Kategorie", "Kat_KatID")
        {
        }

        public string Kod { get => G<string>("Kat_KodSzczegol"); set => S("Kat_KodSzczegol", value); }
        public string Opis { get => G<string>("Kat_Opis"); set => S("Kat_Opis", value); }
        public string KodOgolny { get => G<string>("Kat_KodOgolny"); set => S("Kat_KodOgolny", value); }
        public string KontoSegmentMA { get => G<string>("Kat_KontoSegmentMA"); set => S("Kat_KontoSegmentMA", value); }
        public string KontoSegmentWN { get => G<string>("Kat_KontoSegmentWN"); set => S("Kat_KontoSegmentWN", value); }
        public int Typ { get => G<int>("Kat_Typ"); set => S("Kat_Typ", value); }
        public int Poziom { get => G<int>("Kat_Poziom"); set => S("Kat_Poziom", value); }
        public int RodzajZakupu { get => G<int>("Kat_RodzajZakupu"); set => S("Kat_RodzajZakupu", value); }
        public int Flaga { get => G<int>("Kat_Flaga"); set => S("Kat_Flaga", value); }
        public double Stawka { get => G<double>("Kat_Stawka"); set => S("Kat_Stawka", value); }
        public int Odliczenia { get => G<int>("Kat_Odliczenia"); set => S("Kat_Odliczenia", value); }
    }
}
