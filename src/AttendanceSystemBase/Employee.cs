/*
 * Maps rows of the Employee table, joined with their Department and Role rows, onto Employee
 * objects and writes smart-card fields back to the table. Each static lookup opens its own
 * SqlConnection from DBHelper.ConnectionString and runs one SELECT. It then builds objects field
 * by field through DBHelper.ConvertFromDBVal. The instance update methods save the object's
 * current key and card values under its EmployeeId. Calls share no state beyond the connection
 * string, so callers must set SmartCardAdminKey, SmartCardId and EmployeeId before calling an
 * update method.
 */
using DPTerminal.Database;
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SqlClient;
using System.Runtime.InteropServices.WindowsRuntime;

namespace DPTerminal.AttendanceSystemBase
{
    /// <summary>
    /// Entity zaměstnance
    /// </summary>
    public class Employee
    {
        /// <summary>
        /// Identifikátor zaměstnance
        /// </summary>
        public int EmployeeId { get; set; }

        /// <summary>
        /// Identifikátor ve firemním systému ERP
        /// </summary>
        public string ExternalId { get; set; }

        /// <summary>
        /// Křestní jméno zaměstnance
        /// </summary>
        public string FirstName { get; set; }

        /// <summary>
        /// Příjmeí zaměstnance
        /// </summary>
        public string LastName { get; set; }

        /// <summary>
        /// Otisk prstu zaměstnance
        /// </summary>
        public byte[] FingerPrint { get; set; }

        /// <summary>
        /// Prac. kód RFID čipu zaměstnance
        /// </summary>
        public Guid SmartCardId { get; set; }

        /// <summary>
        /// Klíč k RFID čipu zaměstnance
        /// </summary>
        public byte[] SmartCardAdminKey { get; set; }

        /// <summary>
        /// Department and Role are filled from the joined columns of the same row in each lookup,
        /// so every employee gets its own new Department and Role objects rather than shared
        /// instances.
        /// </summary>
        public Department Department { get; set; }
        public Role Role { get; set; }

        /// <summary>
        /// Vrací seznam všech zaměstnanců v databázi
        /// </summary>
        /// <returns></returns>
        public static List<Employee> GetEmployees()
        {
            // Starts empty, so an empty table or a join that matches nothing yields an empty list,
            // not null.
            List<Employee> employees = new List<Employee>();

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                // The inner joins return only employees whose DepartmentId and RoleId both match a
                // row, so an employee missing either is left out of the result.
                string query = @"SELECT * FROM Employee e JOIN Department d ON e.DepartmentId = d.DepartmentId JOIN Role r ON r.RoleId = e.RoleId";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };

