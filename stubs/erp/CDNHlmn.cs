// Stand-in for the ERP's COM server (CDNHlmn): trade and warehouse documents, their lines, warehouses,
// inventory sheet headers.
using System;
using System.Linq;
using CDNBase;

namespace CDNHlmn
{
    public interface DokumentyHaMag : ICollection
    {
    }

    public interface SerwisHaMag
    {
    }

    public interface Magazyny : ICollection
    {
    }

    public interface Magazyn
    {
    }

    public interface IDokumentHaMag
    {
        int ID { get; }
        int Rodzaj { get; set; }
        int TypDokumentu { get; set; }
        int Korekta { get; set; }
        int OryginalID { get; set; }
        int Bufor { get; set; }
        string KategoriaOpis { get; set; }
        ICollection Elementy { get; }
        object Numerator { get; }
        string NumerObcy { get; set; }
        string NumerPelny { get; }
        string NumerString { get; }
        CDNHeal.IPodmiot Podmiot { get; set; }
        CDNHeal.IPodmiot Odbiorca { get; set; }
        int PodID { get; set; }
        int PodmiotTyp { get; set; }
        int TypNB { get; set; }
        void ZmienionoNB();
        CDNHeal.Waluta Waluta { get; set; }
        double KursL { get; set; }
        int KursM { get; set; }
        OP_KASBOLib.FormaPlatnosci FormaPlatnosci { get; set; }
        DateTime DataDok { get; set; }
        DateTime DataSprzedazy { get; set; }
        DateTime Termin { get; set; }
        IPlatnoscDokumentu PlatnoscDokumentu { get; }
        Magazyn MagazynZrodlowy { get; set; }
        Magazyn MagazynDocelowy { get; set; }
        void PrzeliczAgregaty(int Tryb);
        int GenerujWZ { get; set; }
    }

    public interface IPlatnoscDokumentu
    {
        int BlokadaGeneracjiPlatnosciPrzyZapisie { get; set; }
        int RozliczeniaAutomatyczne { get; set; }
        void PrzegenerujKwotyDoZaplaty();
    }

    public interface IElementHaMag
    {
        int TowarID { get; }
        int Lp { get; }
        string TowarKod { get; set; }
        string TowarOpis { get; set; }
        double Ilosc { get; set; }
        double IloscJM { get; set; }
        decimal WartoscBrutto { get; set; }
        decimal WartoscBruttoWal { get; set; }
        decimal WartoscNetto { get; set; }
        decimal WartoscNettoWal { get; set; }
        decimal Stawka { get; set; }
        decimal CenaWWD { get; set; }
        void ObliczNettoBrutto(double Wartosc, int TypNB);
    }

    public interface IPodArkuszInwNag
    {
        int ID { get; }
        int TrNId { get; set; }
        string Opis { get; set; }
    }

    internal class DokumentObj : Obiekt, IDokumentHaMag, IPlatnoscDokumentu, OP_KASBOLib.INumerator
    {
        internal DokumentObj() : base("TraNag", "TrN_TrNId")
        {
        }

        internal override void Utworzony()
        {
            DataDok = DateTime.Today;
            TypNB = 1;
        }

        /// <summary>The number from the definition (else the first one of the type) and a counter.</summary>
        internal override void PrzedZapisem()
        {
            if (!Nowy) return;
            if (G<int>("TrN_DDfId") == 0)
            {
                object ddf = Sesja.L.Wartosc("select min(DDf_DDfID) from CDN.DefDokumentow where DDf_Klasa = @p0", TypDokumentu);
                if (ddf != null) S("TrN_DDfId", ddf);
            }
            Numeruj("TrN_NumerPelny", (Korekta != 0 ? "K" : "") + (Definicja(G<int>("TrN_DDfId")) ?? TypDokumentu.ToString()), DataDok);
        }

        public int Rodzaj { get => G<int>("TrN_Rodzaj"); set => S("TrN_Rodzaj", value); }
        public int TypDokumentu { get => G<int>("TrN_TypDokumentu"); set => S("TrN_TypDokumentu", value); }
        public int Korekta { get => G<int>("TrN_Korekta"); set => S("TrN_Korekta", value); }

