using System.Configuration;

namespace optimaEdi.Properties
{
    /// <summary>
    /// The program's settings: values from optimaEdi.exe.config (app.config), else the defaults below.
    /// </summary>
    internal sealed class Settings : ApplicationSettingsBase
    {
        public static Settings Default { get; } = (Settings)Synchronized(new Settings());

        /// <summary>The ERP company database.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=ERP;User ID=sa;Password=x;Encrypt=false")]
        public string ErpConnectionString => (string)this["ErpConnectionString"];

        /// <summary>The source database that imports read.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("Data Source=127.0.0.1,14330;Initial Catalog=ZRODLO;User ID=sa;Password=x;Encrypt=false")]
        public string ZrodloConnectionString => (string)this["ZrodloConnectionString"];

        /// <summary>ERP operator and company of the login.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("ADMIN")]
        public string Operator => (string)this["Operator"];

        [ApplicationScopedSetting, DefaultSettingValue("FIRMA")]
        public string Firma => (string)this["Firma"];

        [ApplicationScopedSetting, DefaultSettingValue("optimaEdi.log")]
        public string LogPlik => (string)this["LogPlik"];

        /// <summary>Id of the import schema for order corrections, 0 for none.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int ZamowieniaKorektySchemat => (int)this["ZamowieniaKorektySchemat"];

        /// <summary>Symbol of the ERP's default warehouse.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("MAGAZYN")]
        public string MagDef => (string)this["MagDef"];

        /// <summary>Order corrections older than this many days are left out (0: all).</summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int KorektyZamowienDniWstecz => (int)this["KorektyZamowienDniWstecz"];

        /// <summary>New items get the EAN as their code.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("False")]
        public bool EANasCode => (bool)this["EANasCode"];

        /// <summary>Stock limits of new items, in percent of the imported quantity.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int IloscMinimalna => (int)this["IloscMinimalna"];

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int IloscMaksymalna => (int)this["IloscMaksymalna"];

        [ApplicationScopedSetting, DefaultSettingValue("0")]
        public int ZamawiajPo => (int)this["ZamawiajPo"];

        /// <summary>Code of the item group for new items ("" for none).</summary>
        [ApplicationScopedSetting, DefaultSettingValue("")]
        public string GrupaDomyslnaTwrImport => (string)this["GrupaDomyslnaTwrImport"];

        /// <summary>Number of the price that new items show by default.</summary>
        [ApplicationScopedSetting, DefaultSettingValue("1")]
        public int ImpIdCeny => (int)this["ImpIdCeny"];
    }
}
