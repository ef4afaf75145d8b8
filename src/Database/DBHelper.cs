using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;

namespace DPTerminal.Database
{
    internal class DBHelper
    {
        public static string ConnectionString
        {
            get
            {
                return "Data Source=terminal-db.example\\SQLEXPRESS;Integrated Security=False;User ID=AttendanceSystemTerminal;Password=<password>;Connect Timeout=30;Encrypt=True;TrustServerCertificate=False;ApplicationIntent=ReadWrite;MultiSubnetFailover=False";
            }
        }

        /// <summary>
        /// Maps null and DBNull to default(T), e.g. 0 for int or null for string. Other values are
        /// cast directly, so their runtime type must match T.
        /// </summary>
        public static T ConvertFromDBVal<T>(object obj)
        {
            if (obj == null || obj == DBNull.Value)
            {
                return default(T);
            }
            else
            {
                return (T)obj;
            }
        }
    }
}
