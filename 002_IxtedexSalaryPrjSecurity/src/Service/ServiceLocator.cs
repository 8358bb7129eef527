using Spring.Context;
using Spring.Context.Support;

namespace Ixtedex.SalaryPrj.Security.Service
{
    public class ServiceLocator
    {
        private static IApplicationContext _ctx = ContextRegistry.GetContext();

        public static IApplicationService ApplicationService
        {
            get
            {
                IApplicationService service =
                    _ctx["applicationService"] as IApplicationService;
                return service;
            }
        }

        public static IRoleService RoleService
        {
            get
            {
                IRoleService service =
                    _ctx["roleService"] as IRoleService;
                return service;
            }
        }

        public static IUserService UserService
        {
            get
            {
                IUserService service =
                    _ctx["userService"] as IUserService;
                return service;
            }
        }
    }
}
