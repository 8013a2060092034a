// Stand-in for the ERP's COM server (CDNPlcfg): the type of a payslip component.
namespace CDNPlcfg
{
    public interface ITypWyplataElement
    {
        int ID { get; }
    }
}
