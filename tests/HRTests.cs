/*
 * Tests each HR operation of HRHelper against the real database: create, update and delete for
 * departments and for employees. Every test makes its own rows under fresh random codes and finds
 * them again by code, so rows from other tests or earlier runs do not get in the way. The assembly
 * attribute turns off parallel runs for all test classes in this assembly, since they share one
 * database.
 */
using System;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Helper;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The HR jobs through HRHelper, against the database.
    /// </summary>
    public class HRTests
    {
        private static string NewCode()
        {
            // An "N" GUID is 32 hex digits with no dashes; the first 12 give a code such as
            // "3f2a9c0b7d1e".
            return Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Scans every department for the code; returns null when none has it, which tests use to
        /// assert deletion.
        /// </summary>
        internal static Dept FindDept(string code)
        {
            foreach (Dept dept in HRHelper.GetAllDepts())
                if (dept.Code == code) return dept;
            return null;
        }

        internal static Employee FindEmployee(string code)
        {
            foreach (Employee e in HRHelper.GetAllEmployees())
                if (e.Code == code) return e;
            return null;
        }

        /// <summary>
        /// The test passes a code but no ID, and checks that the database generates an ID above
        /// zero.
        /// </summary>
        [Fact]
        public void CreateDeptGetsGeneratedIdAndIsListed()
        {
            string code = NewCode();
            HRHelper.CreateDept(code, "Sales");

            Dept dept = FindDept(code);
            Assert.NotNull(dept);
            Assert.True(dept.ID > 0);
            Assert.Equal("Sales", dept.Name);
        }

        [Fact]
        public void UpdateDeptChangesCodeAndName()
        {
            string code = NewCode();
            HRHelper.CreateDept(code, "Old");
            int id = FindDept(code).ID;

            string newCode = NewCode();
            HRHelper.UpdateDept(id, newCode, "New");

            // The old code is gone and the same ID now carries the new code, so the update changed
            // the row in place and added none.
            Assert.Null(FindDept(code));
            Dept dept = FindDept(newCode);
            Assert.Equal(id, dept.ID);
            Assert.Equal("New", dept.Name);
        }

        [Fact]
        public void DeleteDeptRemovesIt()
        {
            string code = NewCode();
            HRHelper.CreateDept(code, "Gone");

            HRHelper.DeleteDept(FindDept(code).ID);

            Assert.Null(FindDept(code));
        }

        /// <summary>
        /// Creating an employee by department ID must also fill DeptName from that department when
        /// the employee is read back.
        /// </summary>
        [Fact]
        public void CreateEmployeeReadsDeptIdAndName()
        {
            string deptCode = NewCode();
            HRHelper.CreateDept(deptCode, "Finance");
            Dept dept = FindDept(deptCode);

            string code = NewCode();
            HRHelper.CreateEmployee(code, "Alice", dept.ID);

            Employee e = FindEmployee(code);
            Assert.True(e.ID > 0);
            Assert.Equal("Alice", e.Name);
            Assert.Equal(dept.ID, e.DeptID);
            Assert.Equal("Finance", e.DeptName);
        }

        [Fact]
        public void CreateEmployeeWithUnknownDeptIsSavedWithoutDept()
        {
            string code = NewCode();
            // int.MaxValue is taken as an ID no department has.
            HRHelper.CreateEmployee(code, "Nobody", int.MaxValue);

            Employee e = FindEmployee(code);
            Assert.NotNull(e);
            // An employee without a department reads back with DeptID -1 and an empty DeptName.
            Assert.Equal(-1, e.DeptID);
            Assert.Equal(string.Empty, e.DeptName);
        }

        [Fact]
        public void UpdateEmployeeChangesCodeNameAndDept()
        {
            // Two departments, so the update below can move the employee from one to the other.
            string first = NewCode(), second = NewCode();
            HRHelper.CreateDept(first, "First");
            HRHelper.CreateDept(second, "Second");
            string code = NewCode();
            HRHelper.CreateEmployee(code, "Bob", FindDept(first).ID);
            int id = FindEmployee(code).ID;

            string newCode = NewCode();
            HRHelper.UpdateEmployee(id, newCode, "Robert", FindDept(second).ID);

            Employee e = FindEmployee(newCode);
            Assert.Equal(id, e.ID);
            Assert.Equal("Robert", e.Name);
            Assert.Equal(FindDept(second).ID, e.DeptID);
            Assert.Equal("Second", e.DeptName);
        }

        [Fact]
        public void DeleteEmployeeRemovesIt()
        {
            string code = NewCode();
            // The employee is made with department ID -1, the same value that an employee without
            // a department reads back with.
            HRHelper.CreateEmployee(code, "Carol", -1);

            HRHelper.DeleteEmployee(FindEmployee(code).ID);

            Assert.Null(FindEmployee(code));
        }
    }
}
