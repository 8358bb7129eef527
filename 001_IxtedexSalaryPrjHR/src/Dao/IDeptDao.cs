/*
 * Contract for Dept persistence that DeptService holds through its DeptDao property; GetDept takes
 * the integer identifier.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;

namespace Ixtedex.SalaryPrj.HR.Dao
{	
    /// <summary>
    /// Interface IDeptDao
    /// </summary>
	public interface IDeptDao
	{
		void CreateDept(Dept dept);

        void UpdateDept(Dept dept);

        void DeleteDept(Dept dept);

        IList GetAllDepts();

        Dept GetDept(int deptID);
    }
}
