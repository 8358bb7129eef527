/*
 * Tests the role provider through System.Web.Security.Roles, whose configured provider must be
 * HibernateRoleProvider for the "SalaryPrj" application. Each test makes fresh role and user
 * names, so tests sharing one store don't collide, and it creates users through MembershipTests
 * helpers. Some tests start their own HibernateRoleProvider under another application name to show
 * that roles are kept per application. Others read ServiceLocator services directly to check what
 * was stored.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.Security;
using Ixtedex.SalaryPrj.Security.DomainModel;
using Ixtedex.SalaryPrj.Security.Providers;
using Ixtedex.SalaryPrj.Security.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The role provider's jobs through System.Web's Roles, as the host config joins it.
    /// </summary>
    public class RoleTests
    {
        private static string NewRole()
        {
            // Yields "r" plus the first 12 of the 32 hex digits of a GUID in "N" format (no
            // hyphens), so a 13-character name that is fresh for each call.
            return "r" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        private static string NewUser()
        {
            // The user must exist in membership first, because adding an unknown user to a role
            // throws "User not found."
            string name = MembershipTests.NewName();
            MembershipTests.CreateUser(name);
            return name;
        }

        private static string[] OrEmpty(string[] names)
        {
            // Lets Assert.Empty accept a query result that is either null or an empty array.
            return names ?? new string[0];
        }

        [Fact]
        public void StartAddsTheApplicationAndRejectsUnknownAttribute()
        {
            // The other tests rely on the host config joining this provider under "SalaryPrj".
            Assert.IsType<HibernateRoleProvider>(Roles.Provider);
            Assert.Equal("SalaryPrj", Roles.ApplicationName);

            string applicationName = MembershipTests.NewName();
            NameValueCollection config = new NameValueCollection();
            config.Add("applicationName", applicationName);
            // Starting a provider with a new application name stores that application, as the next
            // check shows.
            new HibernateRoleProvider().Initialize("roles", config);
            Assert.True(ServiceLocator.ApplicationService.ApplicationExists(applicationName));

            config = new NameValueCollection();
            config.Add("applicationName", applicationName);
            config.Add("colour", "blue");
            // Any config key the provider doesn't know, here "colour", makes Initialize throw, and
            // the message names the key.
            ProviderException ex = Assert.Throws<ProviderException>(() => new HibernateRoleProvider().Initialize("roles", config));
            Assert.Contains("colour", ex.Message);
        }

        [Fact]
        public void CreateRoleOncePerApplicationAndListIt()
        {
            string role = NewRole();
            Assert.False(Roles.RoleExists(role));

            Roles.CreateRole(role);
            Assert.True(Roles.RoleExists(role));
            Assert.Contains(role, Roles.GetAllRoles());
            // A second create with the same name in the same application is refused with this
            // exact message.
            ProviderException ex = Assert.Throws<ProviderException>(() => Roles.CreateRole(role));
            Assert.Equal("Role already exists.", ex.Message);

            NameValueCollection config = new NameValueCollection();
            config.Add("applicationName", MembershipTests.NewName());
            HibernateRoleProvider other = new HibernateRoleProvider();
            other.Initialize("other", config);
            string otherRole = NewRole();
            other.CreateRole(otherRole);
            // The same name is accepted under another application, so role names are unique per
            // application, not overall.
            other.CreateRole(role);
            Assert.DoesNotContain(otherRole, Roles.GetAllRoles());
            // The other application is fresh, so it holds just the two roles created here.
            Assert.Equal(2, other.GetAllRoles().Length);
        }

        [Fact]
        public void AddUsersToRolesChecksNamesAndKeepsOneMembership()
        {
            string user = NewUser(), role = NewRole();
            Roles.CreateRole(role);

            // The user is checked before the role: an unknown user gives "User not found.", and an
            // unknown role with a known user gives "Role not found."
            ProviderException ex = Assert.Throws<ProviderException>(() => Roles.AddUserToRole(MembershipTests.NewName(), role));
            Assert.Equal("User not found.", ex.Message);
            ex = Assert.Throws<ProviderException>(() => Roles.AddUserToRole(user, NewRole()));
            Assert.Equal("Role not found.", ex.Message);

            Roles.AddUserToRole(user, role);
            // Adding a pair that already exists neither throws nor duplicates it, so the role
            // still lists the user once.
            Roles.AddUsersToRoles(new[] { user }, new[] { role });
            Assert.Equal(new[] { user }, Roles.GetUsersInRole(role));
        }

        [Fact]
        public void GetRolesForUserAndIsUserInRole()
        {
            string user = NewUser(), first = NewRole(), second = NewRole(), third = NewRole();
            Roles.CreateRole(first);
            Roles.CreateRole(second);
            Roles.CreateRole(third);

            Roles.AddUsersToRoles(new[] { user }, new[] { first, second });

            string[] roles = Roles.GetRolesForUser(user);
            // Both arrays are sorted because the order GetRolesForUser returns is not part of what
            // is checked.
            Array.Sort(roles);
            string[] expected = { first, second };
            Array.Sort(expected);
            Assert.Equal(expected, roles);
            Assert.True(Roles.IsUserInRole(user, first));
            Assert.False(Roles.IsUserInRole(user, third));
        }

        [Fact]
        public void UserRoleAndApplicationLoadedTwiceHashAlike()
        {
            string name = NewUser(), role = NewRole();
            Roles.CreateRole(role);
            Roles.AddUserToRole(name, role);

            // Two loads of the same row give different objects; the HashSet checks then show that
            // User, its role and its Application compare equal and hash alike across loads.
            User first = ServiceLocator.UserService.GetUserByName("SalaryPrj", name);
            User second = ServiceLocator.UserService.GetUserByName("SalaryPrj", name);
            Assert.NotSame(first, second);
            HashSet<object> loaded = new HashSet<object> { first, first.Roles[0], first.Application };
            Assert.Contains(second, loaded);
            Assert.Contains(second.Roles[0], loaded);
            Assert.Contains(second.Application, loaded);
        }

        [Fact]
        public void GetUsersInRoleAndFindUsersInRole()
        {
            string role = NewRole(), other = NewRole();
            Roles.CreateRole(role);
            Roles.CreateRole(other);
            string first = NewUser(), second = NewUser(), outsider = NewUser();
            Roles.AddUsersToRoles(new[] { first, second }, new[] { role });
            Roles.AddUserToRole(outsider, other);

            string[] members = Roles.GetUsersInRole(role);
            Array.Sort(members);
            string[] expected = { first, second };
            Array.Sort(expected);
            Assert.Equal(expected, members);

            // Substring(3, 6) takes six characters from inside the name, so a match shows
            // FindUsersInRole searches by substring and returns only members of the role.
            Assert.Equal(new[] { second }, Roles.FindUsersInRole(role, second.Substring(3, 6)));
            Assert.Empty(OrEmpty(Roles.FindUsersInRole(role, outsider)));
        }

        [Fact]
        public void RemoveUsersFromRolesKeepsOtherMembers()
        {
            string role = NewRole();
            Roles.CreateRole(role);
            string leaving = NewUser(), staying = NewUser();
            Roles.AddUsersToRoles(new[] { leaving, staying }, new[] { role });

            // Removing one member must leave the other's membership untouched.
            Roles.RemoveUserFromRole(leaving, role);

            Assert.False(Roles.IsUserInRole(leaving, role));
            Assert.True(Roles.IsUserInRole(staying, role));
            Assert.Equal(new[] { staying }, Roles.GetUsersInRole(role));
        }

        [Fact]
        public void DeleteRoleEmptyPopulatedAndUnknown()
        {
            string empty = NewRole();
            Roles.CreateRole(empty);
            Assert.True(Roles.DeleteRole(empty));
            Assert.False(Roles.RoleExists(empty));
            // Deleting a role that is already gone returns false instead of throwing.
            Assert.False(Roles.DeleteRole(empty));

            string populated = NewRole(), kept = NewRole();
            Roles.CreateRole(populated);
            Roles.CreateRole(kept);
            string user = NewUser();
            Roles.AddUsersToRoles(new[] { user }, new[] { populated, kept });

            // With throwOnPopulatedRole true, a role that has members is refused, and both the
            // role and its members are kept.
            ProviderException ex = Assert.Throws<ProviderException>(() => Roles.DeleteRole(populated, true));
            Assert.Equal("Role is not empty.", ex.Message);
            Assert.True(Roles.RoleExists(populated));
            Assert.True(Roles.IsUserInRole(user, populated));

            // With false, the role is deleted despite its member, and only that membership goes;
            // the user keeps the other role.
            Assert.True(Roles.DeleteRole(populated, false));
            Assert.False(Roles.RoleExists(populated));
            Assert.Equal(new[] { kept }, Roles.GetRolesForUser(user));

            // A role made again under the old name starts with no members, so none carried over
            // from the deleted one.
            Roles.CreateRole(populated);
            Assert.Empty(OrEmpty(Roles.GetUsersInRole(populated)));
        }
    }
}
