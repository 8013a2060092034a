// Stand-in for the ERP's COM server (CDNPrac): employees and their contracts.
using System;
using CDNBase;

namespace CDNPrac
{
    public interface Pracownicy : ICollection
    {
    }

    public interface IPracownik
    {
        int ID { get; }
        string Kod { get; }
        ICollection Umowy { get; }
        ICollection Wyplaty { get; }
    }

    public interface Umowa
    {
        int ID { get; }
        string NumerPelny { get; }
        decimal Brutto { get; set; }
        IOkres Okres { get; }
    }

    public interface IOkres
    {
        DateTime Do { get; }
    }

    internal class PracownikObj : Obiekt, IPracownik
    {
        internal PracownikObj() : base("Pracownicy", "PRA_PraId")
        {
        }

        public string Kod => G<string>("Pra_Kod");
        public ICollection Umowy => D("PUm_PraId", () => new UmowaObj());
        public ICollection Wyplaty => D("WPL_PraId", () => new CDNWypb.WyplataObj());
    }

    internal class UmowaObj : Obiekt, Umowa, IOkres
    {
        internal UmowaObj() : base("PracUmowy", "PUm_PUmId")
        {
        }

        public string NumerPelny => G<string>("PUm_NumerPelny");
        public decimal Brutto { get => G<decimal>("PUm_Brutto"); set => S("PUm_Brutto", value); }
        public IOkres Okres => this;
        public DateTime Do => G<DateTime>("PUm_DataDo");
    }
}
