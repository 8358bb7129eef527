/*
 * Implements an ASP.NET membership provider that keeps users in a store reached through
 * ServiceLocator's UserService and ApplicationService. Initialize must run before anything else:
 * it reads the password policy, the application name and the password format from configuration,
 * creates the application record if it is absent, and rejects unknown attributes. The public
 * operations check their arguments through SecUtility, load the stored password, salt and format
 * through GetPasswordWithFormat, encode the supplied secret the same way with EncodePassword, and
 * then compare or store the result. Numeric status codes from the services become messages in
 * GetExceptionText, and IsStatusDueToBadPassword decides between MembershipPasswordException and
 * ProviderException.
 */
namespace Ixtedex.SalaryPrj.Security.Providers
{
    using System;
    using System.Collections.Specialized;
    using System.Configuration.Provider;
    using System.Globalization;
    using System.Security.Cryptography;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Web;
    using System.Web.Security;
    using DomainModel;
    using Service;



    // -----------------自定义 Hibernate MembershipProvider 类-------------------------------

    // 功能：自定义的会员提供程序类型。
    public class HibernateMembershipProvider : MembershipProvider
    {
        /// <summary>
        /// Configuration values set once by Initialize and read back through the policy properties
        /// below; _applicationName is passed with most UserService calls to scope them to one
        /// application.
        /// </summary>
        private string _applicationName;
        private bool _enablePasswordReset;
        private bool _enablePasswordRetrieval;
        private int _maxInvalidPasswordAttempts;
        private int _minRequiredNonAlphanumericCharacters;
        private int _minRequiredPasswordLength;
        private int _passwordAttemptWindow;
        private MembershipPasswordFormat _passwordFormat;
        private string _passwordStrengthRegularExpression;
        private bool _requiresQuestionAndAnswer;
        private bool _requiresUniqueEmail;


        #region ------------属性----------------------


        public override string ApplicationName
        {
            get { return _applicationName; }
            // The setter enforces the same 255-character limit that Initialize applies to the
            // configured name, so a name set later cannot exceed what Initialize accepts.
            set
            {
                if (string.IsNullOrEmpty(value))
                    throw new ArgumentNullException("Provider application name not null.");

                if (value.Length > 255)
                    throw new ProviderException("Provider application name too long.");

                _applicationName = value;
            }
        }

        public override bool EnablePasswordReset
        {
            get { return _enablePasswordReset; }
        }

        public override bool EnablePasswordRetrieval
        {
            get { return _enablePasswordRetrieval; }
        }

        public override int MaxInvalidPasswordAttempts
        {
            get { return _maxInvalidPasswordAttempts; }
        }

        public override int MinRequiredNonAlphanumericCharacters
        {
            get { return _minRequiredNonAlphanumericCharacters; }
        }

        public override int MinRequiredPasswordLength
        {
            get { return _minRequiredPasswordLength; }
        }

        public override int PasswordAttemptWindow
        {
            get { return _passwordAttemptWindow; }
        }

        public override MembershipPasswordFormat PasswordFormat
        {
            get { return _passwordFormat; }
        }

        public override string PasswordStrengthRegularExpression
        {
            get { return _passwordStrengthRegularExpression; }
        }

        public override bool RequiresQuestionAndAnswer
        {
            get { return _requiresQuestionAndAnswer; }
        }

        public override bool RequiresUniqueEmail
        {
            get { return _requiresUniqueEmail; }
        }


        #endregion



        #region ------------重载MembershipProvider方法----------------------


