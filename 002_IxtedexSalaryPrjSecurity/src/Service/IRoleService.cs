using Ixtedex.SalaryPrj.Security.DomainModel;
using Ixtedex.SalaryPrj.Security.Dao;

namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// interface for role level services.
    /// </summary>
    public interface IRoleService
    {
        /// <summary>
        /// Gets or sets the role dao.
        /// <seealso cref="Dao.IRoleDao"/>
        /// </summary>
        /// <value>The role dao.</value>
        IRoleDao RoleDao { get; set; }

        /// <summary>
        /// Gets or sets the user dao.
        /// <seealso cref="Dao.IUserDao"/>
        /// </summary>
        /// <value>The user dao.</value>
        IUserDao UserDao { get; set; }

        #region CRUUD
        /// <summary>
        /// Returns a status code rather than throwing; the provider reads 0 as success and 5 as
        /// role already exists.
        /// </summary>
        int CreateRole(string applicationName, string roleName);

        /// <summary>
        /// When deleteOnlyIfRoleIsEmpty is true, a role that still has users should give a non-zero
        /// status such as 4.
        /// </summary>
        int DeleteRole(string applicationName, string roleName, bool deleteOnlyIfRoleIsEmpty);

		/// <summary>
        /// Gets the role by roleID.
        /// <seealso cref="DomainModel.Role"/>
        /// </summary>
        /// <param name="roleID"></param>
        /// <returns></returns>
        Role GetRole(int roleID);

        /// <summary>
        /// A non-zero status such as 1, 2 or 3 makes the provider throw a ProviderException with
        /// the matching text.
        /// </summary>
        int AddUsersToRoles(string applicationName, string[] usernames, string[] roleNames);

        /// <summary>
        /// Status codes follow the same meaning as AddUsersToRoles.
        /// </summary>
        int RemoveUsersFromRoles(string applicationName, string[] usernames, string[] roleNames);
        #endregion

        #region public read - only queries
        /// <summary>
        /// Name lookups are scoped by applicationName, so the same role name may exist in several
        /// applications.
        /// </summary>
        bool RoleExists(string applicationName, string roleName);

        string[] GetAllRoles(string applicationName);

        string[] GetRolesForUser(string applicationName, string username);

        bool IsUserInRole(string applicationName, string username, string roleName);

        string[] FindUsersInRole(string applicationName, string roleName, string usernameToMatch);

        string[] GetUsersInRole(string applicationName, string roleName);

        #endregion
    }
}
