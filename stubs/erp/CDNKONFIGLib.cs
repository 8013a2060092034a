// Stand-in for the ERP's COM server (CDNKONFIGLib): the configuration object.
namespace CDNKONFIGLib
{
    public interface IKonfiguracja
    {
    }
}
