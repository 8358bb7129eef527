using System.Collections;
using Ixtedex.SalaryPrj.Security.Dao;
using Ixtedex.SalaryPrj.Security.DomainModel;
using Spring.Transaction.Interceptor;

namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// Role operations scoped to one application. Methods report outcomes as int status codes
    /// rather than throwing: 0 success, 1 unknown user, 2 unknown role, 4 role still has users, 5
    /// role already exists.
    /// </summary>
    public class RoleService : IRoleService
    {
        /// <summary>
        /// Both DAOs are assigned through the properties below and must be set before any method
        /// runs, since every method uses them without a null check.
        /// </summary>
        private IRoleDao _roleDao;
        private IUserDao _userDao;

        /// <summary>
        /// Gets or sets the role dao.
        /// </summary>
        /// <value>The role dao.</value>
        public IRoleDao RoleDao
        {
            get { return _roleDao; }
            set { _roleDao = value; }
        }

        /// <summary>
        /// Gets or sets the user dao.
        /// </summary>
        /// <value>The user dao.</value>
        public IUserDao UserDao
        {
            get { return _userDao; }
            set { _userDao = value; }
        }

        /// <summary>
        /// Creates the role.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>the status code</returns>
        [Transaction(ReadOnly = false)]
        public int CreateRole(string applicationName, string roleName)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            // The existence check runs inside the same read-write transaction as the insert. A
            // duplicate name returns 5 and creates nothing.
            if (RoleExists(applicationName, roleName))
            {//already exist
                return 5;
            }

            Role role = new Role();
            role.Name = roleName;
            role.Application = application;

            _roleDao.CreateRole(role);
            return 0;
        }

        /// <summary>
        /// Deletes the role.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="deleteOnlyIfRoleIsEmpty">if set to <c>true</c> [delete only if role is empty].</param>
        /// <returns>the status code</returns>
        [Transaction(ReadOnly = false)]
        public int DeleteRole(string applicationName, string roleName, bool deleteOnlyIfRoleIsEmpty)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            Role role = _roleDao.GetRole(application, roleName);
            if (role == null)
            {//not exist
                return 2;
            }

            // When false, the role is deleted even if users still hold it. When true, a single
            // user in the role blocks the delete with 4.
            if (deleteOnlyIfRoleIsEmpty)
            {//need to check
                if (_userDao.GetUsersCountInRole(application, role) > 0)
                {//exist user in the role
                    return 4;
                }
            }

            _roleDao.DeleteRole(role);
            return 0;
        }

        /// <summary>
        /// Determines whether the role exists.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>
        /// 	<c>true</c> if the specified role exists; otherwise, <c>false</c>.
        /// </returns>
        public bool RoleExists(string applicationName, string roleName)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            Role role = _roleDao.GetRole(application, roleName);
            if (role != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Finds the users in role.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <param name="usernameToMatch">The username to match.</param>
        public string[] FindUsersInRole(string applicationName, string roleName, string usernameToMatch)
        {
            // Returns null both when the role is missing and when no user matches, so callers
            // cannot tell the two cases apart from the result.
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            Role role = _roleDao.GetRole(application, roleName);
            if (role == null)
            {//no such role
                return null;
            }

            IList users = _userDao.FindUsersInRole(application, role, usernameToMatch);
            if (users.Count == 0)
            {
                return null;
            }

            string[] results = new string[users.Count];
            int i = 0;
            foreach (User u in users)
            {
                results[i++] = u.Username;
            }

            return results;
        }

        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        public string[] GetAllRoles(string applicationName)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            IList roles = _roleDao.GetRoles(application);

            // An application with no roles yields null, never an empty array.
            if (roles.Count == 0)
            {//no roles
                return null;
            }

            string[] results = new string[roles.Count];
            int i = 0;
            foreach (Role r in roles)
            {
                results[i++] = r.Name;
            }

            return results;
        }

        /// <summary>
        /// Gets the roles for user.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="username">The username.</param>
        public string[] GetRolesForUser(string applicationName, string username)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user == null)
            {//no such user
                return null;
            }

            // Unlike the role lookups, a user with no roles yields an empty array, not null. Here
            // null means only that the user was not found.
            string[] results = new string[user.Roles.Count];
            int i = 0;
            foreach (Role r in user.Roles)
            {
                results[i++] = r.Name;
            }

            return results;
        }


        /// <summary>
        /// Gets the users in role.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="roleName">Name of the role.</param>
        public string[] GetUsersInRole(string applicationName, string roleName)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            // As in FindUsersInRole, a missing role and a role without users both return null.
            Role role = _roleDao.GetRole(application, roleName);
            if (role == null)
            {//no such role
                return null;
            }

            IList users = _userDao.GetUsersInRole(application, role);
            if (users.Count == 0)
            {
                return null;
            }

            string[] results = new string[users.Count];
            int i = 0;
            foreach (User u in users)
            {
                results[i++] = u.Username;
            }

            return results;
        }

        /// <summary>
        /// Determines whether [is user in role].
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="username">The username.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>
        /// 	<c>true</c> if [is user in role] [the specified username]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsUserInRole(string applicationName, string username, string roleName)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            // Either a missing user or a missing role gives false. Membership is decided by
            // user.Roles.Contains on the loaded role.
            User user = _userDao.GetUser(application, username);
            if (user == null)
            {
                return false;
            }

            Role role = _roleDao.GetRole(application, roleName);
            if (role == null)
            {
                return false;
            }

            if (user.Roles.Contains(role))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Adds the users to roles.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="usernames">The usernames.</param>
        /// <param name="roleNames">The role names.</param>
        /// <returns>the status code</returns>
        [Transaction(ReadOnly = false)]
        public int AddUsersToRoles(string applicationName, string[] usernames, string[] roleNames)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            IList users = new ArrayList();
            IList roles = new ArrayList();

            // All users and then all roles are resolved before any change is made. An unknown name
            // therefore returns 1 or 2 and leaves every user untouched. Null arrays throw in
            // foreach; empty arrays return 0 with nothing done.
            foreach (string username in usernames)
            { //check all users
                User user = _userDao.GetUser(application, username);
                if (user == null)
                {
                    return 1;
                }
                users.Add(user);
            }

            foreach (string roleName in roleNames)
            {//check all roles
                Role role = _roleDao.GetRole(application, roleName);
                if (role == null)
                {
                    return 2;
                }
                roles.Add(role);
            }

            foreach (User user in users)
            {//perform adding process to user role
                foreach (Role role in roles)
                {
                    // The Contains check makes repeats harmless: a duplicated role name, or a user
                    // already in the role, adds nothing. The user is saved once per role added, so
                    // 2 users gaining 3 new roles each means 6 updates.
                    if (!user.Roles.Contains(role))
                    {
                        user.Roles.Add(role);
                        _userDao.UpdateUser(user);
                    }
                }
            }

            return 0;
        }

        /// <summary>
        /// Removes the users from roles.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="usernames">The usernames.</param>
        /// <param name="roleNames">The role names.</param>
        /// <returns>the status code</returns>
        [Transaction(ReadOnly = false)]
        public int RemoveUsersFromRoles(string applicationName, string[] usernames, string[] roleNames)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            IList users = new ArrayList();
            IList roles = new ArrayList();

            // Same validate-first order as AddUsersToRoles: no user is changed unless every name
            // resolves.
            foreach (string username in usernames)
            { //check all users
                User user = _userDao.GetUser(application, username);
                if (user == null)
                {
                    return 1;
                }
                users.Add(user);
            }

            foreach (string roleName in roleNames)
            {//check all roles
                Role role = _roleDao.GetRole(application, roleName);
                if (role == null)
                {
                    return 2;
                }
                roles.Add(role);
            }

            foreach (User user in users)
            {//perform removing process to user role
                foreach (Role role in roles)
                {
                    // Only memberships the user actually holds are removed and saved. Removing a
                    // role the user lacks does nothing and still returns 0.
                    if (user.Roles.Contains(role))
                    {
                        user.Roles.Remove(role);
                        _userDao.UpdateUser(user);
                    }
                }
            }

            return 0;

        }

        /// <summary>
        /// Gets the role.
        /// </summary>
        /// <param name="roleID">The role ID.</param>
        public Role GetRole(int roleID)
        {
            return _roleDao.GetRole(roleID);
        }
    }
}
