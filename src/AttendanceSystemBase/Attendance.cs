using DPTerminal.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DPTerminal.AttendanceSystemBase {
    /// <summary>
    /// Entita záznamu docházky nebo nepřítomnosti
    /// </summary>
    public class Attendance {
        /// <summary>
        /// Identifikátor záznamu
        /// </summary>
        public int AttendanceId { get; set; }
        /// <summary>
        /// Datum a čas příchodu (u nepřítomnosti její první den)
        /// </summary>
        public DateTime AttendanceStart { get; set; }
        /// <summary>
        /// Datum a čas odchodu (u nepřítomnosti její poslední den), null dokud není zaznamenán
        /// </summary>
        public DateTime? AttendanceEnd { get; set; }
        /// <summary>
        /// Datum a čas odchodu na pauzu
        /// </summary>
        public DateTime? BreakStart { get; set; }
        /// <summary>
        /// Datum a čas příchodu z pauzy
        /// </summary>
        public DateTime? BreakEnd { get; set; }
        /// <summary>
        /// Poznámka k záznamu
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// Zaměstnanec, jehož je záznam
        /// </summary>
        public Employee Employee { get; set; }
        /// <summary>
        /// Terminál, na kterém byl záznam pořízen
        /// </summary>
        public Terminal Terminal { get; set; }
        /// <summary>
        /// Druh docházky; čtecí metody jej plní ze spojené tabulky AttendanceType
        /// </summary>
        public AttendanceType AttendanceType { get; set; }

        /// <summary>
        /// Vrací docházku zaměstnance bez nepřítomností, nejnovější příchod první
        /// </summary>
        /// <param name="employeeId">Id zaměstnance</param>
        /// <returns></returns>
        public static List<Attendance> GetAttendancesForEmployee(int employeeId)
        {
            return GetRecordsForEmployee(employeeId, false);
        }

        /// <summary>
        /// Vrací nepřítomnosti zaměstnance, nejnovější první
        /// </summary>
        /// <param name="employeeId">Id zaměstnance</param>
        /// <returns></returns>
        public static List<Attendance> GetAbsencesForEmployee(int employeeId)
        {
            return GetRecordsForEmployee(employeeId, true);
        }

        /// <summary>
        /// Záznamy zaměstnance, jejichž druh docházky má příznak Absence rovný absence, seřazené
        /// od nejnovějšího AttendanceStart. Employee a Terminal se nenačítají.
        /// </summary>
        private static List<Attendance> GetRecordsForEmployee(int employeeId, bool absence)
        {
            List<Attendance> attendances = new List<Attendance>();

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Attendance a JOIN AttendanceType t ON a.AttendanceTypeId = t.AttendanceTypeId WHERE a.EmployeeId = @param1 AND t.Absence = @param2 ORDER BY a.AttendanceStart DESC";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                command.Parameters.Add("@param1", SqlDbType.Int).Value = employeeId;
                command.Parameters.Add("@param2", SqlDbType.Bit).Value = absence;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        attendances.Add(new Attendance
                        {
                            AttendanceId = DBHelper.ConvertFromDBVal<int>(reader["AttendanceId"]),
                            AttendanceStart = DBHelper.ConvertFromDBVal<DateTime>(reader["AttendanceStart"]),
                            AttendanceEnd = DBHelper.ConvertFromDBVal<DateTime?>(reader["AttendanceEnd"]),
                            BreakStart = DBHelper.ConvertFromDBVal<DateTime?>(reader["BreakStart"]),
                            BreakEnd = DBHelper.ConvertFromDBVal<DateTime?>(reader["BreakEnd"]),
                            Note = DBHelper.ConvertFromDBVal<string>(reader["Note"]),
                            AttendanceType = new AttendanceType
                            {
                                AttendanceTypeId = DBHelper.ConvertFromDBVal<int>(reader["AttendanceTypeId"]),
                                AttendanceTypeName = DBHelper.ConvertFromDBVal<string>(reader["AttendanceTypeName"])
                            }
                        });
                    }
                }
                conn.Close();
            }

            return attendances;
        }

        /// <summary>
        /// Uloží AttendanceEnd tohoto záznamu podle AttendanceId (zapomenutý odchod)
        /// </summary>
        internal void UpdateAttendanceEnd()
        {
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"UPDATE Attendance SET AttendanceEnd = @param1 WHERE AttendanceId = @param2";

                SqlCommand cmd = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                cmd.Parameters.Add("@param1", SqlDbType.DateTime).Value = AttendanceEnd;
                cmd.Parameters.Add("@param2", SqlDbType.Int).Value = AttendanceId;
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }
    }
}
