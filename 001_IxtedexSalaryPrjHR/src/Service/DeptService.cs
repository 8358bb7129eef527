/*
 * Service layer for departments that forwards each call unchanged to the IDeptDao injected through
 * the DeptDao property, repeating the DAO's read-write transaction attributes on create, update
 * and delete.
 */
using System.Collections;
using Spring.Transaction.Interceptor;

using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Dao;

namespace Ixtedex.SalaryPrj.HR.Service
{
	public class DeptService : IDeptService
	{
	    /// <summary>
	    /// Must be set through the DeptDao property before any other method runs; every method
	    /// dereferences it with no null check, so an unset DAO raises a NullReferenceException.
	    /// </summary>
	    private IDeptDao _deptDao;
	    public IDeptDao DeptDao 
	    {
	        set
	        {
                _deptDao = value;
	        }
            get
            {
                return _deptDao;
            }
	        
	    }

	    public DeptService()
		{
		}		

		#region IDeptService Members

        [Transaction(ReadOnly = false)]
        public void CreateDept(Dept dept)
        {
            _deptDao.CreateDept(dept);
        }

        [Transaction(ReadOnly = false)]
        public void UpdateDept(Dept dept)
        {
            _deptDao.UpdateDept(dept);
        }

        [Transaction( ReadOnly = false )]
        public void DeleteDept(Dept dept)
        {
            _deptDao.DeleteDept(dept);
        }

        public IList GetAllDepts()
        {
            return _deptDao.GetAllDepts();
        }

        public Dept GetDept(int deptID)
        {
            return _deptDao.GetDept(deptID);
        }

	    #endregion
	}
}