        /// <summary>
        /// Each setting is read with a default when it is absent: password reset, question and
        /// answer, and unique email are on; retrieval is off; 5 invalid attempts; a window of 10; a
        /// minimum length of 7; and 1 non-alphanumeric character. Every recognised key is removed
        /// afterwards, so any key still left is reported as unrecognised.
        /// </summary>
        public override void Initialize(string name, NameValueCollection config)
        {
            if (config == null) throw new ArgumentNullException("config");

            // A null or empty name falls back to the class name, and an empty description is
            // replaced, before base.Initialize receives them.
            if (string.IsNullOrEmpty(name)) name = "HibernateMembershipProvider";

            if (string.IsNullOrEmpty(config["description"]))
            {
                config.Remove("description");
                config.Add("description", "GFC.Security Membership Provider");
            }

            // 这个基类方法确保所有指定属性已经被移除
            base.Initialize(name, config);

            // 读取配置
            _enablePasswordRetrieval = SecUtility.GetBooleanValue(config, "enablePasswordRetrieval", false);
            _enablePasswordReset = SecUtility.GetBooleanValue(config, "enablePasswordReset", true);
            _requiresQuestionAndAnswer = SecUtility.GetBooleanValue(config, "requiresQuestionAndAnswer", true);
            _requiresUniqueEmail = SecUtility.GetBooleanValue(config, "requiresUniqueEmail", true);
            _maxInvalidPasswordAttempts = SecUtility.GetIntValue(config, "maxInvalidPasswordAttempts", 5, false, 0);
            _passwordAttemptWindow = SecUtility.GetIntValue(config, "passwordAttemptWindow", 10, false, 0);
            _minRequiredPasswordLength = SecUtility.GetIntValue(config, "minRequiredPasswordLength", 7, false, 128);
            _minRequiredNonAlphanumericCharacters = SecUtility.GetIntValue(config,
                "minRequiredNonalphanumericCharacters", 1, true, 128);
            _passwordStrengthRegularExpression = config["passwordStrengthRegularExpression"];

            // A non-empty expression is compiled once here only to test that it is valid, so a bad
            // pattern fails at start-up with a ProviderException instead of on the first password
            // change. A missing expression becomes an empty string, which the length checks in
            // ChangePassword and CreateUser treat as no regex rule.
            if (_passwordStrengthRegularExpression != null)
            {
                _passwordStrengthRegularExpression = _passwordStrengthRegularExpression.Trim();
                if (_passwordStrengthRegularExpression.Length != 0)
                {
                    try
                    {
                        new Regex(_passwordStrengthRegularExpression);
                    }
                    catch (ArgumentException ex)
                    {
                        throw new ProviderException(ex.Message, ex);
                    }
                }
            }
            else
            {
                _passwordStrengthRegularExpression = string.Empty;
            }

            // Without a configured applicationName, SecUtility supplies a default name; either way
            // the length is checked before the application record is looked up or created.
            _applicationName = config["applicationName"];
            if (string.IsNullOrEmpty(_applicationName)) _applicationName = SecUtility.GetDefaultAppName();

            if (_applicationName.Length > 255)
                throw new ProviderException("Provider application name is too long, max length is 255.");

            //建立应用程序
            if (!ServiceLocator.ApplicationService.ApplicationExists(_applicationName))
                ServiceLocator.ApplicationService.CreateApplication(_applicationName);


            //确定密码格式
            string passwordFormat = config["passwordFormat"];
            // The format text must match exactly, case included; for example "hashed" in lower
            // case falls to the default branch and throws.
            if (passwordFormat == null) passwordFormat = "Hashed";

            switch (passwordFormat)
            {
                case "Clear":
                    _passwordFormat = MembershipPasswordFormat.Clear;
                    break;
                case "Encrypted":
                    _passwordFormat = MembershipPasswordFormat.Encrypted;
                    break;
                case "Hashed":
                    _passwordFormat = MembershipPasswordFormat.Hashed;
                    break;
                default:
                    throw new ProviderException("Bad password format.");
            }

            // A hash cannot be turned back into the password, so the combination of Hashed and
            // enablePasswordRetrieval is refused here rather than failing later inside
            // GetPassword.
            if (_passwordFormat == MembershipPasswordFormat.Hashed && EnablePasswordRetrieval)
                throw new ProviderException("Provider cannot retrieve hashed password.");

            config.Remove("applicationName");
            config.Remove("enablePasswordRetrieval");
            config.Remove("enablePasswordReset");
            config.Remove("requiresQuestionAndAnswer");
            config.Remove("requiresUniqueEmail");
            config.Remove("maxInvalidPasswordAttempts");
            config.Remove("passwordAttemptWindow");
            config.Remove("passwordFormat");
            config.Remove("name");
            config.Remove("description");
            config.Remove("minRequiredPasswordLength");
            config.Remove("minRequiredNonalphanumericCharacters");
            config.Remove("passwordStrengthRegularExpression");
            // Only the first leftover key is reported; an entry whose key is null or empty is not
            // rejected.
            if (config.Count > 0)
            {
                string key = config.GetKey(0);
                if (!string.IsNullOrEmpty(key))
                    throw new ProviderException("Provider unrecognized attribute: " + key);
            }

        } // end Initialize


        /// <summary>
        /// The old password is verified without touching login dates and without requiring
        /// approval, and a wrong old password returns false instead of throwing. Only after that is
        /// the new password checked against the length, character and regex rules and the
        /// ValidatingPassword event.
        /// </summary>
        public override bool ChangePassword(string username, string oldPassword, string newPassword)
        {
            //校正参数
            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");
            SecUtility.CheckParameter(ref oldPassword, true, true, false, 128, "oldPassword");
            SecUtility.CheckParameter(ref newPassword, true, true, false, 128, "newPassword");

            //检查密码正确性
            string passwordSalt;
            MembershipPasswordFormat passwordFormat;
            var isPasswordCorrect = CheckPassword(username, oldPassword, false, false, out passwordSalt, out passwordFormat);

            if (!isPasswordCorrect) return false;

            if (newPassword.Length < MinRequiredPasswordLength)
                throw new ArgumentException("New Password too short.");

            var numAlpha = 0;
            for (var index = 0; index < newPassword.Length; index++)
            {
                // numAlpha counts characters that are neither letters nor digits; for example
                // "abc!1$" gives 2, which meets a minimum of 1.
                if (!char.IsLetterOrDigit(newPassword, index)) numAlpha++;
            }

            if (numAlpha < MinRequiredNonAlphanumericCharacters)
                throw new ArgumentException("Password need more non alpha numeric chars.");

            if (PasswordStrengthRegularExpression.Length > 0)
            {
                if (!Regex.IsMatch(newPassword, PasswordStrengthRegularExpression))
                    throw new ArgumentException("Password does not match regular expression.");
            }

            // The new password reuses the salt and format already stored for the user (the out
            // values from CheckPassword), not the provider's configured format, so an account
            // keeps the format it was created with.
            var encodedPassword = EncodePassword(newPassword, passwordFormat, passwordSalt);

            // The limit applies to the encoded form; for example a 20-byte hash becomes 28 Base64
            // characters, while the Clear and Encrypted forms grow with the password itself.
            if (encodedPassword.Length > 128) throw new ArgumentException("Membership password too long.");

            var args = new ValidatePasswordEventArgs(username, newPassword, false);
            OnValidatingPassword(args);

            if (args.Cancel)
            {
                if (args.FailureInformation != null)
                    throw args.FailureInformation;

                throw new ArgumentException("Membership custom password validation failure.");
            }

            // 更新密码
            int status = ServiceLocator.UserService.UpdatePassword(_applicationName, username, encodedPassword, passwordSalt, passwordFormat, DateTime.UtcNow);

            // A nonzero status from the update becomes MembershipPasswordException for codes 2 to
            // 6 and 99, and ProviderException for every other code.
            if (status != 0)
            {
                var exceptionText = GetExceptionText(status);
                if (IsStatusDueToBadPassword(status))
                    throw new MembershipPasswordException(exceptionText);

                throw new ProviderException(exceptionText);
            }

            return true;
        }


