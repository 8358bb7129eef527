/*
 * Data access for User records, each scoped to one Application, through the inherited Spring
 * NHibernate template. Simple reads use template Find with positional parameters. The paged
 * variants pass a GetObjectsCallback to template Execute, which builds the NHibernate query itself
 * so it can set a first row and a row limit. They then run a separate count query with the same
 * filters to get the total. Name and email searches wrap the input in % wildcards for a substring
 * LIKE, and create, update and delete are writable Spring transactions.
 */
using System;
using System.Collections;
using NHibernate;
using NHibernate.Type;
using Spring.Dao.Support;
using Spring.Data.NHibernate;
using Spring.Data.NHibernate.Support;
using Spring.Transaction.Interceptor;
using Ixtedex.SalaryPrj.Security.DomainModel;

namespace Ixtedex.SalaryPrj.Security.Dao
{
    public class UserDao : HibernateDaoSupport, IUserDao
    {
        [Transaction(ReadOnly=false)]
        public void CreateUser(User user)
        {
            HibernateTemplate.Save(user);
        }

        [Transaction(ReadOnly=false)]
        public void UpdateUser(User user)
        {
            HibernateTemplate.Update(user);
        }

        [Transaction(ReadOnly=false)]
        public void DeleteUser(User user)
        {
            HibernateTemplate.Delete(user);
        }

        public IList GetAllUsers()
        {
            return HibernateTemplate.LoadAll(typeof(User));
        }

        public IList GetUsers(Application application, string email)
        {
            String queryString;
            
            // A null email needs its own query: in SQL, Email = NULL matches no row, so users
            // without an email are found with is null instead.
            if (email != null)
            {
                queryString = " from User user where user.Application = ? and user.Email = ?";

                return HibernateTemplate.Find(
                    queryString, 
                    new object[] {application, email});
            }

            queryString = " from User user where user.Application = ? and user.Email is null";

            return HibernateTemplate.Find(
                queryString, 
                application);
        }

        /// <summary>
        /// Strictly earlier than the date, so a user whose LastActivityDate equals it is not
        /// returned here, and GetActiveUsersCount, which uses &gt;, does not count it either.
        /// </summary>
        public IList GetInactiveUsers(Application application, DateTime userInactiveSinceDate)
        {
            String queryString = " from User user where user.Application = ? and user.LastActivityDate < ?";

            return HibernateTemplate.Find(
                queryString,
                new object[] {application, userInactiveSinceDate});
        }

        /// <summary>
        /// Same cut-off as the overload above, narrowed to users whose IsAnonymous flag equals the
        /// argument.
        /// </summary>
        public IList GetInactiveUsers(Application application, DateTime userInactiveSinceDate, bool isAnonymous)
        {
            String queryString = " from User user where user.Application = ? and user.LastActivityDate < ? and user.IsAnonymous = ?";

            return HibernateTemplate.Find(
                queryString,
                new object[] {application, userInactiveSinceDate, isAnonymous});
        }

        /// <summary>
        /// Paged: pageIndex counts pages, so with pageSize 10 the value 2 skips 20 rows.
        /// </summary>
        public IList GetUsers(Application application, int pageIndex, int pageSize, out long totalRecords)
        {
            String queryString = " from User user where user.Application = ?";

            object[] values1 = new object[1]{application};
            // Worked example: pageIndex 3 and pageSize 25 give a first row of 75 and at most 25
            // users. No type array is passed, so NHibernate infers each parameter's type.
            IList users = (IList)HibernateTemplate.Execute(
                 new GetObjectsCallback(HibernateTemplate, queryString, values1, null, pageIndex * pageSize, pageSize),
                 true);

            // The total ignores paging so callers can work out the page count; count() comes back
            // as a long.
            queryString = "select count(user.ID) from User user where user.Application = ?";
            object[] values2 = new object[1]{application};
            // RequiredUniqueResultSet demands a single row, which a count with no group by yields.
            totalRecords = (long)DataAccessUtils.RequiredUniqueResultSet(HibernateTemplate.Find(queryString, values2));

            return users;
        }

        public IList GetUsersInRole(Application application, Role role)
        {
            // The join walks each user's Roles collection, so only users whose collection holds
            // the given role match; select user returns users rather than user and role pairs.
            String queryString = "select user from User user join user.Roles role where user.Application = ? and role = ?";

            return HibernateTemplate.Find(
                queryString,
                new object[] {application, role});
        }

        public IList FindUsersByName(Application application, string usernameToMatch)
        {
            String queryString = " from User user where user.Application = ? and user.Username like ?";

            // Wildcards on both sides give a substring match: "ann" becomes %ann% and matches
            // "joanna". A null argument concatenates as an empty string, giving %%, which matches
            // every non-null username.
            IList users = HibernateTemplate.Find(
                queryString,
                new object[] {application, "%" + usernameToMatch + "%"});

            return users;
        }

        public IList FindUsersByName(Application application, string usernameToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            String queryString = " from User user where user.Application = ? and user.Username like ?";

            // The page query and the count query build the same two parameters, so both use
            // identical filters; the total counts every match, not only the rows on the page.
            object[] values1 = new object[2]{application, "%" + usernameToMatch + "%"};
            IList users = (IList)HibernateTemplate.Execute(
                 new GetObjectsCallback(HibernateTemplate, queryString, values1, null, pageIndex * pageSize, pageSize),
                 true);

            queryString = "select count(user.ID) from User user where user.Application = ? and user.Username like ?";
            object[] values2 = new object[2]{application, "%" + usernameToMatch + "%"};
            // count() comes back as a long, so it is converted rather than cast to int.
            totalRecords = Convert.ToInt32(DataAccessUtils.RequiredUniqueResultSet(HibernateTemplate.Find(queryString, values2)));

            return users;
        }

