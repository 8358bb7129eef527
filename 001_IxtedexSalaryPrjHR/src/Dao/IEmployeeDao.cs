/*
 * Contract for Employee persistence that EmployeeService holds through its EmployeeDao property;
 * GetAllEmployees returns an untyped IList of Employee objects.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;

namespace Ixtedex.SalaryPrj.HR.Dao
{	
    /// <summary>
    /// Interface IEmployeeDao
    /// </summary>
	public interface IEmployeeDao
	{
		void CreateEmployee(Employee employee);

        void UpdateEmployee(Employee employee);

        void DeleteEmployee(Employee employee);

        IList GetAllEmployees();

        Employee GetEmployee(int employeeID);
    }
}
