// Stand-in for the ERP's COM server (CDNKH): journal entries with their elements, chart of accounts.
using System;
using CDNBase;

namespace CDNKH
{
    public interface Dekrety : ICollection
    {
    }

    public interface IDekret
    {
        int ID { get; }
        int DziID { get; set; }
        DateTime DataDok { get; set; }
        DateTime DataOpe { get; set; }
        DateTime DataWys { get; set; }
        string Dokument { get; set; }
        string IdentKsieg { get; set; }
        string Opis { get; set; }
        int Storno { get; set; }
        int Bufor { get; set; }
        ICollection Elementy { get; }
    }

    public interface IDekretElement
    {
        Konto KontoWn { get; set; }
        Konto KontoMa { get; set; }
        string Dokument { get; set; }
        string Opis { get; set; }
        decimal Kwota { get; set; }
        CDNHeal.Waluta Waluta { get; set; }
        double KursL { get; set; }
        int KursM { get; set; }
        decimal KwotaWal { get; set; }
    }

    public interface IKonto
    {
        string Numer { get; }
    }

    public interface Konto : IKonto
    {
    }

    internal class DekretObj : Obiekt, IDekret
    {
        internal DekretObj() : base("DekretyNag", "DeN_DeNId")
        {
        }

        internal override string[] Kaskada => new[] { "DekretyElem.DeE_DeNId" };

        /// <summary>The change time for the re-import check.</summary>
        internal override void PrzedZapisem() => S("DeN_TS_Zmiany", DateTime.Now);

        public int DziID { get => G<int>("DeN_DziId"); set => S("DeN_DziId", value); }
        public DateTime DataDok { get => G<DateTime>("DeN_DataDok"); set => S("DeN_DataDok", value); }
        public DateTime DataOpe { get => G<DateTime>("DeN_DataOpe"); set => S("DeN_DataOpe", value); }
        public DateTime DataWys { get => G<DateTime>("DeN_DataWys"); set => S("DeN_DataWys", value); }
        public string Dokument { get => G<string>("DeN_Dokument"); set => S("DeN_Dokument", value); }
        public string IdentKsieg { get => G<string>("DeN_IdentKsieg"); set => S("DeN_IdentKsieg", value); }
        public string Opis { get => G<string>("DeN_Kategoria"); set => S("DeN_Kategoria", value); }
        public int Storno { get => G<int>("DeN_Storno"); set => S("DeN_Storno", value); }
        public int Bufor { get => G<int>("DeN_Bufor"); set => S("DeN_Bufor", value); }
        public ICollection Elementy => D("DeE_DeNId", () => new DekretElementObj());
    }

    /// <summary>An element keeps its accounts' ids and numbers, the currency by its symbol.</summary>
    internal class DekretElementObj : Obiekt, IDekretElement
    {
        internal DekretElementObj() : base("DekretyElem", "DeE_DeEId")
        {
        }

        public Konto KontoWn
        {
            get => (Konto)R("DeE_AccWnId", () => new KontoObj());
            set
            {
                SR("DeE_AccWnId", value);
                S("DeE_KontoWn", value?.Numer);
            }
        }
        public Konto KontoMa
        {
            get => (Konto)R("DeE_AccMaId", () => new KontoObj());
            set
            {
                SR("DeE_AccMaId", value);
                S("DeE_KontoMa", value?.Numer);
            }
        }
        public string Dokument { get => G<string>("DeE_Dokument"); set => S("DeE_Dokument", value); }
        public string Opis { get => G<string>("DeE_Kategoria"); set => S("DeE_Kategoria", value); }
        public decimal Kwota { get => G<decimal>("DeE_Kwota"); set => S("DeE_Kwota", value); }
        public CDNHeal.Waluta Waluta
        {
            get => WalutaWg("DeE_Waluta");
            set => UstawWalute("DeE_Waluta", value);
        }
        public double KursL { get => G<double>("DeE_KursWal"); set => S("DeE_KursWal", value); }
        public int KursM { get => G<int>("DeE_KursM"); set => S("DeE_KursM", value); }
        public decimal KwotaWal { get => G<decimal>("DeE_KwotaWal"); set => S("DeE_KwotaWal", value); }
    }

    internal class KontoObj : Obiekt, Konto
    {
        internal KontoObj() : base("Konta", "Acc_AccId")
        {
        }

        public string Numer => G<string>("Acc_Numer");
    }
}
