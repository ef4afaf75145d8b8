/*
 * Loads and stores rows of the Terminal table as Terminal objects. Each of the three lookups opens
 * a connection from DBHelper.ConnectionString and runs one SELECT. It copies the columns through
 * DBHelper.ConvertFromDBVal and casts the integer ModeOfOperation column to TerminalMode. Two
 * insert methods add a new row: SaveToDb fills the sync date and note itself, while SaveToDatabase
 * writes the object's own Note and Mode. Neither insert reads back the new TerminalId, so the
 * object's TerminalId is unchanged after saving.
 */
using DPTerminal.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;

namespace DPTerminal.AttendanceSystemBase {
    /// <summary>
    /// Entita terminálu docházkového systému
    /// </summary>
    public class Terminal {
        /// <summary>
        /// Identifikátor terminálu
        /// </summary>
        public int TerminalId { get; set; }
        /// <summary>
        /// IP adresa terminálu
        /// </summary>
        public string IpAddress { get; set; }
        /// <summary>
        /// Datum a čas poslední synchronizace s databází
        /// </summary>
        public DateTime DateOfSync { get; set; }
        /// <summary>
        /// Poznámka k terminálu
        /// </summary>
        public string Note { get; set; }
        /// <summary>
        /// Mód činnosti terminálu
        /// </summary>
        public TerminalMode Mode { get; set; }

        /// <summary>
        /// Members are stored as their integers: Default 0, SmartCard 1, Fingerprint 2, Combination
        /// 3. Reordering or inserting members would change the meaning of rows already in the
        /// database.
        /// </summary>
        public enum TerminalMode {
            Default,
            SmartCard,
            Fingerprint,
            Combination
        }

        /// <summary>
        /// Načte všechny terminály v systému
        /// </summary>
        /// <returns></returns>
        public static List<Terminal> GetTerminals()
        {
            // Starts empty, so an empty table gives an empty list rather than null.
            List<Terminal> terminals = new List<Terminal>();

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Terminal";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // The cast from int does not check the value, so a stored 7 becomes a
                        // TerminalMode outside the four named members instead of raising an error.
                        terminals.Add(new Terminal
                        {
                            TerminalId = DBHelper.ConvertFromDBVal<int>(reader["TerminalId"]),
                            IpAddress = DBHelper.ConvertFromDBVal<string>(reader["IpAddress"]),
                            DateOfSync = DBHelper.ConvertFromDBVal<DateTime>(reader["DateOfSync"]),
                            Note = DBHelper.ConvertFromDBVal<string>(reader["Note"]),
                            Mode = (Terminal.TerminalMode)DBHelper.ConvertFromDBVal<int>(reader["ModeOfOperation"])
                        });
                    }
                }
                conn.Close();
            }

            return terminals;
        }

        /// <summary>
        /// Vratí terminal podle jeho identifikátoru
        /// </summary>
        /// <param name="terminalId">Id terminálu</param>
        /// <returns></returns>
        public static Terminal GetTerminalById(int terminalId)
        {
            // Stays null when no row has the id. If several rows matched, the last one read wins.
            Terminal terminal = null;
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Terminal WHERE TerminalId = @param1";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                command.Parameters.Add("@param1", SqlDbType.Int).Value = terminalId;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        terminal = new Terminal
                        {
                            TerminalId = DBHelper.ConvertFromDBVal<int>(reader["TerminalId"]),
                            IpAddress = DBHelper.ConvertFromDBVal<string>(reader["IPAddress"]),
                            DateOfSync = DBHelper.ConvertFromDBVal<DateTime>(reader["DateOfSync"]),
                            Note = DBHelper.ConvertFromDBVal<string>(reader["Note"]),
                            Mode = (Terminal.TerminalMode)DBHelper.ConvertFromDBVal<int>(reader["ModeOfOperation"])
                        };
                    }
                }
                conn.Close();
            }

            return terminal;
        }

        internal void SaveToDb()
        {
            // ModeOfOperation is the literal 1 in the SQL text, which is SmartCard's integer,
            // whatever Mode holds on this object.
            string query = @"INSERT INTO TERMINAL (IPAddress, DateOfSync, Note, ModeOfOperation) VALUES (@param1, @param2, @param3, 1)";
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);

                // Sized at 15 characters, the length of the longest dotted IPv4 address.
                cmd.Parameters.Add("@param1", SqlDbType.NVarChar, 15).Value = IpAddress;
                // Stores only today's date, because .Date drops the time part.
                cmd.Parameters.Add("@param2", SqlDbType.Date, 60).Value = DateTime.Now.Date;
                // The note combines a fixed Czech phrase with the current date and time in the
                // current culture's short formats, so its exact text depends on the machine's
                // locale.
                cmd.Parameters.Add("@param3", SqlDbType.NVarChar, 1000).Value = "Vytvořeno automaticky dne " + DateTime.Now.ToShortDateString() + " v " + DateTime.Now.ToShortTimeString();
                cmd.Parameters.Add("@param4", SqlDbType.Int).Value = (int)TerminalMode.SmartCard;
                cmd.CommandType = CommandType.Text;
                
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns the terminal whose stored IpAddress text equals the argument, or null when there
        /// is none. With duplicates, the last row read wins. Because the match is on text, two
        /// different spellings of the same address do not match.
        /// </summary>
        internal static Terminal GetTerminalByIpAddress(string ipAddress)
        {
            Terminal terminal = null;
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Terminal WHERE IpAddress = @param1";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                // Uses the same 15-character limit as the inserts.
                command.Parameters.Add("@param1", SqlDbType.NVarChar, 15).Value = ipAddress;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        terminal = new Terminal
                        {
                            TerminalId = DBHelper.ConvertFromDBVal<int>(reader["TerminalId"]),
                            IpAddress = DBHelper.ConvertFromDBVal<string>(reader["IpAddress"]),
                            DateOfSync = DBHelper.ConvertFromDBVal<DateTime>(reader["DateOfSync"]),
                            Note = DBHelper.ConvertFromDBVal<string>(reader["Note"]),
                            Mode = (Terminal.TerminalMode)DBHelper.ConvertFromDBVal<int>(reader["ModeOfOperation"])
                        };
                    }
                }
                conn.Close();
            }

            return terminal;
        }

        /// <summary>
        /// Unlike SaveToDb, this leaves DateOfSync out of the INSERT and writes the object's own
        /// Note and Mode, so both should be set before calling.
        /// </summary>
        internal void SaveToDatabase()
        {
            string query = @"INSERT INTO TERMINAL (IPAddress, Note, ModeOfOperation) VALUES (@param1, @param2, @param3)";
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                conn.Open();
                SqlCommand cmd = new SqlCommand(query, conn);

                cmd.Parameters.Add("@param1", SqlDbType.NVarChar, 15).Value = IpAddress;
                cmd.Parameters.Add("@param2", SqlDbType.NVarChar, 1000).Value = Note;
                // Mode is stored as its integer, so for example Fingerprint writes 2.
                cmd.Parameters.Add("@param3", SqlDbType.Int).Value = (int)Mode;
                cmd.CommandType = CommandType.Text;
                
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Formats the text as the id in parentheses, then the note, then the IP address in
        /// parentheses.
        /// </summary>
        public override string ToString() {
            return "(" + TerminalId + ") " + Note + " (" + IpAddress + ")"; 
        }
    }
}
