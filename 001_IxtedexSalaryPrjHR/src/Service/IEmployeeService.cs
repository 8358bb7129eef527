/*
 * Employee service contract mirroring the department one: CRUD calls plus a get-and-set
 * EmployeeDao property, so the DAO can be assigned through the interface type alone.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Dao;

namespace Ixtedex.SalaryPrj.HR.Service
{
	public interface IEmployeeService
	{
        void CreateEmployee(Employee employee);

        void UpdateEmployee(Employee employee);

        void DeleteEmployee(Employee employee);

        IList GetAllEmployees();

        Employee GetEmployee(int employeeID);

        IEmployeeDao EmployeeDao
        {
            set;
            get;
        }
    }
}