        /// <summary>
        /// The current password must be correct before anything is changed; a wrong one returns
        /// false. The new answer is trimmed, lower-cased with the invariant culture and encoded
        /// with the user's own salt and format, so later comparisons ignore case and surrounding
        /// spaces.
        /// </summary>
        public override bool ChangePasswordQuestionAndAnswer(string username, string password, string newPasswordQuestion, string newPasswordAnswer)
        {
            //校正参数
            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");
            SecUtility.CheckParameter(ref password, true, true, false, 128, "password");

            //检查密码
            string passwordSalt;
            MembershipPasswordFormat passwordFormat;
            bool isPasswordCorrect = CheckPassword(username, password, false, false, out passwordSalt, out passwordFormat);

            if (!isPasswordCorrect) return false;


            //校正参数
            SecUtility.CheckParameter(ref newPasswordQuestion, RequiresQuestionAndAnswer, RequiresQuestionAndAnswer, false,
                255, "newPasswordQuestion");

            if (newPasswordAnswer != null)
                newPasswordAnswer = newPasswordAnswer.Trim();

            SecUtility.CheckParameter(ref newPasswordAnswer, RequiresQuestionAndAnswer, RequiresQuestionAndAnswer, false,
                128, "newPasswordAnswer");


            //更新密码问题和答案
            string encodedNewPasswordAnswer;
            if (!string.IsNullOrEmpty(newPasswordAnswer))
                encodedNewPasswordAnswer = EncodePassword(newPasswordAnswer.ToLower(CultureInfo.InvariantCulture),
                    passwordFormat, passwordSalt);
            else
                encodedNewPasswordAnswer = newPasswordAnswer;

            // The length check is repeated on the encoded answer because encoding can make it
            // longer than the 128 characters allowed for the plain answer.
            SecUtility.CheckParameter(ref encodedNewPasswordAnswer, _requiresQuestionAndAnswer, _requiresQuestionAndAnswer,
                false, 128, "newPasswordAnswer");

            int status = ServiceLocator.UserService.ChangePasswordQuestionAndAnswer(_applicationName, username, newPasswordQuestion, encodedNewPasswordAnswer);

            if (status != 0) throw new ProviderException(GetExceptionText(status));

            return true;
        }


        /// <summary>
        /// The checks run in a fixed order, and each failure sets a MembershipCreateStatus and
        /// returns null. The password is encoded before the complexity rules are applied, so an
        /// encoded form longer than 128 characters is rejected first. A fresh salt is generated per
        /// user and shared by the password and the answer.
        /// </summary>
        public override MembershipUser CreateUser(string username, string password, string email, string passwordQuestion, string passwordAnswer, bool isApproved, object providerUserKey, out MembershipCreateStatus status)
        {
            int id;
            string salt;
            string encodedPasswordAnswer;

            //校正参数
            if (!SecUtility.ValidateParameter(ref password, true, true, false, 128))
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            salt = GenerateSalt();
            var encodedPassword = EncodePassword(password, _passwordFormat, salt);
            if (encodedPassword.Length > 128)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            //校验密码提示答案
            if (passwordAnswer != null)
            {
                passwordAnswer = passwordAnswer.Trim();
            }
            if (!string.IsNullOrEmpty(passwordAnswer))
            {
                if (passwordAnswer.Length > 128)
                {
                    status = MembershipCreateStatus.InvalidAnswer;
                    return null;
                }
                // Answers are stored lower-cased with the invariant culture, matching how
                // ChangePasswordQuestionAndAnswer, ResetPassword and GetEncodedPasswordAnswer
                // encode an answer before it is compared.
                encodedPasswordAnswer = EncodePassword(passwordAnswer.ToLower(CultureInfo.InvariantCulture), _passwordFormat, salt);
            }
            else
            {
                encodedPasswordAnswer = passwordAnswer;
            }

            if (!SecUtility.ValidateParameter(ref encodedPasswordAnswer, _requiresQuestionAndAnswer, true, false, 128))
            {
                status = MembershipCreateStatus.InvalidAnswer;
                return null;
            }

            //校验用户名
            if (!SecUtility.ValidateParameter(ref username, true, true, true, 255))
            {
                status = MembershipCreateStatus.InvalidUserName;
                return null;
            }

            //校验Email
            if (!SecUtility.ValidateParameter(ref email, _requiresUniqueEmail, _requiresUniqueEmail, false, 255))
            {
                status = MembershipCreateStatus.InvalidEmail;
                return null;
            }

            //校验密码提示问题
            if (!SecUtility.ValidateParameter(ref passwordQuestion, _requiresQuestionAndAnswer, true, false, 255))
            {
                status = MembershipCreateStatus.InvalidQuestion;
                return null;
            }

            //校验ID
            if (!(providerUserKey == null || (providerUserKey is int)))
            {
                status = MembershipCreateStatus.InvalidProviderUserKey;
                return null;
            }

            //检查密码格式（长度和复杂性）
            if (password.Length < _minRequiredPasswordLength)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            var numAlpha = 0;
            for (var index = 0; index < password.Length; index++)
            {
                if (!char.IsLetterOrDigit(password, index))
                    numAlpha++;
            }

            if (numAlpha < _minRequiredNonAlphanumericCharacters)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }

