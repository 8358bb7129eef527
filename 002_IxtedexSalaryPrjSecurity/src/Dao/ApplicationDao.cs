/*
 * Data access for Application records through Spring's NHibernate template, inherited from
 * HibernateDaoSupport, which needs its session factory or template set before any call. Create,
 * update and delete carry Spring's Transaction attribute with ReadOnly false; the reads carry
 * none. Lookup by name returns null when nothing matches.
 */
using System;
using System.Collections;
using NHibernate;
using Spring.Dao.Support;
using Spring.Data.NHibernate;
using Spring.Data.NHibernate.Support;
using Spring.Transaction.Interceptor;
using Ixtedex.SalaryPrj.Security.DomainModel;

namespace Ixtedex.SalaryPrj.Security.Dao
{
    public class ApplicationDao : HibernateDaoSupport, IApplicationDao
    {
        [Transaction(ReadOnly=false)]
        public void CreateApplication(Application application)
        {
            HibernateTemplate.Save(application);
        }

        [Transaction(ReadOnly = false)]
        public void UpdateApplication(Application application)
        {
            HibernateTemplate.Update(application);
        }

        [Transaction(ReadOnly=false)]
        public void DeleteApplication(Application application)
        {
            HibernateTemplate.Delete(application);
        }

        public IList GetAllApplications()
        {
            return HibernateTemplate.LoadAll(typeof(Application));
        }

        public Application GetApplication(int applicationID)
        {
            return (Application)HibernateTemplate.Get(typeof(Application), applicationID);
        }

        public Application GetApplication(string applicationName)
        {
            // The name is bound to the positional ? parameter rather than placed into the query
            // text.
            String queryString = " from Application application where application.Name = ?";

            IList applications = HibernateTemplate.Find(queryString, applicationName);
            // An empty result gives null; more than one distinct match makes
            // RequiredUniqueResultSet throw instead of picking one.
            if (applications.Count > 0)
                return (Application)DataAccessUtils.RequiredUniqueResultSet(applications);

            return null;
        }
    }
}
