using System;
using System.Data.SqlClient;
using System.Data.SqlTypes;
using System.IO;

namespace DPTerminal.Database
{
    internal class DBHelper
    {
        /// <summary>
        /// Připojovací řetězec k SQL Serveru ze souboru nastavení Database/ConnectionString.txt,
        /// který se dodává s aplikací
        /// </summary>
        public static string ConnectionString
        {
            get
            {
                return File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Database", "ConnectionString.txt")).Trim();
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