            if (_passwordStrengthRegularExpression.Length > 0)
            {
                if (!Regex.IsMatch(password, _passwordStrengthRegularExpression))
                {
                    status = MembershipCreateStatus.InvalidPassword;
                    return null;
                }
            }

            var args = new ValidatePasswordEventArgs(username, password, true);
            OnValidatingPassword(args);

            if (args.Cancel)
            {
                status = MembershipCreateStatus.InvalidPassword;
                return null;
            }


            // Milliseconds are dropped, so all four dates stored and returned are equal whole
            // seconds.
            var currentTimeUtc = RoundToSeconds(DateTime.UtcNow);

            // 新建用户
            status = (MembershipCreateStatus)CreateUser(_applicationName, username, encodedPassword, salt, email,
                passwordQuestion, encodedPasswordAnswer, isApproved, _requiresUniqueEmail, _passwordFormat, currentTimeUtc, out id);

            if (status != MembershipCreateStatus.Success) return null;

            //新建成员资格用户返回成功
            currentTimeUtc = currentTimeUtc.ToLocalTime();

            return new MembershipUser(Name, username, id, email, passwordQuestion, null, isApproved, false, currentTimeUtc, currentTimeUtc, currentTimeUtc, currentTimeUtc, new DateTime(1754, 1, 1));
        }


        /// <summary>
        /// Any nonzero status from the service is reported as false rather than thrown, so callers
        /// cannot tell a missing user from another failure.
        /// </summary>
        public override bool DeleteUser(string username, bool deleteAllRelatedData)
        {
            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");

            int status = ServiceLocator.UserService.DeleteUser(_applicationName, username, deleteAllRelatedData);

            if (status != 0) return false;

            return true;
        }


        /// <summary>
        /// The paging arguments are checked in long arithmetic. For example, pageIndex 2 with
        /// pageSize 50 gives startIndex 100 and endIndex 149. A pair such as 100000 and 100000
        /// would overflow int, but here it gives 9999999999 in long and is rejected.
        /// </summary>
        public override MembershipUserCollection FindUsersByEmail(string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            SecUtility.CheckParameter(ref emailToMatch, false, false, false, 128, "emailToMatch");
            var memberships = new MembershipUserCollection();

            if (pageIndex < 0)
                throw new ArgumentException("PageIndex bad.");

            if (pageSize < 1)
                throw new ArgumentException("PageSize bad.");

            var startIndex = (pageIndex * (long)pageSize);
            var endIndex = (startIndex + pageSize) - 1L;
            if (endIndex > int.MaxValue)
                throw new ArgumentException("PageIndex,pageSize bad.");

            var users = ServiceLocator.UserService.FindUsersByEmail(_applicationName, emailToMatch, pageIndex, pageSize, out totalRecords);

            // Every stored date is converted from UTC to local time when it is copied into the
            // MembershipUser, the reverse of the ToUniversalTime calls in UpdateUser.
            foreach (User item in users)
            {
                var membershipUser = new MembershipUser(Name, item.Username, item.ID, item.Email, item.PasswordQuestion, item.Comment, item.IsApproved, item.IsLockedOut, item.CreateDate.ToLocalTime(),
                    item.LastLoginDate.ToLocalTime(), item.LastActivityDate.ToLocalTime(), item.LastPasswordChangedDate.ToLocalTime(), item.LastLockoutDate.ToLocalTime());
                memberships.Add(membershipUser);
            }


            return memberships;
        }


        /// <summary>
        /// Same paging guard and mapping as FindUsersByEmail, but the username pattern is checked
        /// with different SecUtility flags and a 255 limit.
        /// </summary>
        public override MembershipUserCollection FindUsersByName(string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            SecUtility.CheckParameter(ref usernameToMatch, true, true, false, 255, "usernameToMatch");

            var memberships = new MembershipUserCollection();
            if (pageIndex < 0)
                throw new ArgumentException("PageIndex bad.");

            if (pageSize < 1)
                throw new ArgumentException("PageSize bad.");

            var startIndex = (pageIndex * (long)pageSize);
            var endIndex = (startIndex + pageSize) - 1L;
            if (endIndex > int.MaxValue)
                throw new ArgumentException("PageIndex,pageSize bad.");


            var users = ServiceLocator.UserService.FindUsersByName(_applicationName, usernameToMatch, pageIndex, pageSize, out totalRecords);

            foreach (User item in users)
            {
                var membershipUser = new MembershipUser(Name, item.Username, item.ID, item.Email, item.PasswordQuestion, item.Comment, item.IsApproved, item.IsLockedOut, item.CreateDate.ToLocalTime(),
                    item.LastLoginDate.ToLocalTime(), item.LastActivityDate.ToLocalTime(), item.LastPasswordChangedDate.ToLocalTime(), item.LastLockoutDate.ToLocalTime());
                memberships.Add(membershipUser);
            }

            return memberships;
        }


