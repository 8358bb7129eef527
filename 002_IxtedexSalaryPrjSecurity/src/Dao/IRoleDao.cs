using System.Collections;
using Ixtedex.SalaryPrj.Security.DomainModel;

namespace Ixtedex.SalaryPrj.Security.Dao
{	
	/// <summary>
	/// Interface for database operations on Role. 
	/// Useful for DI with Spring.NET and developing successive 
	/// data access layers that implement this interface.
	/// </summary>
	public interface IRoleDao
	{
		#region Methods
				
		/// <summary>
		/// Deletes the Role instance and all of its associated 
		/// child objects from the datastore.
		/// </summary>
		/// <param name="role">The Role instance to delete.</param>
		/// <remarks>
		/// Make sure all of the associated child objects are correctly
		/// mapped to enable successful cascading deletes.
		/// </remarks>
		void DeleteRole(Role role);

		/// <summary>
        /// Gets the role.
        /// </summary>
        /// <param name="roleID">The role ID.</param>
        /// <returns></returns>
		Role GetRole(int roleID);

        /// <summary>
        /// Returns all instances of the Role class.
        /// </summary>
        /// <returns>All populated Role instances in the datastore.</returns>
		IList GetAllRoles();

        /// <summary>
        /// Gets the roles.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <returns></returns>
        IList GetRoles(Application application);

        /// <summary>
        /// Gets the role.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="roleName">Name of the role.</param>
        /// <returns></returns>
        Role GetRole(Application application, string roleName);

		/// <summary>
		/// Saves a Role instance to the datastore.
		/// </summary>
		/// <param name="role">The Role instance to create.</param>
		void CreateRole(Role role);

		/// <summary>
		/// Saves changes to an already persisted Role instance.
		/// </summary>
		/// <param name="role">An instance of the Role class that needs to be updated.</param>
		void UpdateRole(Role role);
		#endregion Methods

	}
}
