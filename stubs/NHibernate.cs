// Stand-in for Spring.NET's NHibernate support (Spring.Data.NHibernate, Spring.Data), which no
// registry serves here. HibernateTemplate runs each call on its own NHibernate session and commits
// it, so what one call writes the next one reads; the objects it returns are detached.
using System;
using System.Collections;
using NHibernate;
using NHibernate.Cfg;
using Spring.Objects.Factory;

namespace Spring.Data.NHibernate
{
    public interface IHibernateCallback
    {
        object DoInHibernate(ISession session);
    }

    /// <summary>
    /// Builds a session factory from the host config's hibernate-configuration section and the
    /// mapping files embedded in the named assemblies.
    /// </summary>
    public class LocalSessionFactoryObject : IFactoryObject
    {
        private ISessionFactory _sessionFactory;

        public string[] MappingAssemblies { get; set; }

        public object GetObject()
        {
            if (_sessionFactory == null)
            {
                Configuration configuration = new Configuration().Configure();
                foreach (string assembly in MappingAssemblies)
                    configuration.AddAssembly(assembly.Trim());
                _sessionFactory = configuration.BuildSessionFactory();
            }
            return _sessionFactory;
        }
    }

    public class HibernateTemplate
    {
        private readonly ISessionFactory _sessionFactory;

        public HibernateTemplate(ISessionFactory sessionFactory)
        {
            _sessionFactory = sessionFactory;
        }

        /// <summary>
        /// Runs the callback in a new session and transaction, committed when it returns.
        /// </summary>
        public object Execute(IHibernateCallback action, bool exposeNativeSession)
        {
            using (ISession session = _sessionFactory.OpenSession())
            using (ITransaction transaction = session.BeginTransaction())
            {
                object result = action.DoInHibernate(session);
                transaction.Commit();
                return result;
            }
        }

        /// <summary>
        /// Applies the template's query settings; this stand-in has none to apply.
        /// </summary>
        public void PrepareQuery(IQuery queryObject)
        {
        }

        public object Save(object entity)
        {
            return Execute(new Callback(s => s.Save(entity)), true);
        }

        public void Update(object entity)
        {
            Execute(new Callback(s => { s.Update(entity); return null; }), true);
        }

        public void Delete(object entity)
        {
            Execute(new Callback(s => { s.Delete(entity); return null; }), true);
        }

        public object Get(Type entityType, object id)
        {
            return Execute(new Callback(s => s.Get(entityType, id)), true);
        }

        public IList LoadAll(Type entityType)
        {
            return (IList)Execute(new Callback(s => s.CreateCriteria(entityType).List()), true);
        }

        public IList Find(string queryString, object value)
        {
            return Find(queryString, new object[] { value });
        }

        /// <summary>
        /// Runs an HQL query with its positional parameters bound in order.
        /// </summary>
        public IList Find(string queryString, object[] values)
        {
            return (IList)Execute(new Callback(s =>
            {
                IQuery query = s.CreateQuery(queryString);
                PrepareQuery(query);
                for (int i = 0; i < values.Length; i++)
                    query.SetParameter(i, values[i]);
                return query.List();
            }), true);
        }

        private class Callback : IHibernateCallback
        {
            private readonly Func<ISession, object> _action;

            public Callback(Func<ISession, object> action)
            {
                _action = action;
            }

            public object DoInHibernate(ISession session)
            {
                return _action(session);
            }
        }
    }
}

namespace Spring.Data.NHibernate.Support
{
    public abstract class HibernateDaoSupport
    {
        private ISessionFactory _sessionFactory;
        private HibernateTemplate _hibernateTemplate;

        /// <summary>
        /// Set by the container; gives the DAO its template.
        /// </summary>
        public ISessionFactory SessionFactory
        {
            get { return _sessionFactory; }
            set
            {
                _sessionFactory = value;
                _hibernateTemplate = new HibernateTemplate(value);
            }
        }

        public HibernateTemplate HibernateTemplate
        {
            get { return _hibernateTemplate; }
        }
    }
}

namespace Spring.Dao.Support
{
    public static class DataAccessUtils
    {
        /// <summary>
        /// The one element of the list; any other count throws.
        /// </summary>
        public static object RequiredUniqueResultSet(IList results)
        {
            if (results == null || results.Count != 1)
                throw new InvalidOperationException(
                    "Expected one result, found " + (results == null ? 0 : results.Count) + ".");
            return results[0];
        }
    }
}

namespace Spring.Transaction.Interceptor
{
    /// <summary>
    /// Marks a transactional method. Without the container's proxies it changes nothing here: each
    /// HibernateTemplate call already runs in a transaction of its own.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Class)]
    public class TransactionAttribute : Attribute
    {
        public bool ReadOnly { get; set; }
    }
}
