/*
 * Writes fixture rows straight through Npgsql into the database named by DPTERMINAL_POSTGRES, with
 * each helper returning the new row's id. Tests then find their own data by that id instead of
 * needing an empty database.
 */
using System;
using System.Threading;
using Npgsql;

namespace DPTerminal.Tests
{
    /// <summary>
    /// Rows that the tests set up for themselves, written straight into the stand-in's PostgreSQL.
    /// </summary>
    internal static class Rows
    {
        /// <summary>
        /// Shared counter; Interlocked keeps addresses distinct when tests run in parallel.
        /// </summary>
        private static int addresses;

        /// <summary>An address that no other test uses.</summary>
        public static string NewIpAddress() => "127.0.1." + Interlocked.Increment(ref addresses);

        public static int Employee(Guid? cardId = null, byte[] fingerPrint = null, bool withDepartment = true)
        {
            // Each call adds its own department and role, with the fixed names that EmployeeTests
            // checks.
            object department = withDepartment ? Insert("INSERT INTO Department (DepartmentCode, DepartmentName) VALUES ('VYR', 'Výroba') RETURNING DepartmentId") : null;
            int role = Insert("INSERT INTO Role (RoleCode, RoleName) VALUES ('OPE', 'Operátor') RETURNING RoleId");
            return Insert("INSERT INTO Employee (ExternalId, FirstName, LastName, DepartmentId, RoleId, FingerPrint, SmartCardId) VALUES ('E1', 'Jan', 'Novák', $1, $2, $3, $4) RETURNING EmployeeId",
                department, role, fingerPrint, cardId);
        }

        /// <summary>
        /// No AttendanceEnd is written, so each record starts open.
        /// </summary>
        public static int Attendance(int employeeId, int attendanceTypeId, DateTime start) =>
            Insert("INSERT INTO Attendance (AttendanceStart, EmployeeId, AttendanceTypeId, Valid) VALUES ($1, $2, $3, true) RETURNING AttendanceId",
                start, employeeId, attendanceTypeId);

        private static int Insert(string sql, params object[] values)
        {
            using var conn = new NpgsqlConnection(Environment.GetEnvironmentVariable("DPTERMINAL_POSTGRES"));
            conn.Open();
            using var cmd = new NpgsqlCommand(sql, conn);
            foreach (object value in values)
                cmd.Parameters.Add(new NpgsqlParameter { Value = value ?? DBNull.Value });
            return (int)cmd.ExecuteScalar();
        }
    }
}