        /// <summary>A correction gets the original's contractor, warehouses, currency and copies of its lines.</summary>
        public int OryginalID
        {
            get => G<int>("TrN_ZwrId");
            set
            {
                S("TrN_ZwrId", value);
                DokumentObj org = Korekta == 0 ? null : (DokumentObj)Sesja.Wczytaj(() => new DokumentObj(), "TrN_TrNId = @p0", null, null, value).FirstOrDefault();
                if (org == null) return;
                foreach (string k in new[] { "TrN_PodId", "TrN_PodmiotTyp", "TrN_OdbId", "TrN_MagZrdId", "TrN_MagDocId", "TrN_TypNB", "TrN_FPlId", "TrN_Waluta", "TrN_KursL", "TrN_KursM", "TrN_DDfId" })
                {
                    S(k, org.W[k]);
                }
                foreach (Obiekt e in ((Kolekcja)org.Elementy).Lista)
                {
                    ElementObj n = (ElementObj)((Kolekcja)Elementy).Dodaj();
                    n.Oryginal = (ElementObj)e;
                    foreach (var kv in e.W.Where(kv => kv.Key != e.Pk && kv.Key != e.Fk)) n.S(kv.Key, kv.Value);
                    foreach (string k in new[] { "TrE_Ilosc", "TrE_IloscJM", "TrE_WartoscNetto", "TrE_WartoscBrutto", "TrE_WartoscNettoWal", "TrE_WartoscBruttoWal" })
                    {
                        n.S(k, -n.G<decimal>(k));
                    }
                    // The quantity left after the original's earlier corrections (their lines of the same Lp).
                    n.S("TrE_Ilosc", n.G<decimal>("TrE_Ilosc") - Convert.ToDecimal(Sesja.L.Wartosc("select sum(TrE_Ilosc) from CDN.TraElem join CDN.TraNag " +
                        "on TrN_TrNId = TrE_TrNId where TrN_ZwrId = @p0 and TrE_Lp = @p1", value, n.G<int>("TrE_Lp"))));
                }
            }
        }

        public int Bufor { get => G<int>("TrN_Bufor"); set => S("TrN_Bufor", value); }
        public string KategoriaOpis { get => G<string>("TrN_Kategoria"); set => S("TrN_Kategoria", value); }
        public ICollection Elementy => D("TrE_TrNId", () => new ElementObj());
        public object Numerator => this;
        public CDNHeal.DefinicjaDokumentu DefinicjaDokumentu
        {
            get => (CDNHeal.DefinicjaDokumentu)R("TrN_DDfId", Obiekt.Fabryka("CDN.DefinicjeDokumentow"));
            set => SR("TrN_DDfId", value);
        }
        public string NumerObcy { get => G<string>("TrN_NumerObcy"); set => S("TrN_NumerObcy", value); }
        public string NumerPelny => G<string>("TrN_NumerPelny");
        public string NumerString => NumerPelny;
        public CDNHeal.IPodmiot Podmiot
        {
            get => (CDNHeal.IPodmiot)R("TrN_PodId", () => new CDNHeal.KontrahentObj());
            set => SR("TrN_PodId", value);
        }
        public CDNHeal.IPodmiot Odbiorca
        {
            get => (CDNHeal.IPodmiot)R("TrN_OdbId", () => new CDNHeal.KontrahentObj());
            set => SR("TrN_OdbId", value);
        }
        public int PodID { get => G<int>("TrN_PodId"); set => S("TrN_PodId", value); }
        public int PodmiotTyp { get => G<int>("TrN_PodmiotTyp"); set => S("TrN_PodmiotTyp", value); }
        public int TypNB { get => G<int>("TrN_TypNB"); set => S("TrN_TypNB", value); }

        public void ZmienionoNB()
        {
        }

        public CDNHeal.Waluta Waluta
        {
            get => WalutaWg("TrN_Waluta");
            set => UstawWalute("TrN_Waluta", value);
        }
        public double KursL { get => G<double>("TrN_KursL"); set => S("TrN_KursL", value); }
        public int KursM { get => G<int>("TrN_KursM"); set => S("TrN_KursM", value); }

        /// <summary>Unset: the contractor's payment form, else the first one.</summary>
        public OP_KASBOLib.FormaPlatnosci FormaPlatnosci
        {
            get
            {
                var f = R("TrN_FPlId", () => new OP_KASBOLib.FormaPlatnosciObj()) ?? ((CDNHeal.IKontrahent)Podmiot)?.FormaPlatnosci;
                return (OP_KASBOLib.FormaPlatnosci)f ?? (OP_KASBOLib.FormaPlatnosci)Sesja.Wczytaj(() => new OP_KASBOLib.FormaPlatnosciObj(), "1 = 1").FirstOrDefault();
            }
            set => SR("TrN_FPlId", value);
        }
        public DateTime DataDok { get => G<DateTime>("TrN_DataDok"); set => S("TrN_DataDok", value); }
        public DateTime DataSprzedazy { get => G<DateTime>("TrN_DataSprz"); set => S("TrN_DataSprz", value); }
        public DateTime Termin { get => G<DateTime>("TrN_Termin"); set => S("TrN_Termin", value); }
        public IPlatnoscDokumentu PlatnoscDokumentu => this;
        public Magazyn MagazynZrodlowy
        {
            get => (Magazyn)R("TrN_MagZrdId", Obiekt.Fabryka("CDN.Magazyny"));
            set => SR("TrN_MagZrdId", value);
        }
        public Magazyn MagazynDocelowy
        {
            get => (Magazyn)R("TrN_MagDocId", Obiekt.Fabryka("CDN.Magazyny"));
            set => SR("TrN_MagDocId", value);
        }

