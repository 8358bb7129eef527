/*
 * Persistent entity for one member account of an Application, holding the fields an ASP.NET
 * membership provider works with. These are the credentials and their storage format, the password
 * question and answer, approval and lockout flags, activity timestamps, and failed-attempt
 * counters with their window start times. Every member is virtual so NHibernate can proxy it. The
 * Roles list links the user to Role entities, and UserDao joins across it. Equality and hashing
 * follow the ID, with a special case for unsaved users.
 */
using System;
using System.Web.Security;

namespace Ixtedex.SalaryPrj.Security.DomainModel
{
    [Serializable]
    public class User
    {
        int                 _id;
        string              _username;
        string              _email;
        string              _password;
        /// <summary>
        /// MembershipPasswordFormat from System.Web.Security states whether Password holds clear,
        /// hashed or encrypted text.
        /// </summary>
        MembershipPasswordFormat _passwordFormat;
        string              _passwordSalt;
        string              _passwordQuestion;
        string              _passwordAnswer;
        /// <summary>
        /// IsAnonymous is one of the filters in the three-argument UserDao.GetInactiveUsers.
        /// </summary>
        bool                _isAnonymous;
        bool                _isApproved;
        bool                _isLockedOut;
        DateTime            _createDate;
        /// <summary>
        /// LastActivityDate drives UserDao's inactivity and active-count queries, which compare it
        /// with &lt; and &gt; respectively.
        /// </summary>
        DateTime            _lastActivityDate;
        DateTime            _lastLoginDate;
        DateTime            _lastPasswordChangedDate;
        DateTime            _lastLockoutDate;
        /// <summary>
        /// This class only stores the attempt counters and their window starts; it changes none of
        /// them itself.
        /// </summary>
        int                 _failedPasswordAttemptCount;
        DateTime            _failedPasswordAttemptWindowStart;
        int                 _failedPasswordAnswerAttemptCount;
        DateTime            _failedPasswordAnswerAttemptWindowStart;
        string              _comment;

        Application         _application;

        /// <summary>
        /// Holds Role objects: UserDao's join user.Roles role compares its elements with a Role
        /// parameter.
        /// </summary>
        System.Collections.IList _roles;


        /// <summary>
        /// The unique row Id of a user model
        /// </summary>
        public virtual int ID
        {
            get { return _id; }
            set { _id = value; }
        }

        public virtual string Username
        {
            get { return _username; }
            set { _username = value; }
        }

        public virtual string Email
        {
            get { return _email; }
            set { _email = value; }
        }

        /// <summary>
        /// The setter stores the value as given; its form depends on PasswordFormat.
        /// </summary>
        public virtual string Password
        {
            get { return _password; }
            set { _password = value; }
        }

        public virtual MembershipPasswordFormat PasswordFormat
        {
            get { return _passwordFormat; }
            set { _passwordFormat = value; }
        }

        public virtual string PasswordSalt
        {
            get { return _passwordSalt; }
            set { _passwordSalt = value; }
        }

        public virtual string PasswordQuestion
        {
            get { return _passwordQuestion; }
            set { _passwordQuestion = value; }
        }

        public virtual string PasswordAnswer
        {
            get { return _passwordAnswer; }
            set { _passwordAnswer = value; }
        }

        public virtual bool IsAnonymous
        {
            get { return _isAnonymous; }
            set { _isAnonymous = value; }
        }

        public virtual bool IsApproved
        {
            get { return _isApproved; }
            set { _isApproved = value; }
        }

        public virtual bool IsLockedOut
        {
            get { return _isLockedOut; }
            set { _isLockedOut = value; }
        }

        public virtual DateTime CreateDate
        {
            get { return _createDate; }
            set { _createDate = value; }
        }

        public virtual DateTime LastActivityDate
        {
            get { return _lastActivityDate; }
            set { _lastActivityDate = value; }
        }

        public virtual DateTime LastLoginDate
        {
            get { return _lastLoginDate; }
            set { _lastLoginDate = value; }
        }

        public virtual DateTime LastPasswordChangedDate
        {
            get { return _lastPasswordChangedDate; }
            set { _lastPasswordChangedDate = value; }
        }

        public virtual DateTime LastLockoutDate
        {
            get { return _lastLockoutDate; }
            set { _lastLockoutDate = value; }
        }

        public virtual int FailedPasswordAttemptCount
        {
            get { return _failedPasswordAttemptCount; }
            set { _failedPasswordAttemptCount = value; }
        }

        public virtual DateTime FailedPasswordAttemptWindowStart
        {
            get { return _failedPasswordAttemptWindowStart; }
            set { _failedPasswordAttemptWindowStart = value; }
        }

        public virtual int FailedPasswordAnswerAttemptCount
        {
            get { return _failedPasswordAnswerAttemptCount; }
            set { _failedPasswordAnswerAttemptCount = value; }
        }

        public virtual DateTime FailedPasswordAnswerAttemptWindowStart
        {
            get { return _failedPasswordAnswerAttemptWindowStart; }
            set { _failedPasswordAnswerAttemptWindowStart = value; }
        }

        public virtual string Comment
        {
            get { return _comment; }
            set { _comment = value; }
        }

        public virtual Application Application
        {
            get { return _application; }
            set { _application = value; }
        }

        public virtual System.Collections.IList Roles
        {
            get { return _roles; }
            set { _roles = value; }
        }

        public User()
        {
            // ID -1 marks a user not yet saved, and Equals relies on this value.
            _id = -1;
            _username = string.Empty;

            // Starting with an empty list keeps Roles non-null for new users; NHibernate can wrap a
            // generic list, not an ArrayList.
            _roles = new System.Collections.Generic.List<object>();
        }

        public User(MembershipUser user)
        {
        }

        public override string ToString()
        {
            // Gives the username, which is empty rather than null for a new user.
            return _username;
        }

        public override bool Equals(object obj)
        {
            // For example, a saved user with ID 7 equals another instance with ID 7, while two new
            // users at -1 are equal only if they are the same reference.
            User user = obj as User;

            // Equality is by ID; an unsaved user (ID -1) equals only itself.
            if (user == null || user.ID != _id || (_id == -1 && user != this))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hashes the ID, as Equals compares it.
        /// </summary>
        public override int GetHashCode()
        {
            // Every unsaved user gets the same hash, which is allowed because equal objects still
            // share a hash; changing the ID after insertion into a hashed collection leaves the
            // user under its old hash.
            return _id.GetHashCode();
        }

    }
}
