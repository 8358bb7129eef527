/*
 * Saves, updates, deletes and reads Employee objects through HibernateTemplate, in the same way as
 * the department DAO, with read-write transaction attributes on the writes only.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Spring.Data.NHibernate.Support;
using Spring.Transaction.Interceptor;

namespace Ixtedex.SalaryPrj.HR.Dao
{	
    /// <summary>
    /// EmployeeDao
    /// </summary>
	public class EmployeeDao : HibernateDaoSupport, IEmployeeDao
	{
        public EmployeeDao()
        {
        }

        #region IEmployeeDao Members

        [Transaction(ReadOnly = false)]
        public void CreateEmployee(Employee employee)
        {
            HibernateTemplate.Save(employee);
        }

        [Transaction(ReadOnly = false)]
        public void UpdateEmployee(Employee employee)
        {
            HibernateTemplate.Update(employee);
        }

        [Transaction(ReadOnly = false)]
        public void DeleteEmployee(Employee employee)
        {
            HibernateTemplate.Delete(employee);
        }
        
        public IList GetAllEmployees()
        {
            // LoadAll returns every Employee row as a non-generic IList, so callers must cast each
            // item.
            return HibernateTemplate.LoadAll(typeof(Employee));
        }
        
        public Employee GetEmployee(int employeeID)
        {
            // An unknown ID yields null, which the helper's update method checks for.
            return (Employee)HibernateTemplate.Get(typeof(Employee), employeeID);
        }

        #endregion
    }
}
