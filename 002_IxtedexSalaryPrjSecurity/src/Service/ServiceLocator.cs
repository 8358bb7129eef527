/*
 * Looks up the application, role and user services by name in the Spring application context,
 * which is fetched once and shared by every property; each access repeats the lookup.
 */
using Spring.Context;
using Spring.Context.Support;

namespace Ixtedex.SalaryPrj.Security.Service
{
    public class ServiceLocator
    {
        /// <summary>
        /// This runs on first use of the class, so an error while building the context surfaces
        /// then as a TypeInitializationException.
        /// </summary>
        private static IApplicationContext _ctx = ContextRegistry.GetContext();

        public static IApplicationService ApplicationService
        {
            get
            {
                // The `as` cast gives null instead of throwing when the named object does not
                // implement the interface.
                return _ctx["applicationService"] as IApplicationService;
            }
        }

        public static IRoleService RoleService
        {
            get
            {
                return _ctx["roleService"] as IRoleService;
            }
        }

        public static IUserService UserService
        {
            get
            {
                return _ctx["userService"] as IUserService;
            }
        }
    }
}
