using System;
using System.Collections;
using System.Web.Security;
using Ixtedex.SalaryPrj.Security.Dao;
using Ixtedex.SalaryPrj.Security.DomainModel;
using Spring.Transaction.Interceptor;

namespace Ixtedex.SalaryPrj.Security.Service
{
    /// <summary>
    /// User persistence plus the password, lockout and activity bookkeeping. Status codes: 0
    /// success, 1 no such user, 2 wrong password, 3 wrong password answer, 7 email held by another
    /// user, 99 locked out.
    /// </summary>
    public class UserService : IUserService
    {
        private IUserDao _userDao;

        public IUserDao UserDao
        {
            set { _userDao = value; }
            get { return _userDao; }
        }

        [Transaction(ReadOnly = false)]
        public void CreateUser(User user)
        {
            _userDao.CreateUser(user);
        }

        [Transaction(ReadOnly = false)]
        public void UpdateUser(User user)
        {
            _userDao.UpdateUser(user);
        }

        [Transaction(ReadOnly = false)]
        public void DeleteUser(User user)
        {
            _userDao.DeleteUser(user);
        }

        public User GetUser(int userID)
        {
            return _userDao.GetUser(userID);
        }

        /// <summary>
        /// Return the founded user according to the application name and username
        /// </summary>
        /// <param name="applicationName">the application name</param>
        /// <param name="username">the username</param>
        public User GetUserByName(string applicationName, string username)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);