        /// <summary>
        /// The service reports the count as a long; Convert.ToInt32 throws OverflowException if the
        /// count exceeds int.MaxValue.
        /// </summary>
        public override MembershipUserCollection GetAllUsers(int pageIndex, int pageSize, out int totalRecords)
        {
            var memberships = new MembershipUserCollection();
            if (pageIndex < 0)
                throw new ArgumentException("PageIndex bad.");

            if (pageSize < 1)
                throw new ArgumentException("PageSize bad.");

            var startIndex = (pageIndex * (long)pageSize);
            var endIndex = (startIndex + pageSize) - 1L;
            if (endIndex > int.MaxValue)
                throw new ArgumentException("PageIndex,pageSize bad.");

            long totalCount;
            var users = ServiceLocator.UserService.GetAllUsers(_applicationName, pageIndex, pageSize, out totalCount);


            totalRecords = Convert.ToInt32(totalCount);

            foreach (User item in users)
            {
                var membershipUser = new MembershipUser(Name, item.Username, item.ID, item.Email, item.PasswordQuestion, item.Comment, item.IsApproved, item.IsLockedOut, item.CreateDate.ToLocalTime(), item.LastLoginDate.ToLocalTime(), item.LastActivityDate.ToLocalTime(), item.LastPasswordChangedDate.ToLocalTime(), item.LastLockoutDate.ToLocalTime());
                memberships.Add(membershipUser);
            }

            return memberships;
        }


        public override int GetNumberOfUsersOnline()
        {
            // Membership.UserIsOnlineTimeWindow comes from the membership configuration section,
            // and the current UTC time is passed so the service can measure activity against it.
            return ServiceLocator.UserService.GetNumberOfUsersOnline(_applicationName, Membership.UserIsOnlineTimeWindow, DateTime.UtcNow);
        }



        /// <summary>
        /// Retrieval must be enabled, which Initialize only allows for the Clear or Encrypted
        /// formats. The answer is encoded the way it was stored, and the service checks it and
        /// returns the stored password, or null with a status code. The attempt limit and window
        /// are passed so the service can count wrong answers.
        /// </summary>
        public override string GetPassword(string username, string passwordAnswer)
        {
            if (!_enablePasswordRetrieval) throw new NotSupportedException("Membership password retrieval not supported.");

            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");

            // The answer is encoded with the user's stored salt and format, so it can be compared
            // with the encoded answer saved by CreateUser or ChangePasswordQuestionAndAnswer.
            var encodedPasswordAnswer = GetEncodedPasswordAnswer(username, passwordAnswer);

            SecUtility.CheckParameter(ref encodedPasswordAnswer, _requiresQuestionAndAnswer, _requiresQuestionAndAnswer, false, 128, "passwordAnswer");

            var passwordFormat = MembershipPasswordFormat.Clear;
            var status = 0;
            var password = ServiceLocator.UserService.GetPassword(_applicationName, username, encodedPasswordAnswer, _requiresQuestionAndAnswer, _maxInvalidPasswordAttempts, _passwordAttemptWindow, out passwordFormat, out status, DateTime.UtcNow);

            if (password == null)
            {
                var exceptionText = GetExceptionText(status);

                if (IsStatusDueToBadPassword(status))
                    throw new MembershipPasswordException(exceptionText);
                throw new ProviderException(exceptionText);
            }

            // Decoding uses the format returned by the service for this user, not the provider's
            // configured format.
            return UnEncodePassword(password, passwordFormat);
        }


        public override MembershipUser GetUser(string username, bool userIsOnline)
        {
            // This overload passes different SecUtility flags from the other username checks, and
            // it returns null for an unknown user instead of throwing.
            SecUtility.CheckParameter(ref username, true, false, true, 255, "username");

            var user = ServiceLocator.UserService.GetUserByName(_applicationName, username, userIsOnline, DateTime.UtcNow);

            if (user != null)
            {
                return new MembershipUser(Name, user.Username, user.ID, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreateDate.ToLocalTime(), user.LastLoginDate.ToLocalTime(), user.LastActivityDate.ToLocalTime(), user.LastPasswordChangedDate.ToLocalTime(), user.LastLockoutDate.ToLocalTime());
            }

            return null;
        }


        public override MembershipUser GetUser(object providerUserKey, bool userIsOnline)
        {
            if (providerUserKey == null)
                throw new ArgumentNullException("providerUserKey.");

            // Only int keys are valid, matching the int IDs that CreateUser returns as
            // ProviderUserKey.
            if (!(providerUserKey is int))
                throw new ArgumentException("Membership invalid provider userKey.");


            var user = ServiceLocator.UserService.GetUserByUserID((int)providerUserKey, userIsOnline, DateTime.UtcNow);

            if (user != null)
            {
                return new MembershipUser(Name, user.Username, user.ID, user.Email, user.PasswordQuestion, user.Comment, user.IsApproved, user.IsLockedOut, user.CreateDate.ToLocalTime(),
                    user.LastLoginDate.ToLocalTime(), user.LastActivityDate.ToLocalTime(), user.LastPasswordChangedDate.ToLocalTime(), user.LastLockoutDate.ToLocalTime());
            }

            return null;
        }


        public override string GetUserNameByEmail(string email)
        {
            SecUtility.CheckParameter(ref email, false, false, false, 128, "email");

            var users = ServiceLocator.UserService.GetUsersByEmail(_applicationName, email);

            // When unique email is required, more than one match is treated as corrupt data and
            // throws; otherwise the first user in the returned list wins, and null means no match.
            if (_requiresUniqueEmail && users.Count > 1)
                throw new ProviderException("Membership more than one_user with email.");

            if (users.Count == 0) return null;

            return ((User)users[0]).Username;
        }


