// Stand-in for the ERP's COM server (CDNTwrb1): items with their EANs, prices and groups
// (the interfaces ITowar, ICena, ITwrGrupa are the project's own files in src/CDNTwrb1).
using System.Globalization;
using System.Linq;
using CDNBase;

namespace CDNTwrb1
{
    public interface Towary : ICollection
    {
    }

    internal class TowarObj : Obiekt, ITowar
    {
        internal TowarObj() : base("Towary", "Twr_TwrId")
        {
        }

        /// <summary>A new item's price list holds one price of each of the ERP's price kinds.</summary>
        internal override void Utworzony()
        {
            foreach (var r in Sesja.L.Wiersze("select DfC_DfCId, DfC_Nazwa from CDN.DefCeny order by DfC_DfCId"))
            {
                Obiekt c = ((Kolekcja)Ceny).Dodaj();
                c.S("TwC_Typ", r["DfC_DfCId"]);
                c.S("TwC_Nazwa", r["DfC_Nazwa"]);
            }
        }

        public int Typ { get => G<int>("Twr_Typ"); set => S("Twr_Typ", value); }
        public string Kod { get => G<string>("Twr_Kod"); set => S("Twr_Kod", value); }
        public string Nazwa { get => G<string>("Twr_Nazwa"); set => S("Twr_Nazwa", value); }
        public string Nazwa1 => Nazwa;
        public string SWW { get => G<string>("Twr_SWW"); set => S("Twr_SWW", value); }
        public decimal Stawka { get => G<decimal>("Twr_Stawka"); set => S("Twr_Stawka", value); }
        public decimal StawkaZak { get => G<decimal>("Twr_StawkaZak"); set => S("Twr_StawkaZak", value); }

        /// <summary>The rate as text (e.g. "23.00 %"); its number becomes the rate.</summary>
        public string StawkaVat
        {
            get => G<string>("Twr_StawkaVat");
            set
            {
                S("Twr_StawkaVat", value);
                Stawka = Liczba(value);
            }
        }
        public string StawkaVatZak
        {
            get => G<string>("Twr_StawkaVatZak");
            set
            {
                S("Twr_StawkaVatZak", value);
                StawkaZak = Liczba(value);
            }
        }
        public int NumerCeny { get => G<int>("Twr_NumerCeny"); set => S("Twr_NumerCeny", value); }
        public string JM { get => G<string>("Twr_JM"); set => S("Twr_JM", value); }
        public object Dostawca { get => R("Twr_KntId", () => new CDNHeal.KontrahentObj()); set => SR("Twr_KntId", value); }
        public string KodDostawcy { get => G<string>("Twr_KodDostawcy"); set => S("Twr_KodDostawcy", value); }
        public double IloscMin { get => G<double>("Twr_IloscMin"); set => S("Twr_IloscMin", value); }
        public double IloscMax { get => G<double>("Twr_IloscMax"); set => S("Twr_IloscMax", value); }
        public double IloscZam { get => G<double>("Twr_IloscZam"); set => S("Twr_IloscZam", value); }
        public int TwGGIDNumer { get => G<int>("Twr_TwGGIDNumer"); set => S("Twr_TwGGIDNumer", value); }
        public ICollection Ceny => D("TwC_TwrId", () => new CenaObj());
        public ICollection Grupy => D("TwG_TwrId", () => new TwrGrupaObj("TwrGrupyTwr"));

        /// <summary>The first EAN becomes the item's own; each one is also a row of TwrEan.</summary>
        public void UstawEAN(string _EAN)
        {
            if (G<string>("Twr_EAN") == "") S("Twr_EAN", _EAN);
            D("TwE_TwrId", () => new Prosty("TwrEan", "TwE_TwEId")).Dodaj().S("TwE_EAN", _EAN);
        }

        private static decimal Liczba(string tekst)
        {
            decimal.TryParse(new string((tekst ?? "").Where(c => char.IsDigit(c) || c == '.' || c == ',').ToArray()).Replace(',', '.'),
                NumberStyles.Number, CultureInfo.InvariantCulture, out decimal d);
            return d;
        }
    }

    internal class CenaObj : Obiekt, ICena
    {
        internal CenaObj() : base("TwrCeny", "TwC_TwCId")
        {
        }

        public int Typ { get => G<int>("TwC_Typ"); set => S("TwC_Typ", value); }
        public string NazwaCeny { get => G<string>("TwC_Nazwa"); set => S("TwC_Nazwa", value); }
        public decimal WartoscNetto { get => G<decimal>("TwC_WartoscNetto"); set => S("TwC_WartoscNetto", value); }
        public decimal WartoscBrutto { get => G<decimal>("TwC_WartoscBrutto"); set => S("TwC_WartoscBrutto", value); }
    }

    /// <summary>An item group; in an item's Grupy, a row of TwrGrupyTwr.</summary>
    internal class TwrGrupaObj : Obiekt, ITwrGrupa
    {
        internal TwrGrupaObj(string tabela) : base(tabela, "TwG_GIDNumer")
        {
        }

        public string Kod { get => G<string>("TwG_Kod"); set => S("TwG_Kod", value); }
        public string Nazwa { get => G<string>("TwG_Nazwa"); set => S("TwG_Nazwa", value); }
        public int GIDNumer { get => ID; set => S("TwG_GIDNumer", value); }
    }
}
