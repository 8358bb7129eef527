using System;
using System.Collections;
using System.Web.Security;
using Ixtedex.SalaryPrj.Security.DomainModel;
using Ixtedex.SalaryPrj.Security.Dao;

namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// interface for user level services.
    /// </summary>
    public interface IUserService
    {
        /// <summary>
        /// Gets or sets the user dao.
        /// <see cref="IUserDao"/>
        /// </summary>
        /// <value>The user dao.</value>
        IUserDao UserDao { get; set; }

        #region CRUUD
		/// <summary>
		/// Creates the user.
		/// <seealso cref="DomainModel.User"/>
		/// </summary>
		/// <param name="user">The user.</param>
		void CreateUser(User user);

        /// <summary>
        /// Returns an int status, as the role methods do; deleteAllRelatedData chooses whether the
        /// user's related data goes with it.
        /// </summary>
        int DeleteUser(string applicationName, string username, bool deleteAllRelatedData);

        /// <summary>
        /// Deletes the user.
        /// <seealso cref="DomainModel.User"/>
        /// </summary>
        /// <param name="user">The user.</param>
        void DeleteUser(User user);
        
        /// <summary>
        /// uniqueEmail asks that the email be checked against the application's other users before
        /// the update.
        /// </summary>
        int UpdateUser(string applicationName, string username, string email, string comment, bool isApproved, DateTime lastLoginDate, DateTime lastActivityDate, bool uniqueEmail);

        /// <summary>
        /// Gets the user by user ID.
        /// <seealso cref="DomainModel.User"/>
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <returns></returns>
        User GetUser(int userID);

        /// <summary>
        /// Updates the user.
        /// <seealso cref="DomainModel.User"/>
        /// </summary>
        /// <param name="user">The user.</param>
        void UpdateUser(User user);

        #endregion

        /// <summary>
        /// Gets the password.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="username">The username.</param>
        /// <param name="passwordAnswer">The password answer.</param>
        /// <param name="requiresQuestionAndAnswer">if set to <c>true</c> [requires question and answer].</param>
        /// <param name="maxInvalidPasswordAttempts">The max invalid password attempts.</param>
        /// <param name="passwordAttemptWindow">The password attempt window.</param>
        /// <param name="passwordFormat">The password format.</param>
        /// <param name="status">The status.</param>
        /// <param name="currentTimeUtc">The current time UTC.</param>
        /// <returns></returns>
        string GetPassword(string applicationName, string username, string passwordAnswer, 
                           bool requiresQuestionAndAnswer, int maxInvalidPasswordAttempts, 
                           int passwordAttemptWindow, out MembershipPasswordFormat passwordFormat, 
                           out int status, DateTime currentTimeUtc);

        /// <summary>
        /// The answer, salt and format are passed in, and the attempt limit and window are given
        /// for lockout counting against currentTimeUtc.
        /// </summary>
        int ResetPassword(string applicationName, string username, string newPassword, 
						  int maxInvalidPasswordAttempts, int passwordAttemptWindow, 
						  string passwordSalt, MembershipPasswordFormat passwordFormat, 
						  string passwordAnswer, DateTime currentTimeUtc);
        
        /// <summary>
        /// Returns an int status rather than throwing.
        /// </summary>
        int UnlockUser(string applicationName, string username);

        /// <summary>
        /// The salt and format travel with the new password so it can be checked the same way
        /// later.
        /// </summary>
        int UpdatePassword(string applicationName, string username, string newPassword, string passwordSalt, MembershipPasswordFormat passwordFormat, DateTime currentTimeUtc);
        
        /// <summary>
        /// Records a password check against the attempt window and limit; when
        /// updateLastLoginActivityDate is true the login and activity times are set from
        /// currentTimeUtc.
        /// </summary>
        int UpdateUserInfo(string applicationName, string username, bool isPasswordCorrect, int passwordAttemptWindow, int maxInvalidPasswordAttempts, bool updateLastLoginActivityDate, DateTime currentTimeUtc);
        
        /// <summary>
        /// Returns an int status; the new question and answer are stored for the named user of the
        /// given application.
        /// </summary>
        int ChangePasswordQuestionAndAnswer(string applicationName, string username, string newPasswordQuestion, string newPasswordAnswer);

        #region Query for balues

        /// <summary>
        /// Gets the user by userID.
        /// <seealso cref="DomainModel.User"/>
        /// </summary>
        /// <param name="userID">The user ID.</param>
        /// <param name="updateLastActivity">if set to <c>true</c> [update last activity].</param>
        /// <param name="currentTimeUtc">The current time UTC.</param>
        /// <returns></returns>
        User GetUserByUserID(int userID, bool updateLastActivity, DateTime currentTimeUtc);

        /// <summary>
        /// When updateLastActivity is true, the lookup also moves the user's last activity time to
        /// currentTimeUtc.
        /// </summary>
        User GetUserByName(string applicationName, string username, bool updateLastActivity, DateTime currentTimeUtc);

        /// <summary>
        /// This overload takes no time argument.
        /// </summary>
        User GetUserByName(string applicationName, string username);

        /// <summary>
        /// Gets all users.
        /// <seealso cref="DomainModel.User"/>
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <returns></returns>
        IList GetAllUsers(string applicationName, int pageIndex, int pageSize, out long totalRecords);

        /// <summary>
        /// Gets the number of users online.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="minutesSinceLastInActive">The minutes since last in active.</param>
        /// <param name="currentTimeUtc">The current time UTC.</param>
        /// <returns></returns>
        int GetNumberOfUsersOnline(string applicationName, int minutesSinceLastInActive, DateTime currentTimeUtc);

        /// <summary>
        /// Find users by name.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="usernameToMatch">The username to match.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <returns></returns>
        IList FindUsersByName(string applicationName, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords);

        /// <summary>
        /// Find users by email.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="emailToMatch">The email to match.</param>
        /// <param name="pageIndex">Index of the page.</param>
        /// <param name="pageSize">Size of the page.</param>
        /// <param name="totalRecords">The total records.</param>
        /// <returns></returns>
        IList FindUsersByEmail(string applicationName, string emailToMatch, int pageIndex, int pageSize, out int totalRecords);

        /// <summary>
        /// Gets the users by email.
        /// </summary>
        /// <param name="applicationName">Name of the application.</param>
        /// <param name="email">The email.</param>
        /// <returns></returns>
        IList GetUsersByEmail(string applicationName, string email);
        #endregion
    }
}