        /// <summary>
        /// The stored salt and format are loaded first. A locked-out user (status 99) raises
        /// MembershipPasswordException, and an unknown user (status 1) raises ProviderException. On
        /// success the supplied answer and a generated password are both encoded with the user's
        /// existing salt and format, and the service applies the reset and checks the answer.
        /// </summary>
        public override string ResetPassword(string username, string passwordAnswer)
        {
            int status;
            string password;
            MembershipPasswordFormat passwordFormat;
            string passwordSalt;
            int failedPasswordAttemptCount;
            int failedPasswordAnswerAttemptCount;
            bool isApproved;
            DateTime lastLoginDate;
            DateTime lastActivityDate;
            string encodedPasswordAnswer;

            if (!EnablePasswordReset)
                throw new NotSupportedException("Not configured to support password resets.");

            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");

            GetPasswordWithFormat(_applicationName, username, false, out status, out password, out passwordFormat, out passwordSalt,
                out failedPasswordAttemptCount, out failedPasswordAnswerAttemptCount, out isApproved, out lastLoginDate, out lastActivityDate);

            if (status == 0)
            {
                if (passwordAnswer != null)
                    passwordAnswer = passwordAnswer.Trim();
                if (!string.IsNullOrEmpty(passwordAnswer))
                    encodedPasswordAnswer = EncodePassword(passwordAnswer.ToLower(CultureInfo.InvariantCulture), passwordFormat, passwordSalt);
                else
                    encodedPasswordAnswer = passwordAnswer;

                // The length check runs on the encoded answer, the same rule used in
                // ChangePasswordQuestionAndAnswer and GetPassword.
                SecUtility.CheckParameter(ref encodedPasswordAnswer, _requiresQuestionAndAnswer, _requiresQuestionAndAnswer,
                    false, 128, "passwordAnswer");

                var newPassword = GeneratePassword();
                var args = new ValidatePasswordEventArgs(username, newPassword, false);
                OnValidatingPassword(args);

                if (args.Cancel)
                {
                    if (args.FailureInformation != null)
                        throw args.FailureInformation;

                    throw new ProviderException("Membership custom password validation failure.");
                }

                status = ServiceLocator.UserService.ResetPassword(_applicationName, username, EncodePassword(newPassword, passwordFormat, passwordSalt), _maxInvalidPasswordAttempts, _passwordAttemptWindow,
                    passwordSalt, passwordFormat, encodedPasswordAnswer, DateTime.UtcNow);

                if (status != 0)
                {
                    var exceptionText = GetExceptionText(status);

                    if (IsStatusDueToBadPassword(status))
                        throw new MembershipPasswordException(exceptionText);
                    throw new ProviderException(exceptionText);
                }

                // The plain generated password is returned to the caller; only its encoded form is
                // stored.
                return newPassword;
            }

            if (IsStatusDueToBadPassword(status)) throw new MembershipPasswordException(GetExceptionText(status));

            throw new ProviderException(GetExceptionText(status));
        }


        public override bool UnlockUser(string username)
        {
            SecUtility.CheckParameter(ref username, true, true, true, 255, "username");


            // Status 0 means the service unlocked the account; any other code, such as an unknown
            // user, gives false.
            var status = ServiceLocator.UserService.UnlockUser(_applicationName, username);

            if (status == 0) return true;

            return false;
        }


        public override void UpdateUser(MembershipUser user)
        {
            if (user == null)
                throw new ArgumentNullException("user.");

            // The email is copied into a local because a property cannot be passed by ref; the
            // value checked by CheckParameter is then written back to the user before saving.
            var email = user.Email;
            SecUtility.CheckParameter(ref email, _requiresUniqueEmail, _requiresUniqueEmail, false, 255, "email");

            user.Email = email;

            // Local dates are converted back to UTC for storage, mirroring the ToLocalTime
            // conversions made when users are read.
            var status = ServiceLocator.UserService.UpdateUser(_applicationName, user.UserName, user.Email, user.Comment, user.IsApproved, user.LastLoginDate.ToUniversalTime(), user.LastActivityDate.ToUniversalTime(), _requiresUniqueEmail);

            if (status != 0) throw new ProviderException(GetExceptionText(status));
        }


        public override bool ValidateUser(string username, string password)
        {
            // The conditions short-circuit, so CheckPassword only runs when both arguments pass.
            // Its true, true arguments update the login and activity dates and reject unapproved
            // users.
            if (SecUtility.ValidateParameter(ref username, true, true, true, 255)
                && SecUtility.ValidateParameter(ref password, true, true, false, 128)
                && CheckPassword(username, password, true, true)) return true;

            return false;
        }


        #endregion



        #region ------------函数成员1--------------------


        /// <summary>
        /// Codes 2 to 6 and 99 (lockout) count as password or answer problems; for example 3 gives
        /// true, while 1 (user not found) and 7 (invalid email) give false.
        /// </summary>
        private bool IsStatusDueToBadPassword(int status)
        {
            if ((status >= 2 && status <= 6) || status == 99)
                return true;

            return false;
        }


        /// <summary>
        /// The 16 random bytes become a 24-character Base64 string; UnEncodePassword relies on this
        /// 16-byte length when it strips the salt.
        /// </summary>
        private string GenerateSalt()
        {
            var data = new byte[16];
            new RNGCryptoServiceProvider().GetBytes(data);

            return Convert.ToBase64String(data);
        }