        public IList FindUsersByEmail(Application application, string emailToMatch)
        {
            String queryString = " from User user where user.Application = ? and user.Email like ?";

            IList users = HibernateTemplate.Find(
                queryString,
                new object[] {application, "%" + emailToMatch + "%"});

            return users;
        }

        public IList FindUsersByEmail(Application application, string emailToMatch, int pageIndex, int pageSize, out int totalRecords)
        {
            String queryString = " from User user where user.Application = ? and user.Email like ?";

            // Same paging and counting steps as the paged FindUsersByName, applied to the Email
            // column.
            object[] values1 = new object[2]{application, "%" + emailToMatch + "%"};
            IList users = (IList)HibernateTemplate.Execute(
                 new GetObjectsCallback(HibernateTemplate, queryString, values1, null, pageIndex * pageSize, pageSize),
                 true);

            queryString = "select count(user.ID) from User user where user.Application = ? and user.Email like ?";
            object[] values2 = new object[2]{application, "%" + emailToMatch + "%"};
            totalRecords = Convert.ToInt32(DataAccessUtils.RequiredUniqueResultSet(HibernateTemplate.Find(queryString, values2)));

            return users;
        }

        /// <summary>
        /// Substring match on the username, as in FindUsersByName, among the role's members.
        /// </summary>
        public IList FindUsersInRole(Application application, Role role, string usernameToMatch)
        {
            // Combines the role join of GetUsersInRole with the username LIKE; the pattern is
            // bound as the third positional parameter.
            String queryString = "select user from User user join user.Roles role where user.Application = ? and role = ? and user.Username like ?";

            return HibernateTemplate.Find(
                queryString,
                new object[] {application, role, "%" + usernameToMatch + "%"});
        }

        public User GetUser(int userID)
        {
            return (User)HibernateTemplate.Get(typeof(User), userID);
        }

        public User GetUser(Application application, string username)
        {
            // Usernames are matched exactly and only within the given application.
            String queryString = " from User user where user.Application = ? and user.Username = ?";

            IList users = HibernateTemplate.Find(
                queryString,
                new object[] {application, username});

            // Null when absent; more than one distinct match makes RequiredUniqueResultSet throw.
            if (users.Count > 0)
                return (User)DataAccessUtils.RequiredUniqueResultSet(users);

            return null;
        }

        public int GetActiveUsersCount(Application application, DateTime activeDate)
        {
            // Counts users active strictly after activeDate; Convert.ToInt32 turns the long count
            // into an int and throws OverflowException if it exceeds Int32.MaxValue.
            String queryString = "select count(user.ID) from User user where user.Application = ? and user.LastActivityDate > ?";

            return Convert.ToInt32(DataAccessUtils.RequiredUniqueResultSet(
                HibernateTemplate.Find(queryString, new object[] {application, activeDate})));
        }

        public int GetUsersCountInRole(
            Application application,
            Role role)
        {
            // Counts the same rows that GetUsersInRole loads, without loading them.
            String queryString = "select count(user.ID) from User user join user.Roles role where user.Application = ? and role = ?";

            return Convert.ToInt32(DataAccessUtils.RequiredUniqueResultSet(
                HibernateTemplate.Find(queryString, new object[] {application, role})));
        }

        /// <summary>
        /// Runs one HQL query in the template's session with positional parameters and a row
        /// window; the paged methods use it to set the first row and row limit that their plain
        /// Find calls do not.
        /// </summary>
        internal class GetObjectsCallback : IHibernateCallback
        {
            private HibernateTemplate _template;
            private string _queryString;
            private object[] _values;
            /// <summary>
            /// Optional NHibernate types, matched to _values by index; a null array or a null entry
            /// lets NHibernate infer that parameter's type.
            /// </summary>
            private IType[] _types;
            /// <summary>
            /// Zero-based index of the first row to return; the caller has already multiplied the
            /// page index by the page size.
            /// </summary>
            private int _startIndex;
            private int _maxRows;

            public GetObjectsCallback(
                HibernateTemplate template,
                string queryString,
                object[] values,
                IType[] types,
                int startIndex,
                int maxRows)
            {
                this._template = template;
                this._queryString = queryString;
                this._values = values;
                this._types = types;
                this._startIndex = startIndex;
                this._maxRows = maxRows;
            }

            public object DoInHibernate(ISession session)
            {
                IQuery queryObject = session.CreateQuery(this._queryString);
                // Applies the template's own query settings, so paged queries get the same
                // settings the template's Find calls apply.
                _template.PrepareQuery(queryObject);

                if (this._values != null)
                {
                    // Index i is the position of the matching ? in the query text, so values must
                    // be listed in the order the placeholders appear.
                    for (int i = 0; i < this._values.Length; i++)
                    {
                        if (this._types != null && this._types[i] != null)
                        {
                            queryObject.SetParameter(i, this._values[i], this._types[i]);
                        }
                        else
                        {
                            queryObject.SetParameter(i, this._values[i]);
                        }
                    }
                }

                // The row window is set after binding and cuts the result down to the requested
                // page before List runs the query.
                queryObject.SetFirstResult(this._startIndex);
                queryObject.SetMaxResults(this._maxRows);
                return queryObject.List();
            }
        }
    }
}
