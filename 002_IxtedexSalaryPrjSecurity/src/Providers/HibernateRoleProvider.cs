using System;
namespace Ixtedex.SalaryPrj.Security.Providers
{
    using System.Security.Cryptography;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Security.Principal;
    using System.Web.Security;
    using DomainModel;
	using Service;

	/// <summary>
	/// Summary description for HibernateRoleProvider.
    /// No refrences needed.
	/// </summary>
    public class HibernateRoleProvider : RoleProvider
    {
        /// <summary>
        /// name of aplication 
        /// </summary>
        private string _applicationName;

        #region Properties

        
        /// <summary>
        /// Gets or sets the name of the application.
        /// </summary>
        public override string ApplicationName
        {
            // Returns null until Initialize runs or the setter is called, so every provider method
            // would pass a null application name to the services before then.
            get
            {
                return _applicationName;
            }
            // Changing the name after startup does not register the new application; only
            // Initialize calls CreateApplication, so later calls may target an application with no
            // record.
            set
            {
                // An empty string is rejected along with null, but both raise
                // ArgumentNullException, whose first argument is the parameter name, so the
                // message text ends up in ParamName.
                if (string.IsNullOrEmpty(value))
                {
                    throw new ArgumentNullException("Provider application name not null.");
                }

                // The 255 limit matches the one Initialize enforces, so both paths accept the same
                // names.
                if (value.Length > 255)
                {
                    throw new ProviderException("Provider application name too long.");
                }
                _applicationName = value;
            }
        }

        #endregion

        /// <summary>
        /// Initializes the specified name.
        /// </summary>
        /// <param name="name">The name.</param>
        /// <param name="config">The config.</param>
        public override void Initialize(string name, NameValueCollection config)
        {
            // ProviderBase.Initialize needs a non-null collection, and this check fails first with
            // the expected parameter name.
            if (config == null)
            {
                throw new ArgumentNullException("config");
            }

            // A missing name falls back to the class name so base.Initialize, which rejects an
            // empty name, still succeeds.
            if (string.IsNullOrEmpty(name))
            {
                name = "HibernateRoleProvider";
            }

            // Remove before Add keeps a single "description" key; Add alone would append a second
            // value to an existing empty entry.
            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", "TELTAVIO.Security Role Provider");
            }

            
            // base.Initialize must run before the provider is used; it throws if the same instance
            // is initialized twice.
            base.Initialize(name, config);

            // An absent or empty "applicationName" falls back to SecUtility.GetDefaultAppName, so
            // the name is never null past this block.
            _applicationName = config["applicationName"];
            if (string.IsNullOrEmpty(_applicationName))
            {
                _applicationName = SecUtility.GetDefaultAppName();
            }

            // A name of 256 characters or more stops startup here, before any application row is
            // created.
            if (_applicationName.Length > 255)
            {
                throw new ProviderException("Provider application name is too long, max length is 255.");
            }
            //adding default application to db if not exists
            if(!ServiceLocator.ApplicationService.ApplicationExists(_applicationName))
                ServiceLocator.ApplicationService.CreateApplication(_applicationName);
            
            // "applicationName" is removed only after it has been read, so it is not reported as
            // unrecognized below; "description" and "name" are taken out by base.Initialize.
            config.Remove("applicationName");
            
            // Only the first leftover key is reported, so with several unknown attributes just one
            // appears in the message.
            if (config.Count > 0)
            {
                string attribUnrecognized = config.GetKey(0);
                if (!string.IsNullOrEmpty(attribUnrecognized))       
                {
                    throw new ProviderException("Provider unrecognized attribute: " + attribUnrecognized);
                }
            }

        }



        #region Provider methods

        /// <summary>
        /// Both arrays are checked before the service runs; each element must be non-null,
        /// non-empty and at most 255 characters, as the SecUtility flags suggest.
        /// </summary>
        public override void AddUsersToRoles(string[] usernames, string[] roleNames)
        {
            SecUtility.CheckArrayParameter(ref usernames, true, true, true, 255, "usernames");
            SecUtility.CheckArrayParameter(ref roleNames, true, true, true, 255, "roleNames");

            // A non-zero status becomes a ProviderException with the text from GetExceptionText;
            // for example, 1 gives "User not found." and 3 gives "This user already in role.".
            int status = ServiceLocator.RoleService.AddUsersToRoles(_applicationName, usernames, roleNames);
            if (status != 0)
            {
                string exceptionText = GetExceptionText(status);
                throw new ProviderException(exceptionText);
            }
        }

        /// <summary>
        /// Creates the role.
        /// </summary>
        /// <param name="roleName">The role name.</param>
        public override void CreateRole(string roleName)
        {
            // Role names follow the same 255 limit as application names.
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");

            // Status 5 means the role already exists; any non-zero status throws rather than
            // returning.
            int status = ServiceLocator.RoleService.CreateRole(_applicationName, roleName);

            if (status != 0)
            {
                string exceptionText = GetExceptionText(status);
                throw new ProviderException(exceptionText);
            }
        }

