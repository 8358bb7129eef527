/*
 * Department service contract that also exposes its DAO as a settable property, so an object typed
 * only as IDeptService can have its DAO assigned.
 */
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Dao;

namespace Ixtedex.SalaryPrj.HR.Service
{
	public interface IDeptService
	{
        void CreateDept(Dept dept);

        void UpdateDept(Dept dept);

        void DeleteDept(Dept dept);

        IList GetAllDepts();

        Dept GetDept(int deptID);

        IDeptDao DeptDao
        {
            set;
            get;
        }
    }
}
