/*
 * Data access for Role records through the inherited Spring NHibernate template. Create, update
 * and delete are writable transactions, and the reads are plain template calls. Roles belong to an
 * Application, so the queries filter on that entity, and a role is found by name only within one
 * application.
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
    public class RoleDao : HibernateDaoSupport, IRoleDao
    {
        [Transaction(ReadOnly=false)]
        public void CreateRole(Role role)
        {
            HibernateTemplate.Save(role);
        }

        [Transaction(ReadOnly=false)]
        public void UpdateRole(Role role)
        {
            HibernateTemplate.Update(role);
        }

        [Transaction(ReadOnly=false)]
        public void DeleteRole(Role role)
        {
            HibernateTemplate.Delete(role);
        }

        public IList GetAllRoles()
        {
            return HibernateTemplate.LoadAll(typeof(Role));
        }

        public IList GetRoles(Application application)
        {
            // Comparing r.Application with an entity parameter makes NHibernate match on that
            // entity's identifier.
            string queryString = " from Role r where r.Application = ?";

            return HibernateTemplate.Find(queryString, application);
        }

        public Role GetRole(int roleID)
        {
            return (Role)HibernateTemplate.Get(typeof(Role), roleID);
        }

        public Role GetRole(Application application, string roleName)
        {
            String queryString = " from Role role where role.Application = ? and role.Name = ?";

            IList roles = HibernateTemplate.Find(
                queryString,
                new object[] {application, roleName});

            // No match returns null; more than one distinct role with the same application and
            // name makes RequiredUniqueResultSet throw.
            if (roles.Count > 0)
                return (Role)DataAccessUtils.RequiredUniqueResultSet(roles);

            return null;
        }

    }
}