            return _userDao.GetUser(application, username);
        }

        /// <summary>
        /// Gets the user by the name.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="updateLastActivity">
        ///     if <c>true</c> , we update the last activity date and time, for the user identifier
        ///     . </param>
        /// <param name="currentTimeUtc">The current time UTC. </param>

        public User GetUserByName(string applicationName, string username, bool updateLastActivity, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user != null)
            {
                // With updateLastActivity set, the lookup also writes the user back, so this read
                // becomes an update.
                if (updateLastActivity)
                {
                    user.LastActivityDate = currentTimeUtc;
                    UpdateUser(user);
                }

                return user;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Gets the users by email.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="email">The email. </param>
        public IList GetUsersByEmail(string applicationName, string email)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            return _userDao.GetUsers(application, email);
        }

        /// <summary>
        /// Updates the password.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="newPassword">The new password. </param>
        /// <param name="passwordSalt">The password salt. </param>
        /// <param name="passwordFormat">The password format. </param>
        /// <param name="currentTimeUtc">The current time UTC. </param>
        /// <returns>the status code. </returns>
        public int UpdatePassword(string applicationName, string username, string newPassword, string passwordSalt, MembershipPasswordFormat passwordFormat, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user != null)
            {
                // Lockout is neither checked nor cleared here, so a locked-out user's password is
                // still replaced and the user stays locked.
                user.Password = newPassword;
                user.PasswordSalt = passwordSalt;
                user.PasswordFormat = passwordFormat;
                user.LastPasswordChangedDate = currentTimeUtc;
                UpdateUser(user);
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Reset the password.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="newPassword">The new password (hashed or encrypted). </param>
        /// <param name="maxInvalidPasswordAttempts">The max invalid password attempts. </param>
        /// <param name="passwordAttemptWindow">The password attempt window. </param>
        /// <param name="passwordSalt">The password salt. </param>
        /// <param name="passwordFormat">The password format. </param>
        /// <param name="passwordAnswer">The password answer. </param>
        /// <param name="currentTimeUtc">The current time UTC. </param>
        /// <returns>the status code. </returns>
        public int ResetPassword(string applicationName, string username, string newPassword, int maxInvalidPasswordAttempts, int passwordAttemptWindow, string passwordSalt,
                                 MembershipPasswordFormat passwordFormat, string passwordAnswer, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);

            User user = _userDao.GetUser(application, username);
            if (user != null)
            {
                // A locked-out user is refused with 99 before the answer is looked at, and no
                // counter changes.
                if (!user.IsLockedOut)
                {
                    // A null passwordAnswer skips the check and resets the password directly. Only
                    // a non-null answer that does not match counts as a failure.
                    if ((passwordAnswer != null) && (!passwordAnswer.Equals(user.PasswordAnswer)))
                    {
                        // If the last failure is older than passwordAttemptWindow minutes, the
                        // count restarts at 1; otherwise it grows. The start moves to now either
                        // way, so the window slides from the latest failure. Example: window 10,
                        // max 3, failures at minutes 0, 5, 9, 12 count 1, 2, 3, 4.
                        if (currentTimeUtc > user.FailedPasswordAnswerAttemptWindowStart.AddMinutes(passwordAttemptWindow))
                        {
                            user.FailedPasswordAnswerAttemptCount = 1;
                            user.FailedPasswordAnswerAttemptWindowStart = currentTimeUtc;
                        }
                        else
                        {
                            user.FailedPasswordAnswerAttemptCount += 1;
                            user.FailedPasswordAnswerAttemptWindowStart = currentTimeUtc;
                        }

                        // Lockout needs more than max failures: with max 3, the fourth failure
                        // inside the window locks. This call still returns 3, and the next call
                        // returns 99.
                        if (user.FailedPasswordAnswerAttemptCount > maxInvalidPasswordAttempts)
                        {
                            user.IsLockedOut = true;
                            user.LastLockoutDate = currentTimeUtc;
                        }

                        UpdateUser(user);

                        return 3;
                    }
                    else
                    {
                        user.Password = newPassword;
                        user.PasswordFormat = passwordFormat;
                        user.PasswordSalt = passwordSalt;
                        user.LastPasswordChangedDate = currentTimeUtc;
                        user.FailedPasswordAnswerAttemptCount = 0;
                        // Setting the start to this fixed early date puts it outside any window,
                        // so the next failure restarts the count at 1.
                        user.FailedPasswordAnswerAttemptWindowStart = new DateTime(1754, 1, 1);
                        UpdateUser(user);

                        return 0;
                    }
                }
                else
                {//locked out status
                    return 99;
                }
            }
            else
            {
                return 1; //no user associated
            }
        }

        /// <summary>
        /// Changes the password question and answer.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="newPasswordQuestion">The new password question. </param>
        /// <param name="newPasswordAnswer">The new password answer. </param>
        /// <returns>the status code. </returns>
        public int ChangePasswordQuestionAndAnswer(string applicationName, string username, string newPasswordQuestion, string newPasswordAnswer)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            // Question and answer are replaced without checking lockout or the old answer.
            if (user != null)
            {
                user.PasswordQuestion = newPasswordQuestion;
                user.PasswordAnswer = newPasswordAnswer;
                UpdateUser(user);
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Deletes the user.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="deleteAllRelatedData">if set to <c>true</c> [delete all related data]. </param>
        /// <returns>the status code. </returns>
        public int DeleteUser(string applicationName, string username, bool deleteAllRelatedData)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user != null)
            {
                DeleteUser(user);
                return 0;
            }
            else
            {
                return 1;
            }
        }

        /// <summary>
        /// Finds the users by email.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="emailToMatch">The email to match. </param>
        /// <param name="pageIndex">Index of the page. </param>
        /// <param name="pageSize">Size of the page. </param>
        /// <param name="totalRecords">The total records. </param>
        public IList FindUsersByEmail(string applicationName, string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            return _userDao.FindUsersByEmail(application, emailToMatch, pageIndex, pageSize, out totalRecords);
        }

        /// <summary>
        /// Finds the users by name.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="usernameToMatch">The username to match. </param>
        /// <param name="pageIndex">Index of the page. </param>
        /// <param name="pageSize">Size of the page. </param>
        /// <param name="totalRecords">The total records. </param>
        public IList FindUsersByName(string applicationName, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            return _userDao.FindUsersByName(application, usernameToMatch, pageIndex, pageSize, out totalRecords);
        }

        /// <summary>
        /// Gets all users.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="pageIndex">Index of the page. </param>
        /// <param name="pageSize">Size of the page. </param>
        /// <param name="totalRecords">The total records. </param>
        public IList GetAllUsers(string applicationName, int pageIndex, int pageSize, out long totalRecords)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            return _userDao.GetUsers(application, pageIndex, pageSize, out totalRecords);
        }

        /// <summary>
        /// Gets the number of users online.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="minutesSinceLastInActive">The minutes since last in active, before this type of time, that user must be consider in not online condition. </param>
        /// <param name="currentTimeUtc">The current time UTC.</param>
        public int GetNumberOfUsersOnline(string applicationName, int minutesSinceLastInActive, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            // The cutoff lies the given minutes before now. At 12:00 with 20 minutes, users active
            // since 11:40 are counted. Negative minutes push the cutoff into the future.
            DateTime dt = currentTimeUtc.AddMinutes(-(minutesSinceLastInActive));
            return _userDao.GetActiveUsersCount(application, dt);
        }

        /// <summary>
        /// Gets the user by user ID.
        /// </summary>
        /// <param name="userID">The ID of user. </param>
        /// <param name="updateLastActivity">if <c>true</c> , we update the last activity date and time, for the user identifier
        ///     . </param>
        /// <param name="currentTimeUtc">The current time UTC. </param>

        public User GetUserByUserID(int userID, bool updateLastActivity, DateTime currentTimeUtc)
        {
            User user = _userDao.GetUser(userID);

            if (user != null)
            {
                if (updateLastActivity)
                {
                    user.LastActivityDate = currentTimeUtc;
                    UpdateUser(user);
                }

                return user;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Unlocks the user.
        /// </summary>
        /// <param name="applicationName">the associate name of application.
        /// </param>
        /// <param name="username">
        /// The username.
        /// </param>

        public int UnlockUser(string applicationName, string username)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);

            if (user != null)
            {
                // Clears lockout and both failure counters, using the same fixed early dates. It
                // also runs on a user who was not locked.
                user.IsLockedOut = false;
                user.LastLockoutDate = new DateTime(1754, 1, 1);
                user.FailedPasswordAttemptCount = 0;
                user.FailedPasswordAttemptWindowStart = new DateTime(1754, 1, 1);
                user.FailedPasswordAnswerAttemptCount = 0;
                user.FailedPasswordAnswerAttemptWindowStart = new DateTime(1754, 1, 1);

                UpdateUser(user);

                return 0;
            }
            else
            {//no user in db.
                return 1;
            }
        }

        /// <summary>
        /// Updates the user.
        /// </summary>
        /// <param name="applicationName">the associate name of application.</param>
        /// <param name="username">The username.</param>
        /// <param name="email">The email.</param>
        /// <param name="comment">The comment.</param>
        /// <param name="isApproved">if set to <c>true</c> [is approved].</param>
        /// <param name="lastLoginDate">The last login date.</param>
        /// <param name="lastActivityDate">The last activity date.</param>
        /// <param name="uniqueEmail">if set to <c>true</c> [unique email].</param>
        /// <returns>
        /// The Status code of the user.
        /// </returns>

        public int UpdateUser(string applicationName, string username, string email, string comment, bool isApproved, DateTime lastLoginDate, DateTime lastActivityDate,
                              bool uniqueEmail)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user != null)
            {//user must exist
                // Two or more users with this email always return 7, even if one of them is this
                // user. A single match returns 7 only when it is someone else. The check comes
                // before any field changes, so a 7 leaves the user as it was.
                if (uniqueEmail)
                { //if uniqueEmail is true, then we must check if there is any other user associating this email,besides the user via username property
                    IList list = _userDao.GetUsers(application, email);
                    if (list.Count > 1)
                    {
                        return 7;
                    }
                    else
                        if (list.Count == 1)
                        {
                            if (((User)list[0]).ID != user.ID)
                                return 7;
                        }

                }

                user.Email = email;
                user.IsApproved = isApproved;
                user.LastActivityDate = lastActivityDate;
                user.LastLoginDate = lastLoginDate;
                user.Comment = comment;
                UpdateUser(user);
                return 0;
            }
            else
            {
                return 1;
            }
        }


        /// <summary>
        /// Updates the user info, according to some factors.
        /// </summary>
        /// <param name="applicationName">the associate name of application. </param>
        /// <param name="username">The username. </param>
        /// <param name="isPasswordCorrect">if set to <c>true</c> , indicate the password was correct, after the user invoked some membership method (for example, ChangePass, or ChangePassQandA. )</param>
        /// <param name="passwordAttemptWindow">The password attempt window.</param>
        /// <param name="maxInvalidPasswordAttempts">The max invalid password attempts user can make.</param>
        /// <param name="updateLastLoginActivityDate">if set to <c>true</c>, update the last login data and time record, in the user's information.</param>
        /// <param name="currentTimeUtc">The current time UTC.</param>
        public int UpdateUserInfo(string applicationName, string username, bool isPasswordCorrect, int passwordAttemptWindow, int maxInvalidPasswordAttempts,
                                  bool updateLastLoginActivityDate, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);

            if (user != null)
            {//user must exist
                if (!user.IsLockedOut)
                {//user must not be locked out
                    // Same sliding window and more-than-max rule as ResetPassword, applied to
                    // password failures instead of answer failures. It returns 2 even on the
                    // failure that locks the user.
                    if (!isPasswordCorrect)
                    {
                        if (currentTimeUtc > user.FailedPasswordAttemptWindowStart.AddMinutes(passwordAttemptWindow))
                        {
                            user.FailedPasswordAttemptCount = 1;
                            user.FailedPasswordAttemptWindowStart = currentTimeUtc;
                        }
                        else
                        {
                            user.FailedPasswordAttemptCount += 1;
                            user.FailedPasswordAttemptWindowStart = currentTimeUtc;
                        }

                        if (user.FailedPasswordAttemptCount > maxInvalidPasswordAttempts)
                        {
                            user.IsLockedOut = true;
                            user.LastLockoutDate = currentTimeUtc;
                        }

                        UpdateUser(user);

                        return 2;
                    }
                    else
                    {
                        // A correct password clears the failure state for both passwords and
                        // answers.
                        user.LastLockoutDate = new DateTime(1754, 1, 1);
                        user.FailedPasswordAttemptCount = 0;
                        user.FailedPasswordAttemptWindowStart = new DateTime(1754, 1, 1);
                        user.FailedPasswordAnswerAttemptCount = 0;
                        user.FailedPasswordAnswerAttemptWindowStart = new DateTime(1754, 1, 1);

                        if (updateLastLoginActivityDate)
                        {
                            // Both dates are stamped with DateTime.UtcNow rather than
                            // currentTimeUtc, so they take the server clock at this moment.
                            user.LastActivityDate = DateTime.UtcNow;
                            user.LastLoginDate = DateTime.UtcNow;
                        }

                        UpdateUser(user);

                        return 0;
                    }
                }
                else
                {
                    return 99; //userLockedOut status
                }
            }
            else
            { //no user in db
                return 1;
            }
        }

        /// <summary>
        /// Returns the stored password and its format, or null with format Clear. status carries 0,
        /// 1, 3 or 99. Both out parameters are assigned on every path, as C# requires.
        /// </summary>
        public string GetPassword(string applicationName, string username, string passwordAnswer, bool requiresQuestionAndAnswer, int maxInvalidPasswordAttempts,
                                  int passwordAttemptWindow, out MembershipPasswordFormat passwordFormat, out int status, DateTime currentTimeUtc)
        {
            Application application = ServiceLocator.ApplicationService.GetApplication(applicationName);
            User user = _userDao.GetUser(application, username);
            if (user != null)
            {
                if (!user.IsLockedOut)
                {
                    if (requiresQuestionAndAnswer)
                    {//need perform checking of password answer
                        // Unlike ResetPassword, a null answer here counts as a failed attempt when
                        // question and answer are required.
                        if ((passwordAnswer == null) || (!passwordAnswer.Equals(user.PasswordAnswer)))
                        {
                            if (currentTimeUtc > user.FailedPasswordAnswerAttemptWindowStart.AddMinutes(passwordAttemptWindow))
                            {
                                user.FailedPasswordAnswerAttemptCount = 1;
                                user.FailedPasswordAnswerAttemptWindowStart = currentTimeUtc;
                            }
                            else
                            {
                                user.FailedPasswordAnswerAttemptCount += 1;
                                user.FailedPasswordAnswerAttemptWindowStart = currentTimeUtc;
                            }

                            if (user.FailedPasswordAnswerAttemptCount > maxInvalidPasswordAttempts)
                            {
                                user.IsLockedOut = true;
                                user.LastLockoutDate = currentTimeUtc;
                            }

                            // This branch does not return; it falls through to the null return
                            // below.
                            status = 3;
                            UpdateUser(user);
                        }
                        else
                        {//password answer correct
                            user.FailedPasswordAnswerAttemptCount = 0;
                            user.FailedPasswordAnswerAttemptWindowStart = new DateTime(1754, 1, 1);
                            UpdateUser(user);
                            status = 0;
                            passwordFormat = user.PasswordFormat;
                            return user.Password;
                        }
                    }
                    else
                    { //no need to perform checking of password answer
                        // Without requiresQuestionAndAnswer, the password is returned with no
                        // answer check and no counter change.
                        status = 0;
                        passwordFormat = user.PasswordFormat;
                        return user.Password;
                    }
                }
                else
                { //user is locked out.
                    status = 99;
                }
            }
            else
            {
                status = 1; //no such user
            }

            // Reached by the wrong-answer, locked-out and no-user paths. The format is set here
            // only because the out parameter must be assigned.
            passwordFormat = MembershipPasswordFormat.Clear;
            return null;
        }

    }
}
