/*
 * Persists and reads Dept rows through Spring's HibernateTemplate, which HibernateDaoSupport
 * provides. The three write methods carry read-write transaction attributes, while the two reads
 * declare none.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Spring.Data.NHibernate.Support;
using Spring.Transaction.Interceptor;

namespace Ixtedex.SalaryPrj.HR.Dao
{	
    /// <summary>
    /// DeptDao
    /// </summary>
	public class DeptDao : HibernateDaoSupport, IDeptDao
	{
        public DeptDao()
        {
        }

        #region IDeptDao Members

        [Transaction (ReadOnly = false)]
        public void CreateDept(Dept dept)
        {
            HibernateTemplate.Save(dept);
        }

        [Transaction (ReadOnly = false)]
        public void UpdateDept(Dept dept)
        {
            HibernateTemplate.Update(dept);
        }

        [Transaction (ReadOnly = false)]
        public void DeleteDept(Dept dept)
        {
            HibernateTemplate.Delete(dept);
        }
        
        public IList GetAllDepts()
        {
            return HibernateTemplate.LoadAll(typeof(Dept));
        }

        public Dept GetDept(int deptID)
        {
            // Get returns null rather than throwing when no Dept has that ID, and the cast passes
            // the null through.
            return (Dept)HibernateTemplate.Get(typeof(Dept), deptID);
        }

        #endregion
    }
}
