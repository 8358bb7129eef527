using System.Collections;
using Ixtedex.SalaryPrj.Security.DomainModel;

namespace Ixtedex.SalaryPrj.Security.Dao
{	
	/// <summary>
	/// Interface for database operations on Application. 
	/// Useful for DI with Spring.NET and developing successive 
	/// data access layers that implement this interface.
	/// </summary>
	public interface IApplicationDao
	{
		#region Methods
				
		/// <summary>
		/// Deletes the Application instance and all of its associated 
		/// child objects from the datastore.
		/// </summary>
		/// <param name="application">The Application instance to delete.</param>
		/// <remarks>
		/// Make sure all of the associated child objects are correctly
		/// mapped to enable successful cascading deletes.
		/// </remarks>
		void DeleteApplication(Application application);

		/// <summary>
		/// Gets a Application instance.
		/// </summary>
		/// <param name="applicationID">The Application id.</param>
		/// <returns>Return a populated Application instance.</returns>
		Application GetApplication(int applicationID);

		/// <summary>
		/// Returns all instances of the Application class.
		/// </summary>
		/// <returns>All populated Application instances in the datastore.</returns>
		IList GetAllApplications();

        /// <summary>
        /// Looks an application up by name, which is how the provider side keeps each application's
        /// data apart, alongside the lookup by numeric id.
        /// </summary>
        Application GetApplication(string applicationName);

		/// <summary>
		/// Saves a Application instance to the datastore.
		/// </summary>
		/// <param name="application">The Application instance to create.</param>
		void CreateApplication(Application application);

		/// <summary>
		/// Saves changes to an already persisted Application instance.
		/// </summary>
		/// <param name="application">An instance of the Application class that needs to be updated.</param>
		void UpdateApplication(Application application);
		#endregion Methods

	}
}