                // The connection is opened only after the command is built, and the reader below
                // needs it open.
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        // This list query does not read FingerPrint, so it stays null on every
                        // returned employee. Only GetEmployeeById loads it.
                        employees.Add(new Employee
                        {
                            EmployeeId = DBHelper.ConvertFromDBVal<int>(reader["EmployeeId"]),
                            ExternalId = DBHelper.ConvertFromDBVal<string>(reader["ExternalId"]),
                            FirstName = DBHelper.ConvertFromDBVal<string>(reader["FirstName"]),
                            LastName = DBHelper.ConvertFromDBVal<string>(reader["LastName"]),
                            Department = new Department {
                                DepartmentId = DBHelper.ConvertFromDBVal<int>(reader["DepartmentId"]),
                                DepartmentCode = DBHelper.ConvertFromDBVal<string>(reader["DepartmentCode"]),
                                DepartmentName = DBHelper.ConvertFromDBVal<string>(reader["DepartmentName"])
                            },
                            Role = new Role
                            {
                                RoleId = DBHelper.ConvertFromDBVal<int>(reader["RoleId"]),
                                RoleCode = DBHelper.ConvertFromDBVal<string>(reader["RoleCode"]),
                                RoleName = DBHelper.ConvertFromDBVal<string>(reader["RoleName"])
                            },
                            SmartCardId = DBHelper.ConvertFromDBVal<Guid>(reader["SmartCardId"]),
                            SmartCardAdminKey = DBHelper.ConvertFromDBVal<byte[]>(reader["SmartCardAdminKey"])
                        });
                    }
                }
                conn.Close();
            }

            return employees;
        }

        /// <summary>
        /// Aktualizuje admin klíč
        /// </summary>
        internal void UpdateAdminKey()
        {
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                // Only the key column changes and SmartCardId keeps its stored value. If no row
                // has this EmployeeId, nothing is updated and this method raises no error, because
                // the affected-row count from ExecuteNonQuery is ignored.
                string query = @"UPDATE Employee SET SmartCardAdminKey = @param1 WHERE EmployeeId = @param2";

                SqlCommand cmd = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                // The key is sent as a Binary parameter of size 24, the same declaration that
                // UpdateAdminKeyAndGuid uses.
                cmd.Parameters.Add("@param1", SqlDbType.Binary, 24).Value = SmartCardAdminKey;
                cmd.Parameters.Add("@param2", SqlDbType.Int).Value = EmployeeId;
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Returns null when no row matches. It is the only lookup here that also loads
        /// FingerPrint.
        /// </summary>
        public static Employee GetEmployeeById(int employeeId)
        {
            Employee employee = null;

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Employee e JOIN Department d ON e.DepartmentId = d.DepartmentId JOIN Role r ON r.RoleId = e.RoleId WHERE EmployeeId = @param1";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                command.Parameters.Add("@param1", SqlDbType.Int).Value = employeeId;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    // Each read overwrites employee, so if several rows matched, the last one read
                    // would be returned.
                    while (reader.Read())
                    {
                        employee = new Employee
                        {
                            EmployeeId = DBHelper.ConvertFromDBVal<int>(reader["EmployeeId"]),
                            ExternalId = DBHelper.ConvertFromDBVal<string>(reader["ExternalId"]),
                            FirstName = DBHelper.ConvertFromDBVal<string>(reader["FirstName"]),
                            LastName = DBHelper.ConvertFromDBVal<string>(reader["LastName"]),
                            Department = new Department
                            {
                                DepartmentId = DBHelper.ConvertFromDBVal<int>(reader["DepartmentId"]),
                                DepartmentCode = DBHelper.ConvertFromDBVal<string>(reader["DepartmentCode"]),
                                DepartmentName = DBHelper.ConvertFromDBVal<string>(reader["DepartmentName"])
                            },
                            Role = new Role
                            {
                                RoleId = DBHelper.ConvertFromDBVal<int>(reader["RoleId"]),
                                RoleCode = DBHelper.ConvertFromDBVal<string>(reader["RoleCode"]),
                                RoleName = DBHelper.ConvertFromDBVal<string>(reader["RoleName"])
                            },
                            SmartCardId = DBHelper.ConvertFromDBVal<Guid>(reader["SmartCardId"]),
                            SmartCardAdminKey = DBHelper.ConvertFromDBVal<byte[]>(reader["SmartCardAdminKey"]),
                            FingerPrint = DBHelper.ConvertFromDBVal<byte[]>(reader["FingerPrint"])
                        };
                    }
                }
                conn.Close();
            }

            return employee;
        }

        /// <summary>
        /// Produces text such as "(7) FirstName LastName": the id in parentheses, then both names
        /// separated by spaces. A null name is concatenated as empty text.
        /// </summary>
        public override string ToString()
        {
            return "(" + EmployeeId + ") " + FirstName + " " + LastName;
        }

        /// <summary>
        /// Finds the employee bound to a card GUID and returns null for an unknown card. If the
        /// GUID were stored on several employees, the last row read wins. FingerPrint stays null
        /// here.
        /// </summary>
        public static Employee GetEmployeeByCardId(Guid cardId)
        {
            Employee employee = null;

            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"SELECT * FROM Employee e JOIN Department d ON e.DepartmentId = d.DepartmentId JOIN Role r ON r.RoleId = e.RoleId WHERE SmartCardId = @param1";
                SqlCommand command = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                // Sent as UniqueIdentifier so the WHERE clause compares a GUID with a GUID.
                command.Parameters.Add("@param1", SqlDbType.UniqueIdentifier).Value = cardId;
                conn.Open();
                using (SqlDataReader reader = command.ExecuteReader())
                {
                    while (reader.Read())
                    {
                        employee = new Employee
                        {
                            EmployeeId = DBHelper.ConvertFromDBVal<int>(reader["EmployeeId"]),
                            ExternalId = DBHelper.ConvertFromDBVal<string>(reader["ExternalId"]),
                            FirstName = DBHelper.ConvertFromDBVal<string>(reader["FirstName"]),
                            LastName = DBHelper.ConvertFromDBVal<string>(reader["LastName"]),
                            Department = new Department
                            {
                                DepartmentId = DBHelper.ConvertFromDBVal<int>(reader["DepartmentId"]),
                                DepartmentCode = DBHelper.ConvertFromDBVal<string>(reader["DepartmentCode"]),
                                DepartmentName = DBHelper.ConvertFromDBVal<string>(reader["DepartmentName"])
                            },
                            Role = new Role
                            {
                                RoleId = DBHelper.ConvertFromDBVal<int>(reader["RoleId"]),
                                RoleCode = DBHelper.ConvertFromDBVal<string>(reader["RoleCode"]),
                                RoleName = DBHelper.ConvertFromDBVal<string>(reader["RoleName"])
                            },
                            SmartCardId = DBHelper.ConvertFromDBVal<Guid>(reader["SmartCardId"]),
                            SmartCardAdminKey = DBHelper.ConvertFromDBVal<byte[]>(reader["SmartCardAdminKey"])
                        };
                    }
                }
                conn.Close();
            }

            return employee;
        }

        /// <summary>
        /// Writes the admin key and the card GUID in a single UPDATE statement, so both columns
        /// change together for the row with this EmployeeId.
        /// </summary>
        internal void UpdateAdminKeyAndGuid()
        {
            using (SqlConnection conn = new SqlConnection(DBHelper.ConnectionString))
            {
                string query = @"UPDATE Employee SET SmartCardAdminKey = @param1, SmartCardId = @param2 WHERE EmployeeId = @param3";

                SqlCommand cmd = new SqlCommand(query, conn)
                {
                    CommandType = CommandType.Text
                };
                // Uses the same 24-byte Binary declaration as UpdateAdminKey.
                cmd.Parameters.Add("@param1", SqlDbType.Binary, 24).Value = SmartCardAdminKey;
                cmd.Parameters.Add("@param2", SqlDbType.UniqueIdentifier).Value = SmartCardId;
                cmd.Parameters.Add("@param3", SqlDbType.Int).Value = EmployeeId;
                conn.Open();
                cmd.ExecuteNonQuery();
                conn.Close();
            }
        }

        /// <summary>
        /// Wraps the key bytes as a Windows Runtime IBuffer through the AsBuffer extension from
        /// System.Runtime.InteropServices.WindowsRuntime. SmartCardAdminKey must be set first,
        /// because AsBuffer is called on it directly.
        /// </summary>
        internal Windows.Storage.Streams.IBuffer SmartCardAdminKeyToBuffer()
        {
            return SmartCardAdminKey.AsBuffer();
        }
    }
}
