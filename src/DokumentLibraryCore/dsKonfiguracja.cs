namespace DokumentLibraryCore
{
    /// <summary>The ERP's configuration as the library needs it.</summary>
    public class dsKonfiguracja
    {
        /// <summary>Symbol of the ERP's default warehouse.</summary>
        public static string MagDef = "";
    }
}