        /// <summary>
        /// Deletes the role.
        /// </summary>
        /// <param name="roleName">The role name.</param>
        /// <param name="throwOnPopulatedRole">if set to <c>true</c> [throw on populated role].</param>
        /// <returns></returns>
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole)
        {
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");

            // The provider flag is passed on as deleteOnlyIfRoleIsEmpty, so a populated role is
            // not deleted when it is true.
            int status = ServiceLocator.RoleService.DeleteRole(_applicationName, roleName, throwOnPopulatedRole);

            // A populated role (status 4, only when throwOnPopulatedRole is true) throws; any other
            // non-zero status returns false.
            if (status == 4)
            {
                throw new ProviderException(GetExceptionText(status));
            }

            if (status != 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the users in role.
        /// </summary>
        /// <param name="roleName">The name of the role to search in.</param>
        /// <param name="usernameToMatch">The username to search for.</param>
        /// <returns></returns>
        public override string[] FindUsersInRole(string roleName, string usernameToMatch)
        {
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");
            // usernameToMatch is checked with a different third flag from roleName, so the two
            // inputs are not validated alike.
            SecUtility.CheckParameter(ref usernameToMatch, true, true, false, 255, "usernameToMatch");

            
            return ServiceLocator.RoleService.FindUsersInRole(_applicationName, roleName, usernameToMatch);
        }

        /// <summary>
        /// Gets all roles.
        /// </summary>
        /// <returns></returns>
        public override string[] GetAllRoles()
        {
            // No check is needed: the application name is fixed by Initialize.
            return ServiceLocator.RoleService.GetAllRoles(_applicationName);
        }

        /// <summary>
        /// Gets the roles for user.
        /// </summary>
        /// <param name="username">user name</param>
        /// <returns></returns>
        public override string[] GetRolesForUser(string username)
        {
            // username is checked with the second flag false, unlike roleName, so the rules for it
            // are looser than for role names.
            SecUtility.CheckParameter(ref username, true, false, true, 255, "username");
            return ServiceLocator.RoleService.GetRolesForUser(_applicationName, username);
        }

        /// <summary>
        /// Gets the users in role.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        public override string[] GetUsersInRole(string roleName)
        {
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");
            return ServiceLocator.RoleService.GetUsersInRole(_applicationName, roleName);
        }

        /// <summary>
        /// Determines whether [is user in role] [the specified username].
        /// </summary>
        /// <param name="username">The username.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns>
        ///   <c>true</c> if [is user in role] [the specified username]; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsUserInRole(string username, string roleName)
        {
            // roleName is checked before username, so when both are bad the roleName error is
            // reported.
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");
            SecUtility.CheckParameter(ref username, true, false, true, 255, "username");

            return ServiceLocator.RoleService.IsUserInRole(_applicationName, username, roleName);
        }

        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames)
        {
            SecUtility.CheckArrayParameter(ref usernames, true, true, true, 255, "usernames");
            SecUtility.CheckArrayParameter(ref roleNames, true, true, true, 255, "roleNames");

            // The same status-to-exception mapping as AddUsersToRoles applies here.
            int status = ServiceLocator.RoleService.RemoveUsersFromRoles(_applicationName, usernames, roleNames);
            if (status != 0)
            {
                string exceptionText = GetExceptionText(status);
                throw new ProviderException(exceptionText);
            }
        }


        /// <summary>
        /// Roles the exists.
        /// </summary>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        public override bool RoleExists(string roleName)
        {
            SecUtility.CheckParameter(ref roleName, true, true, true, 255, "roleName");
            return ServiceLocator.RoleService.RoleExists(_applicationName, roleName);
        }

        #endregion

        /// <summary>
        /// Gets the exception text.
        /// </summary>
        /// <param name="status">The status.</param>
        /// <returns></returns>
        private string GetExceptionText(int status)
        {
            // Status codes: 0 success, 1 user missing, 2 role missing, 3 already in role, 4 role
            // not empty, 5 role exists; any other value gives "Provider error.".
            string text;

            switch (status)
            {
                // Callers throw only on non-zero status, so this branch is not reached from the
                // provider methods.
                case 0:
                    return string.Empty;

                case 1:
                    text = "User not found.";
                    break;

                case 2:
                    text = "Role not found.";
                    break;

                case 3:
                    text = "This user already in role.";
                    break;

                case 4:
                    text = "Role is not empty.";
                    break;

                case 5:
                    text = "Role already exists.";
                    break;

                default:
                    text = "Provider error.";
                    break;
            }

            return text;
        }
    }
}
