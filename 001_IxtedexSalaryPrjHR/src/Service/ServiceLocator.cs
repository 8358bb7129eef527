/*
 * Static access to the Dept and Employee services held in Spring's application context, looked up
 * by name on each property read.
 */
using Spring.Context.Support;
using Spring.Context;

namespace Ixtedex.SalaryPrj.HR.Service
{
	public class ServiceLocator
	{
		private static IApplicationContext _ctx;

        /// <summary>
        /// Runs once, before the first use of either property, so the context is loaded on first
        /// access.
        /// </summary>
        static ServiceLocator()
        {
            _ctx = ContextRegistry.GetContext();
        }

        /// <summary>
        /// DeptService
        /// </summary>
        public static IDeptService DeptService
        {
            get 
            {
                // The as cast yields null, not an exception, if the deptService object does not
                // implement IDeptService.
                return _ctx["deptService"] as IDeptService;
            }
        }

        /// <summary>
        /// EmployeeService
        /// </summary>
        public static IEmployeeService EmployeeService
        {
            get 
            {
                return _ctx["employeeService"] as IEmployeeService;
            }
        }
	}

}