        /// <summary>
        /// Empty in this stub, so calling it recomputes nothing and the document keeps whatever
        /// line values were set; in the ERP's own server this call recalculates the document's
        /// totals from its lines.
        /// </summary>
        public void PrzeliczAgregaty(int Tryb)
        {
        }

        public int GenerujWZ { get; set; }
        public int BlokadaGeneracjiPlatnosciPrzyZapisie { get; set; }
        public int RozliczeniaAutomatyczne { get; set; }

        public void PrzegenerujKwotyDoZaplaty()
        {
        }
    }

    internal class ElementObj : Obiekt, IElementHaMag
    {
        internal ElementObj() : base("TraElem", "TrE_TrEId")
        {
        }

        internal override void Utworzony() => S("TrE_Lp", ((DokumentObj)Rodzic).Elementy.Count + 1);

        public int TowarID => G<int>("TrE_TwrId");
        public int Lp => G<int>("TrE_Lp");

        /// <summary>The item is found by its code (an unknown code is refused); the line takes its VAT rate.</summary>
        public string TowarKod
        {
            get => G<string>("TrE_TwrKod");
            set
            {
                S("TrE_TwrKod", value);
                var t = Sesja.L.Wiersze("select Twr_TwrId, Twr_Stawka from CDN.Towary where Twr_Kod = @p0", value).FirstOrDefault();
                if (t == null) throw new Exception("Nie znaleziono towaru: " + value);
                S("TrE_TwrId", t["Twr_TwrId"]);
                if (G<string>("TrE_Stawka") == "") S("TrE_Stawka", t["Twr_Stawka"]);
            }
        }
        public string TowarOpis { get => G<string>("TrE_TwrOpis"); set => S("TrE_TwrOpis", value); }
        public double Ilosc
        {
            get => G<double>("TrE_Ilosc");
            set
            {
                S("TrE_Ilosc", value);
                if (Oryginal != null) ObliczNettoBrutto((double)Math.Round(Oryginal.Kwota * (decimal)value / (decimal)Oryginal.Ilosc, 2), TypNB);
            }
        }
        public double IloscJM { get => G<double>("TrE_IloscJM"); set => S("TrE_IloscJM", value); }
        public decimal WartoscBrutto { get => G<decimal>("TrE_WartoscBrutto"); set => S("TrE_WartoscBrutto", value); }
        public decimal WartoscBruttoWal { get => G<decimal>("TrE_WartoscBruttoWal"); set => S("TrE_WartoscBruttoWal", value); }
        public decimal WartoscNetto { get => G<decimal>("TrE_WartoscNetto"); set => S("TrE_WartoscNetto", value); }
        public decimal WartoscNettoWal { get => G<decimal>("TrE_WartoscNettoWal"); set => S("TrE_WartoscNettoWal", value); }
        public decimal Stawka { get => G<decimal>("TrE_Stawka"); set => S("TrE_Stawka", value); }

        /// <summary>On a correction line the price after the correction: the value is the change of the original's.</summary>
        public decimal CenaWWD
        {
            get => G<decimal>("TrE_Cena");
            set
            {
                S("TrE_Cena", value);
                if (Oryginal != null) ObliczNettoBrutto((double)(Math.Round((decimal)Oryginal.Ilosc * value, 2) - Oryginal.Kwota), TypNB);
            }
        }

        /// <summary>A correction's copy of the original's line: its values follow the quantity and price set.</summary>
        internal ElementObj Oryginal;

        private int TypNB => ((DokumentObj)Rodzic).TypNB;

        /// <summary>The line's amount in the document's currency, gross for TypNB 2, net otherwise.</summary>
        private decimal Kwota => TypNB == 2 ? WartoscBruttoWal : WartoscNettoWal;

        /// <summary>
        /// The amount (document's currency) is gross for TypNB 2, net otherwise; the other one follows from the
        /// VAT rate, the home-currency values from the document's rate (1 when it has none).
        /// </summary>
        public void ObliczNettoBrutto(double Wartosc, int TypNB)
        {
            DokumentObj d = (DokumentObj)Rodzic;
            decimal w = (decimal)Wartosc, m = 1 + Stawka / 100, kurs = d.KursL > 0 && d.KursM > 0 ? (decimal)d.KursL / d.KursM : 1;
            WartoscNettoWal = TypNB == 2 ? Math.Round(w / m, 2) : w;
            WartoscBruttoWal = TypNB == 2 ? w : Math.Round(w * m, 2);
            WartoscNetto = Math.Round(WartoscNettoWal * kurs, 2);
            WartoscBrutto = Math.Round(WartoscBruttoWal * kurs, 2);
        }
    }

    internal class ArkuszInwObj : Obiekt, IPodArkuszInwNag
    {
        internal ArkuszInwObj() : base("PodArkuszInwenNag", "PIN_PINId")
        {
        }

        public int TrNId { get => G<int>("PIN_TrNId"); set => S("PIN_TrNId", value); }
        public string Opis { get => G<string>("PIN_Opis"); set => S("PIN_Opis", value); }
    }
}
