// Stand-in for the ERP's COM server (CDNWypb): payslips and their components.
using CDNBase;

namespace CDNWypb
{
    public interface Wyplaty : ICollection
    {
    }

    public interface Wyplata
    {
        IListaPlac ListaPlac { get; }
        ICollection Elementy { get; }
    }

    public interface IListaPlac
    {
        int ID { get; }
    }

    public interface WypElement
    {
        int ID { get; }
        decimal Wartosc { get; set; }
        CDNPlcfg.ITypWyplataElement Typ { get; }
    }

    internal class WyplataObj : Obiekt, Wyplata, IListaPlac
    {
        internal WyplataObj() : base("Wyplaty", "WPL_WplId")
        {
        }

        public IListaPlac ListaPlac => this;
        int IListaPlac.ID => G<int>("WPL_LplId");
        public ICollection Elementy => D("WPE_WplId", () => new WypElementObj());
    }

    internal class WypElementObj : Obiekt, WypElement, CDNPlcfg.ITypWyplataElement
    {
        internal WypElementObj() : base("WypElementy", "WPE_WpeId")
        {
        }

        public decimal Wartosc { get => G<decimal>("WPE_Wartosc"); set => S("WPE_Wartosc", value); }
        public CDNPlcfg.ITypWyplataElement Typ => this;
        int CDNPlcfg.ITypWyplataElement.ID => G<int>("WPE_TwpId");
    }
}
