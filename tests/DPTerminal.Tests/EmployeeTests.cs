/*
 * Checks how Employee loads employees: by card id with department and role, by id, and as
 * fingerprint candidates. It also checks how the smart card key and card id are stored, and how
 * DBHelper maps a database NULL.
 */
using System;
using System.Linq;
using DPTerminal.AttendanceSystemBase;
using DPTerminal.Database;
using Xunit;

namespace DPTerminal.Tests
{
    public class EmployeeTests
    {
        [Fact]
        public void CardLoginFindsTheEmployeeWithDepartmentAndRole()
        {
            Guid cardId = Guid.NewGuid();
            int employeeId = Rows.Employee(cardId);

            Employee employee = Employee.GetEmployeeByCardId(cardId);

            Assert.Equal(employeeId, employee.EmployeeId);
            Assert.Equal("Novák", employee.LastName);
            Assert.Equal("Výroba", employee.Department.DepartmentName);
            Assert.Equal("OPE", employee.Role.RoleCode);
            // Before provisioning the key is null, and an unknown card yields null.
            Assert.Null(employee.SmartCardAdminKey);
            Assert.Null(Employee.GetEmployeeByCardId(Guid.NewGuid()));
        }

        [Fact]
        public void ProvisioningStoresTheKeyUnderTheNewCardId()
        {
            Employee employee = Employee.GetEmployeeById(Rows.Employee());
            // A 24-byte key holding 1 to 24; the second write uses a different key so that the
            // update shows.
            employee.SmartCardAdminKey = Enumerable.Range(1, 24).Select(i => (byte)i).ToArray();
            employee.SmartCardId = Guid.NewGuid();

            // The key must be found under the new card id, so both are stored together.
            employee.UpdateAdminKeyAndGuid();
            Assert.Equal(employee.SmartCardAdminKey, Employee.GetEmployeeByCardId(employee.SmartCardId).SmartCardAdminKey);

            employee.SmartCardAdminKey = Enumerable.Repeat((byte)7, 24).ToArray();
            // Changes only the key; the card id it is read back by stays the same.
            employee.UpdateAdminKey();
            Assert.Equal(employee.SmartCardAdminKey, Employee.GetEmployeeByCardId(employee.SmartCardId).SmartCardAdminKey);
        }

        [Fact]
        public void FingerprintCandidatesComeWithDepartmentAndTheirTemplates()
        {
            byte[] template = { 1, 2, 3, 4 };
            int withDepartment = Rows.Employee(fingerPrint: template);
            int withoutDepartment = Rows.Employee(fingerPrint: template, withDepartment: false);

            var employees = Employee.GetEmployees();

            Assert.Contains(employees, e => e.EmployeeId == withDepartment);
            // An employee without a department is left out of GetEmployees even with a
            // fingerprint.
            Assert.DoesNotContain(employees, e => e.EmployeeId == withoutDepartment);
            Assert.Equal(template, Employee.GetEmployeeById(withDepartment).FingerPrint);
            // An id that no row has returns null.
            Assert.Null(Employee.GetEmployeeById(-1));
        }

        [Fact]
        public void MissingValueConvertsToTheDefault()
        {
            Assert.Equal(0, DBHelper.ConvertFromDBVal<int>(DBNull.Value));
        }
    }
}
