using DPTerminal.Database;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DPTerminal.AttendanceSystemBase {
    /// <summary>
    /// Entita druhu docházky (práce nebo některá z nepřítomností)
    /// </summary>
    public class AttendanceType {
        /// <summary>
        /// Identifikátor druhu docházky
        /// </summary>
        public int AttendanceTypeId { get; set; }
        /// <summary>
        /// Název druhu docházky
        /// </summary>
        public string AttendanceTypeName { get; set; }

        /// <summary>
        /// Vrací druhy docházky, které jsou nepřítomností (dovolená, nemoc, ...)
        /// </summary>
        /// <returns></returns>
        public static List<AttendanceType> GetAbsenceTypes()
        {
            List<AttendanceType> types = new List<AttendanceType>();

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM AttendanceType WHERE Absence = @param1 ORDER BY AttendanceTypeId";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                command.Parameters.Add("@param1", SqlDbType.Bit).Value = true;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        types.Add(new AttendanceType
                        {
                            AttendanceTypeId = DBHelper.ConvertFromDBVal<int>(reader["AttendanceTypeId"]),
                            AttendanceTypeName = DBHelper.ConvertFromDBVal<string>(reader["AttendanceTypeName"])
                        });
                    }
                }
                conn.Close();
            }

            return types;
        }

        /// <summary>
        /// Název druhu docházky, jak se zobrazuje v přehledech a v nabídce
        /// </summary>
        public override string ToString() {
            return AttendanceTypeName;
        }
    }
}