        private DateTime RoundToSeconds(DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, dt.Day, dt.Hour, dt.Minute, dt.Second);
        }


        /// <summary>
        /// An empty or whitespace answer is returned as it is, trimmed, with no lookup. Otherwise
        /// the user's salt and format are loaded, and a lookup failure throws ProviderException.
        /// </summary>
        private string GetEncodedPasswordAnswer(string username, string passwordAnswer)
        {
            int status;
            string password;
            MembershipPasswordFormat passwordFormat;
            string passwordSalt;
            int failedPasswordAttemptCount;
            int failedPasswordAnswerAttemptCount;
            bool isApproved;
            DateTime lastLoginDate;
            DateTime lastActivityDate;

            if (passwordAnswer != null) passwordAnswer = passwordAnswer.Trim();

            if (!string.IsNullOrEmpty(passwordAnswer))
            {
                GetPasswordWithFormat(_applicationName, username, false, out status, out password, out passwordFormat, out passwordSalt,
                    out failedPasswordAttemptCount, out failedPasswordAnswerAttemptCount, out isApproved, out lastLoginDate, out lastActivityDate);
                if (status != 0) throw new ProviderException(GetExceptionText(status));

                return EncodePassword(passwordAnswer.ToLower(CultureInfo.InvariantCulture), passwordFormat, passwordSalt);
            }

            return passwordAnswer;
        }


        private string GeneratePassword()
        {
            // The generated length is at least 14; for example a minimum of 7 gives 14 and a
            // minimum of 20 gives 20. The non-alphanumeric minimum is passed on unchanged.
            return Membership.GeneratePassword((_minRequiredPasswordLength < 14) ? 14 : _minRequiredPasswordLength, _minRequiredNonAlphanumericCharacters);
        }



        /// <summary>
        /// Clear returns the input untouched. Otherwise the decoded salt bytes are placed before
        /// the UTF-16 password bytes; for example a 16-byte salt and "abc" (6 bytes) give 22 bytes.
        /// These are then hashed or encrypted and returned as Base64. The salt must be valid Base64
        /// for the other formats.
        /// </summary>
        private string EncodePassword(string pass, MembershipPasswordFormat passwordFormat, string salt)
        {
            if (passwordFormat == MembershipPasswordFormat.Clear) return pass;

            var bytes = Encoding.Unicode.GetBytes(pass);
            var saltBytes = Convert.FromBase64String(salt);

            var saltedPassword = new byte[saltBytes.Length + bytes.Length];

            byte[] buffer;

            Buffer.BlockCopy(saltBytes, 0, saltedPassword, 0, saltBytes.Length);
            Buffer.BlockCopy(bytes, 0, saltedPassword, saltBytes.Length, bytes.Length);

            if (passwordFormat == MembershipPasswordFormat.Hashed)
            {
                // The algorithm name comes from Membership.HashAlgorithmType, so changing that
                // setting stops existing hashes from matching.
                var algorithm = HashAlgorithm.Create(Membership.HashAlgorithmType);

                if (algorithm == null)
                    throw new ProviderException("Could not create a hash algorithm");

                buffer = algorithm.ComputeHash(saltedPassword);
            }
            else
            {
                // EncryptPassword is the MembershipProvider base method, which encrypts with the
                // configured machine key.
                buffer = EncryptPassword(saltedPassword);
            }

            return Convert.ToBase64String(buffer);
        }


        /// <summary>
        /// This only reverses the Encrypted format. The decrypted bytes are the salt followed by
        /// the UTF-16 password, so the first 16 bytes (the length GenerateSalt produces) are
        /// skipped.
        /// </summary>
        private string UnEncodePassword(string pass, MembershipPasswordFormat passwordFormat)
        {
            switch (passwordFormat)
            {
                case MembershipPasswordFormat.Clear:
                    return pass;

                case MembershipPasswordFormat.Hashed:
                    throw new ProviderException("Provider can not decode hashed password");
            }

            var buffer = DecryptPassword(Convert.FromBase64String(pass));
            if (buffer == null) return null;

            return Encoding.Unicode.GetString(buffer, 16, buffer.Length - 16);
        }


        /// <summary>
        /// This overload is for callers that need only the result and discard the salt and format.
        /// </summary>
        private bool CheckPassword(string username, string password, bool updateLastLoginActivityDate, bool failIfNotApproved)
        {
            string salt;
            MembershipPasswordFormat passwordFormat;

            return CheckPassword(username, password, updateLastLoginActivityDate, failIfNotApproved, out salt, out passwordFormat);
        }


        /// <summary>
        /// A missing or locked-out user, or an unapproved user when failIfNotApproved is set, gives
        /// false without recording an attempt. The supplied password is encoded with the stored
        /// salt and format and compared as an exact string.
        /// </summary>
        private bool CheckPassword(string username, string password, bool updateLastLoginActivityDate, bool failIfNotApproved, out string salt, out MembershipPasswordFormat passwordFormat)
        {
            int status;
            string pass;
            int failedPasswordAttemptCount;
            int failedPasswordAnswerAttemptCount;
            bool isApproved;
            DateTime lastLoginDate;
            DateTime lastActivityDate;

            GetPasswordWithFormat(_applicationName, username, updateLastLoginActivityDate, out status, out pass, out passwordFormat, out salt,
                out failedPasswordAttemptCount, out failedPasswordAnswerAttemptCount, out isApproved, out lastLoginDate, out lastActivityDate);

            if (status != 0) return false;

            if (!isApproved && failIfNotApproved) return false;

            password = EncodePassword(password, passwordFormat, salt);


            var isPasswordCorrect = password.Equals(pass);
            // If the password matches and no failed attempts are recorded, the method returns at
            // once; otherwise the result is reported to UpdateUserInfo with the attempt window and
            // limit, so both failures and a success after earlier failures reach the service.
            if ((isPasswordCorrect && failedPasswordAttemptCount == 0) && failedPasswordAnswerAttemptCount == 0)
            {
                return true;
            }


            ServiceLocator.UserService.UpdateUserInfo(_applicationName, username, isPasswordCorrect, _passwordAttemptWindow, _maxInvalidPasswordAttempts, updateLastLoginActivityDate, DateTime.UtcNow);

            return isPasswordCorrect;
        }


        #endregion



        #region ------------函数成员2------------------


        /// <summary>
        /// This maps the numeric status codes used by the UserService calls and
        /// GetPasswordWithFormat to messages; 0 gives an empty string, and any code not listed
        /// gives a generic provider error.
        /// </summary>
        private string GetExceptionText(int status)
        {
            string text;
            switch (status)
            {
                case 0:
                    return string.Empty;

                case 1:
                    text = "Membership user not found.";
                    break;

                case 2:
                    text = "Membership wrong password.";
                    break;

                case 3:
                    text = "Membership wrong answer.";
                    break;

                case 4:
                    text = "Membership invalid password.";
                    break;

                case 5:
                    text = "Membership invalid question.";
                    break;

                case 6:
                    text = "Membership invalid answer.";
                    break;

                case 7:
                    text = "Membership invalid email.";
                    break;

                case 99:
                    text = "Membership account lock out.";
                    break;

                default:
                    text = "Provider error.";
                    break;
            }

            return text;
        }


        /// <summary>
        /// The ID is -1 unless the insert succeeds. The username and then, when required, the email
        /// are checked for duplicates before a User is built. The fixed early date marks lockout
        /// and failed-attempt windows that have not yet happened. Success is judged only by the
        /// service assigning a positive ID to the object passed in.
        /// </summary>
        private int CreateUser(string applicationName, string username, string password, string passwordSalt, string email,
            string passwordQuestion, string passwordAnswer, bool isApproved, bool uniqueEmail, MembershipPasswordFormat passwordFormat, DateTime currentTimeUtc,
            out int userID)
        {
            userID = -1;

            var user = ServiceLocator.UserService.GetUserByName(applicationName, username);
            if (user != null) return (int)MembershipCreateStatus.DuplicateUserName;


            if (uniqueEmail && ServiceLocator.UserService.GetUsersByEmail(applicationName, email).Count > 0)
                return (int)MembershipCreateStatus.DuplicateEmail;


            user = new User();

            user.Username = username;
            user.Email = email;
            user.Password = password;
            user.PasswordFormat = passwordFormat;
            user.PasswordSalt = passwordSalt;
            user.PasswordQuestion = passwordQuestion;
            user.PasswordAnswer = passwordAnswer;
            user.IsAnonymous = false;
            user.IsApproved = isApproved;
            user.IsLockedOut = false;
            user.CreateDate = currentTimeUtc;
            user.LastActivityDate = currentTimeUtc;
            user.LastLoginDate = currentTimeUtc;
            user.LastPasswordChangedDate = currentTimeUtc;
            user.LastLockoutDate = new DateTime(1754, 1, 1);
            user.FailedPasswordAttemptCount = 0;
            user.FailedPasswordAttemptWindowStart = new DateTime(1754, 1, 1);
            user.FailedPasswordAnswerAttemptCount = 0;
            user.FailedPasswordAnswerAttemptWindowStart = new DateTime(1754, 1, 1);

            user.Application = ServiceLocator.ApplicationService.GetApplication(applicationName);

            ServiceLocator.UserService.CreateUser(user);


            if (user.ID > 0)
            {
                userID = user.ID;
                return (int)MembershipCreateStatus.Success;
            }

            return (int)MembershipCreateStatus.ProviderError;
        }


        /// <summary>
        /// A locked-out account is treated like a missing one and returns no data, with status 99
        /// if locked and 1 if not found, so no caller can check a password against it. For an
        /// approved user, the login and activity dates are saved when requested, before any
        /// password is compared.
        /// </summary>
        private void GetPasswordWithFormat(string applicationName, string username, bool updateLastLoginActivityDate, out int status, out string password,
            out MembershipPasswordFormat passwordFormat, out string passwordSalt, out int failedPasswordAttemptCount, out int failedPasswordAnswerAttemptCount,
            out bool isApproved, out DateTime lastLoginDate, out DateTime lastActivityDate)
        {
            var user = ServiceLocator.UserService.GetUserByName(applicationName, username);

            if (user != null && !user.IsLockedOut)
            {
                if (updateLastLoginActivityDate && user.IsApproved)
                {
                    user.LastActivityDate = DateTime.UtcNow;
                    user.LastLoginDate = DateTime.UtcNow;
                    ServiceLocator.UserService.UpdateUser(user);
                }

                password = user.Password;
                passwordFormat = user.PasswordFormat;
                passwordSalt = user.PasswordSalt;
                failedPasswordAttemptCount = user.FailedPasswordAttemptCount;
                failedPasswordAnswerAttemptCount = user.FailedPasswordAnswerAttemptCount;
                isApproved = user.IsApproved;
                lastLoginDate = user.LastLoginDate;
                lastActivityDate = user.LastActivityDate;

                status = 0;
            }
            else
            {
                password = null;
                passwordFormat = MembershipPasswordFormat.Clear;
                passwordSalt = null;
                failedPasswordAttemptCount = 0;
                failedPasswordAnswerAttemptCount = 0;
                isApproved = false;
                lastLoginDate = DateTime.UtcNow;
                lastActivityDate = DateTime.UtcNow;
                status = (user != null) ? 99 : 1;
            }
        }

        #endregion



    }
}
