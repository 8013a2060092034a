using DokumentLibraryCore;
using optimaEdi.Properties;

namespace optimaEdi
{
    /// <summary>
    /// The ERP of this program: its databases and the login to the ERP's API with the operator and
    /// company from the settings.
    /// </summary>
    public class ErpProgramu : Erp
    {
        /// <summary>The ERP login, null until LogIn.</summary>
        public CDNBase.ILogin Login;

        private readonly string polaczenie;

        public ErpProgramu(string conn, string remoteConn) : base(conn, remoteConn)
        {
            polaczenie = conn;
            kontrahenci = new dsKontrahenciOpt();
        }

        public override void LogIn()
        {
            if (Login == null)
            {
                Login = new CDNBase.Application(polaczenie).Login(Settings.Default.Operator, "", Settings.Default.Firma);
            }
        }

        public override void LogOut()
        {
            Login = null;
        }
    }
}
