/*
 * Checks the attendance queries against rows that Rows writes: the split between work and absence,
 * newest-first order, the per-employee filter, the list of absence types, and storing a forgotten
 * departure, which is read back through the same query.
 */
using System;
using System.Linq;
using DPTerminal.AttendanceSystemBase;
using Xunit;

namespace DPTerminal.Tests
{
    public class AttendanceTests
    {
        /// <summary>
        /// Ids of attendance types that the database already holds; the tests expect them to be
        /// named Práce and Dovolená.
        /// </summary>
        private const int Work = 1, Vacation = 2;

        [Fact]
        public void AttendancesAreNewestFirstWithoutAbsencesOrOtherEmployees()
        {
            int employeeId = Rows.Employee(), otherId = Rows.Employee();
            int older = Rows.Attendance(employeeId, Work, new DateTime(2026, 5, 4, 7, 0, 0));
            int newer = Rows.Attendance(employeeId, Work, new DateTime(2026, 5, 5, 7, 0, 0));
            int absence = Rows.Attendance(employeeId, Vacation, new DateTime(2026, 5, 6, 0, 0, 0));
            // A later record of another employee, which must not appear.
            Rows.Attendance(otherId, Work, new DateTime(2026, 5, 7, 7, 0, 0));

            var attendances = Attendance.GetAttendancesForEmployee(employeeId);
            Assert.Equal(new[] { newer, older }, attendances.Select(a => a.AttendanceId));
            Assert.Equal(new DateTime(2026, 5, 5, 7, 0, 0), attendances[0].AttendanceStart);
            // Rows.Attendance writes no end, so the record stays open.
            Assert.Null(attendances[0].AttendanceEnd);
            Assert.Equal("Práce", attendances[0].AttendanceType.ToString());

            var absences = Attendance.GetAbsencesForEmployee(employeeId);
            Assert.Equal(new[] { absence }, absences.Select(a => a.AttendanceId));
            Assert.Equal("Dovolená", absences[0].AttendanceType.ToString());
        }

        [Fact]
        public void AbsenceTypesAreOnlyTheAbsences()
        {
            // Exactly these three absence types, in id order, are expected.
            Assert.Equal(new[] { "Dovolená", "Nemoc", "Lékař" }, AttendanceType.GetAbsenceTypes().Select(t => t.AttendanceTypeName));
        }

        [Fact]
        public void ForgottenDepartureIsStored()
        {
            int employeeId = Rows.Employee();
            Rows.Attendance(employeeId, Work, new DateTime(2026, 5, 4, 7, 0, 0));
            // The employee's only record is the open one just written.
            Attendance open = Attendance.GetAttendancesForEmployee(employeeId)[0];

            open.AttendanceEnd = new DateTime(2026, 5, 4, 15, 30, 0);
            open.UpdateAttendanceEnd();

            Assert.Equal(new DateTime(2026, 5, 4, 15, 30, 0), Attendance.GetAttendancesForEmployee(employeeId)[0].AttendanceEnd);
        }
    }
}
