// Stand-in for the ERP's COM server (CDNDave): journals.
namespace CDNDave
{
    public interface IDziennik
    {
        int ID { get; }
    }
}
