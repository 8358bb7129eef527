/*
 * Static entry points that build domain objects from plain values and pass them to the Dept and
 * Employee services, fetched from ServiceLocator on each call. Updates and deletes first load the
 * entity by ID, then change it or pass that same object back to the service, so the load and the
 * write are separate service calls. Each method catches any exception and rethrows it to its
 * caller.
 */
using System;
using System.Collections;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Service;


namespace Ixtedex.SalaryPrj.HR.Helper
{

	public class HRHelper
	{
        #region Dept

        /// <summary>
        /// The new Dept keeps its constructor ID of -1; assigning the stored ID is left to the
        /// service's save.
        /// </summary>
        public static void CreateDept(string code, string name)
        {
            try
            {
                Dept dept = new Dept();
                dept.Code = code;
                dept.Name = name;

                ServiceLocator.DeptService.CreateDept(dept);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void UpdateDept(int id, string code, string name)
        {
            try
            {
                // Loaded outside the update's transaction; GetDept returns null for an unknown ID.
                Dept dept = ServiceLocator.DeptService.GetDept(id) ;
                // Rejecting an unknown ID here keeps a null Dept from reaching UpdateDept.
                if (dept == null)
                {
                    throw new ArgumentException("No department with ID " + id + ".", "id");
                }
                dept.Code = code;
                dept.Name = name;

                ServiceLocator.DeptService.UpdateDept(dept);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void DeleteDept(int id)
        {
            try
            {
                // The Dept is loaded first because the service deletes by object, not by ID.
                Dept dept = ServiceLocator.DeptService.GetDept(id);
                ServiceLocator.DeptService.DeleteDept(dept);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static IList GetAllDepts()
        {
            IList result;
            try
            {
                result = ServiceLocator.DeptService.GetAllDepts();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        #endregion

        #region Employee

        public static void CreateEmployee(string code, string name, int deptID)
        {
            try
            {
                Employee e = new Employee();
                e.Code = code;
                e.Name = name;
                // An unknown deptID leaves Dept null rather than failing, so the employee then
                // reports DeptID -1 and an empty DeptName.
                e.Dept = ServiceLocator.DeptService.GetDept(deptID);

                ServiceLocator.EmployeeService.CreateEmployee(e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static void UpdateEmployee(int id, string code, string name, int deptID)
        {
            try
            {
                Employee e = ServiceLocator.EmployeeService.GetEmployee(id);
                if (e == null)
                {
                    throw new ArgumentException("No employee with ID " + id + ".", "id");
                }
                e.Code = code;
                e.Name = name;
                // Passing a different deptID moves the employee to that Dept; the reference is
                // replaced, and the old Dept's fields are not touched.
                e.Dept = ServiceLocator.DeptService.GetDept(deptID);

                ServiceLocator.EmployeeService.UpdateEmployee(e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }
        public static void DeleteEmployee(int id)
        {
            try
            {
                // Loaded by ID first because the service deletes by object.
                Employee e = ServiceLocator.EmployeeService.GetEmployee(id);
                ServiceLocator.EmployeeService.DeleteEmployee(e);
            }
            catch (Exception ex)
            {
                throw ex;
            }
        }

        public static IList GetAllEmployees()
        {
            IList result;
            try
            {
                result = ServiceLocator.EmployeeService.GetAllEmployees();
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return result;
        }

        #endregion
	}
}
