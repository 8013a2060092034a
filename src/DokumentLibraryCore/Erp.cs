using System;
using System.Data;
using System.Data.SqlClient;

namespace DokumentLibraryCore
{
    /// <summary>
    /// The program's link to the ERP: its two databases and the ERP object of the running program.
    /// The program derives from it to log in to the ERP's own API.
    /// </summary>
    public class Erp
    {
        /// <summary>The ERP company database.</summary>
        public static SqlConnection conn;
        /// <summary>The source database that imports read.</summary>
        public static SqlConnection remoteConn;
        /// <summary>The ERP object of the running program.</summary>
        public static Erp ERP;

        public dsKontrahenci kontrahenci;

        public Erp(string connectionString, string remoteConnectionString)
        {
            conn = new SqlConnection(connectionString);
            remoteConn = new SqlConnection(remoteConnectionString);
            ERP = this;
        }

        public virtual void LogIn()
        {
        }

        public virtual void LogOut()
        {
        }

        /// <summary>Runs SQL with its values as @p0, @p1 …; gives the first value of the first row.</summary>
        public static object Polecenie(SqlConnection polaczenie, string sql, params object[] wartosci)
        {
            SqlCommand cmd = new SqlCommand(sql, polaczenie);
            for (int i = 0; i < wartosci.Length; i++) cmd.Parameters.AddWithValue("@p" + i, wartosci[i] ?? DBNull.Value);
            return cmd.ExecuteScalar();
        }

        /// <summary>Opens both database connections when they are not open.</summary>
        public void PolaczSql()
        {
            if (conn.State != ConnectionState.Open) conn.Open();
            if (remoteConn.State != ConnectionState.Open) remoteConn.Open();
        }
    }
}
