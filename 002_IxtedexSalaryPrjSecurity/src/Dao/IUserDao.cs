using System;
using System.Collections;
using Ixtedex.SalaryPrj.Security.DomainModel;

namespace Ixtedex.SalaryPrj.Security.Dao
{	
	/// <summary>
	/// Interface for database operations on User. 
	/// Useful for DI with Spring.NET and developing successive 
	/// data access layers that implement this interface.
	/// </summary>
	public interface IUserDao
	{
        #region CRUUD
		/// <summary>
		/// Deletes the User instance and all of its associated 
		/// child objects from the datastore.
		/// </summary>
		/// <param name="user">The User instance to delete.</param>
		/// <remarks>
		/// Make sure all of the associated child objects are correctly
		/// mapped to enable successful cascading deletes.
		/// </remarks>
		void DeleteUser(User user);

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
		User GetUser(int userID);

		/// <summary>
		/// Returns all instances of the User class.
		/// </summary>
		/// <returns>All populated User instances in the datastore.</returns>
		IList GetAllUsers();

		/// <summary>
		/// Saves a User instance to the datastore.
		/// </summary>
		/// <param name="user">The User instance to create.</param>
		void CreateUser(User user);

		/// <summary>
		/// Saves changes to an already persisted User instance.
		/// </summary>
		/// <param name="user">An instance of the User class that needs to be updated.</param>
		void UpdateUser(User user);
        #endregion

        /// <summary>
        /// Gets the user.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="username">The username.</param>
        /// <returns></returns>
        User GetUser(Application application, string username);

        /// <summary>
        /// Gets the users.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        IList GetUsers(Application application, string email);

        #region Users criteria queries
        /// <summary>
        /// Gets all users paged.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="pageIndex">The page index.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <returns></returns>
        IList GetUsers(Application application, int pageIndex, int pageSize, out long totalRecords);

        /// <summary>
        /// Utility method prividing the total count of active users.
        /// Active users maybe argumented with criteria. The users are not anonymous, 
        /// have lastActivityDate lesser than paramter "activetDate".
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="activeDate">The active date.</param>
        /// <returns></returns>
        int GetActiveUsersCount(Application application, DateTime activeDate);

        /// <summary>
        /// Gets the inactive users.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="userInactiveSinceDate">The user inactive since date.</param>
        /// <returns></returns>
        IList GetInactiveUsers(Application application, DateTime userInactiveSinceDate);

        /// <summary>
        /// Gets the inactive users.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="userInactiveSinceDate">The user inactive since date.</param>
        /// <param name="isAnonymous">if set to <c>true</c> [is anonymous].</param>
        /// <returns></returns>
        IList GetInactiveUsers(Application application, DateTime userInactiveSinceDate, bool isAnonymous);

        /// <summary>
        /// Finds the users by email.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="emailToMatch">E - mail to match.</param>
        /// <param name="pageIndex">pageIndex.</param>
        /// <param name="pageSize">pageSize.</param>
        /// <param name="totalRecords">return value for total records.</param>
        /// <returns></returns>
        IList FindUsersByEmail(Application application, string emailToMatch, int pageIndex, int pageSize, out int totalRecords);

        /// <summary>
        /// Finds the users by email.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="emailToMatch">E - mail to match.</param>
        /// <returns></returns>
        IList FindUsersByEmail(Application application, string emailToMatch);

        /// <summary>
        /// Finds the users by name.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="usernameToMatch">The username to match.</param>
        /// <returns></returns>
        IList FindUsersByName(Application application, string usernameToMatch);

        /// <summary>
        /// Finds the users by name.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="usernameToMatch">The username to match.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <returns></returns>
        IList FindUsersByName(Application application, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords);

        /// <summary>
        /// Finds the users in role.
        /// </summary>
        /// <param name="application">The application.</param>
        /// <param name="role">The role.</param>
        /// <param name="usernameToMatch">The username to match.</param>
        /// <returns></returns>
        IList FindUsersInRole(Application application, Role role, string usernameToMatch);

        /// <summary>
        /// Both the application and the role are passed, so a role is read within one application
        /// only.
        /// </summary>
        IList GetUsersInRole(Application application, Role role);

        /// <summary>
        /// Returns a count rather than a list, which suits a check of whether a role is empty
        /// before deleting it.
        /// </summary>
        int GetUsersCountInRole(Application application, Role role);
        #endregion
    }
}
