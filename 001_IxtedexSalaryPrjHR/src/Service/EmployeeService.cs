/*
 * Service layer for employees that delegates every operation to the IEmployeeDao assigned through
 * the EmployeeDao property. The write methods carry read-write transaction attributes like the
 * DAO's, while the reads pass through without one.
 */
using System.Collections;
using Spring.Transaction.Interceptor;

using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Dao;

namespace Ixtedex.SalaryPrj.HR.Service
{
	public class EmployeeService : IEmployeeService
	{
	    /// <summary>
	    /// Must be assigned before the first call; no method checks it for null, so an unassigned
	    /// DAO surfaces as a NullReferenceException.
	    /// </summary>
	    private IEmployeeDao _employeeDao;
	    public IEmployeeDao EmployeeDao 
	    {
	        set
	        {
                _employeeDao = value;
	        }
            get
            {
                return _employeeDao;
            }
	        
	    }

	    public EmployeeService()
		{
		}		

		#region IEmployeeService Members

        [Transaction(ReadOnly = false)]
        public void CreateEmployee(Employee employee)
        {
            _employeeDao.CreateEmployee(employee);
        }

        [Transaction(ReadOnly = false)]
        public void UpdateEmployee(Employee employee)
        {
            _employeeDao.UpdateEmployee(employee);
        }

        [Transaction( ReadOnly = false )]
        public void DeleteEmployee(Employee employee)
        {
            _employeeDao.DeleteEmployee(employee);
        }

        public IList GetAllEmployees()
        {
            return _employeeDao.GetAllEmployees();
        }

        public Employee GetEmployee(int employeeID)
        {
            return _employeeDao.GetEmployee(employeeID);
        }

	    #endregion
	}
}
