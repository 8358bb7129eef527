/*
 * Runs three demonstrations in a fixed order (HR records, membership users, then roles) through
 * the libraries' static entry points and prints what each call returns. Every code and user or
 * role name gets the _stamp suffix, so rows left in the database by a run at a different time of
 * day do not clash with this run's rows. The order matters: RunRoles puts the users "ann" and
 * "ben" (with this run's stamp) into roles, so RunMembership must have created them first.
 */
using System;
using System.Web.Security;
using Ixtedex.SalaryPrj.HR.DomainModel;
using Ixtedex.SalaryPrj.HR.Helper;

namespace Example
{
    /// <summary>
    /// Calls the libraries the way their users do and prints what comes back.
    /// </summary>
    internal class Program
    {
        /// <summary>
        /// Makes this run's codes and names new.
        /// </summary>
        private static readonly string _stamp = DateTime.Now.ToString("HHmmss");

        /// <summary>
        /// RunMembership must run before RunRoles, because RunRoles adds the users created there to
        /// roles.
        /// </summary>
        private static void Main()
        {
            RunHR();
            RunMembership();
            RunRoles();
        }

        private static void RunHR()
        {
            HRHelper.CreateDept("D1-" + _stamp, "Sales");
            HRHelper.CreateDept("D2-" + _stamp, "Research");
            // The generated IDs are read back by scanning the full department list for the code
            // just used.
            Dept sales = FindDept("D1-" + _stamp);
            Dept research = FindDept("D2-" + _stamp);

            // Only the name changes; passing research.Code back keeps the same code.
            HRHelper.UpdateDept(research.ID, research.Code, "Research and Development");

            HRHelper.CreateEmployee("E1-" + _stamp, "Alice", sales.ID);
            HRHelper.CreateEmployee("E2-" + _stamp, "Bob", sales.ID);
            HRHelper.CreateEmployee("E3-" + _stamp, "Carol", research.ID);
            Employee bob = FindEmployee("E2-" + _stamp);
            Employee carol = FindEmployee("E3-" + _stamp);

            // Moves Bob from Sales to Research, keeping his code and name, so the listing shows
            // his new DeptName.
            HRHelper.UpdateEmployee(bob.ID, bob.Code, bob.Name, research.ID);
            // Carol is deleted, so of this run's employees only Alice and Bob are printed below.
            HRHelper.DeleteEmployee(carol.ID);

            Console.WriteLine("Departments:");
            // The listings hold every row in the tables, including rows from earlier runs, not
            // only this run's.
            foreach (Dept dept in HRHelper.GetAllDepts())
                Console.WriteLine("  {0} {1} {2}", dept.ID, dept.Code, dept.Name);
            Console.WriteLine("Employees:");
            foreach (Employee e in HRHelper.GetAllEmployees())
                Console.WriteLine("  {0} {1} {2} DeptID={3} DeptName={4}", e.ID, e.Code, e.Name, e.DeptID, e.DeptName);
        }

        private static void RunMembership()
        {
            MembershipCreateStatus status;
            foreach (string name in new[] { "ann" + _stamp, "ben" + _stamp })
            {
                // status reports why creation failed; user is null in that case, which the null
                // check on ProviderUserKey covers.
                MembershipUser user = Membership.CreateUser(name, "Secret!123", name + "@example.com", "Pet?", "Rex", true, out status);
                Console.WriteLine("CreateUser {0}: {1}, ProviderUserKey={2}", name, status, user == null ? null : user.ProviderUserKey);
            }

            string ann = "ann" + _stamp;
            Console.WriteLine("ValidateUser {0} right password: {1}", ann, Membership.ValidateUser(ann, "Secret!123"));
            Console.WriteLine("ValidateUser {0} wrong password: {1}", ann, Membership.ValidateUser(ann, "Wrong!123"));
            // ChangePassword needs the current password; after it succeeds the next line validates
            // with the new one.
            Console.WriteLine("ChangePassword {0}: {1}", ann, Membership.GetUser(ann).ChangePassword("Secret!123", "Newer!456"));
            Console.WriteLine("ValidateUser {0} new password: {1}", ann, Membership.ValidateUser(ann, "Newer!456"));

            int total;
            // Page index 0 with page size 10; total receives the count of all matches, which can
            // exceed the ten users returned.
            MembershipUserCollection users = Membership.FindUsersByName(_stamp, 0, 10, out total);
            Console.WriteLine("Users matching {0} ({1}):", _stamp, total);
            foreach (MembershipUser user in users)
                Console.WriteLine("  {0} {1} {2}", user.ProviderUserKey, user.UserName, user.Email);
        }

        private static void RunRoles()
        {
            string ann = "ann" + _stamp, clerks = "clerks" + _stamp, managers = "managers" + _stamp;
            Roles.CreateRole(clerks);
            Roles.CreateRole(managers);
            // Both users must already exist from RunMembership; each of them is added to the
            // clerks role.
            Roles.AddUsersToRoles(new[] { ann, "ben" + _stamp }, new[] { clerks });
            Roles.AddUserToRole(ann, managers);

            Console.WriteLine("Roles of {0}: {1}", ann, string.Join(", ", Roles.GetRolesForUser(ann)));
            Console.WriteLine("Members of {0}: {1}", clerks, string.Join(", ", Roles.GetUsersInRole(clerks)));
            // Ann is still in managers, so the role is populated; with throwOnPopulatedRole false
            // the call returns a result instead of throwing, and the next line shows Ann's roles
            // after the deletion.
            Console.WriteLine("DeleteRole {0} (populated, throwOnPopulatedRole false): {1}", managers, Roles.DeleteRole(managers, false));
            Console.WriteLine("Roles of {0}: {1}", ann, string.Join(", ", Roles.GetRolesForUser(ann)));
        }

        /// <summary>
        /// Returns null when no department has the code; callers use the result at once
        /// (research.ID), so a missing code ends in a NullReferenceException.
        /// </summary>
        private static Dept FindDept(string code)
        {
            foreach (Dept dept in HRHelper.GetAllDepts())
                if (dept.Code == code) return dept;
            return null;
        }

        private static Employee FindEmployee(string code)
        {
            foreach (Employee e in HRHelper.GetAllEmployees())
                if (e.Code == code) return e;
            return null;
        }
    }
}
