/*
 * Exercises the membership provider through the static Membership API, so most calls reach the
 * provider that the host config names as default. One test instead picks ClearMembershipProvider
 * by name. Each test makes users under fresh names from NewName, so users left by earlier runs in
 * the shared database do not clash. The limits the tests rely on (passwords of at least seven
 * characters, three wrong tries allowed, hashed storage) come from that config and are checked in
 * the first test.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration.Provider;
using System.Web.Security;
using Ixtedex.SalaryPrj.Security.Providers;
using Ixtedex.SalaryPrj.Security.Service;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The membership provider's jobs through System.Web's Membership, as the host config joins it.
    /// </summary>
    public class MembershipTests
    {
        /// <summary>
        /// Ten characters, above the minimum of seven; "Ab!1" (4) and "N!1" (3) below are too
        /// short.
        /// </summary>
        internal const string Password = "Secret!123";
        /// <summary>
        /// Later tests pass " rex " and "REX" for this answer and succeed, so the answer check
        /// ignores case and surrounding spaces.
        /// </summary>
        internal const string Answer = "Rex";

        internal static string NewName()
        {
            // "u" plus 12 hex digits gives a 13-character name, also used as the start of email
            // addresses.
            return "u" + Guid.NewGuid().ToString("N").Substring(0, 12);
        }

        /// <summary>
        /// Asserts Success, so a failed creation stops the calling test here instead of at a later
        /// null.
        /// </summary>
        internal static MembershipUser CreateUser(string name)
        {
            MembershipCreateStatus status;
            MembershipUser user = Membership.CreateUser(name, Password, name + "@example.com", "Pet?", Answer, true, out status);
            Assert.Equal(MembershipCreateStatus.Success, status);
            return user;
        }

        /// <summary>
        /// Holds only applicationName, for calling Initialize directly outside the host config.
        /// </summary>
        private static NameValueCollection Config(string applicationName)
        {
            NameValueCollection config = new NameValueCollection();
            config.Add("applicationName", applicationName);
            return config;
        }

        [Fact]
        public void StartReadsConfigAndAddsTheApplicationOnce()
        {
            Assert.IsType<HibernateMembershipProvider>(Membership.Provider);
            Assert.Equal(7, Membership.Provider.MinRequiredPasswordLength);
            Assert.Equal(3, Membership.Provider.MaxInvalidPasswordAttempts);
            Assert.Equal(MembershipPasswordFormat.Hashed, Membership.Provider.PasswordFormat);
            // Initializing the configured provider has added its application, SalaryPrj, to the
            // store.
            Assert.True(ServiceLocator.ApplicationService.ApplicationExists("SalaryPrj"));

            string applicationName = NewName();
            // Two providers are initialized with the same new application name; the second must
            // reuse the row the first added.
            new HibernateMembershipProvider().Initialize("first", Config(applicationName));
            int id = ServiceLocator.ApplicationService.GetApplication(applicationName).ID;
            new HibernateMembershipProvider().Initialize("second", Config(applicationName));

            // GetApplication throws when two rows have the name.
            Assert.Equal(id, ServiceLocator.ApplicationService.GetApplication(applicationName).ID);
        }

        /// <summary>
        /// Three configs that Initialize must reject: an unknown password format, an attribute the
        /// provider does not know (named in the message), and zero for maxInvalidPasswordAttempts,
        /// which must be positive.
        /// </summary>
        [Fact]
        public void StartRejectsBadPasswordFormatAndUnknownAttribute()
        {
            NameValueCollection badFormat = Config("SalaryPrj");
            badFormat.Add("passwordFormat", "Scrambled");
            Assert.Throws<ProviderException>(() => new HibernateMembershipProvider().Initialize("bad", badFormat));

            NameValueCollection unknown = Config("SalaryPrj");
            unknown.Add("colour", "blue");
            ProviderException ex = Assert.Throws<ProviderException>(() => new HibernateMembershipProvider().Initialize("bad", unknown));
            Assert.Contains("colour", ex.Message);

            NameValueCollection badNumber = Config("SalaryPrj");
            badNumber.Add("maxInvalidPasswordAttempts", "0");
            Assert.Throws<ProviderException>(() => new HibernateMembershipProvider().Initialize("bad", badNumber));
        }

        [Fact]
        public void CreateUserGivesGeneratedIdAsProviderUserKey()
        {
            string name = NewName();
            MembershipUser user = CreateUser(name);

            // The provider user key is the database-generated int ID, and GetUser by that key
            // finds the same user.
            Assert.True((int)user.ProviderUserKey > 0);
            Assert.Equal(name, Membership.GetUser(user.ProviderUserKey).UserName);
        }

        [Fact]
        public void CreateUserRejectsDuplicatesAndShortPassword()
        {
            string name = NewName();
            CreateUser(name);
            MembershipCreateStatus status;

            // Same name with a new email gives DuplicateUserName; a new name with the same email
            // gives DuplicateEmail, so emails must be unique too.
            Membership.CreateUser(name, Password, NewName() + "@example.com", "Pet?", Answer, true, out status);
            Assert.Equal(MembershipCreateStatus.DuplicateUserName, status);

            Membership.CreateUser(NewName(), Password, name + "@example.com", "Pet?", Answer, true, out status);
            Assert.Equal(MembershipCreateStatus.DuplicateEmail, status);

            string other = NewName();
            // Four characters is below the minimum of seven: creation reports InvalidPassword and
            // stores no user.
            Membership.CreateUser(other, "Ab!1", other + "@example.com", "Pet?", Answer, true, out status);
            Assert.Equal(MembershipCreateStatus.InvalidPassword, status);
            Assert.Null(Membership.GetUser(other));
        }

        [Fact]
        public void ValidateUserChecksThePassword()
        {
            string name = NewName();
            CreateUser(name);

            Assert.True(Membership.ValidateUser(name, Password));
            Assert.False(Membership.ValidateUser(name, "Wrong!123"));
            // An unknown user name gives false rather than an exception.
            Assert.False(Membership.ValidateUser(NewName(), Password));
        }

        [Fact]
        public void TooManyWrongPasswordsLockOutUntilUnlocked()
        {
            string name = NewName();
            CreateUser(name);

            // Trace: one wrong try, then a right one resets the count to 0. Three wrong tries
            // leave the user unlocked, and the fourth locks it, so the lock comes only when the
            // count passes the limit of 3.
            Assert.False(Membership.ValidateUser(name, "Wrong!123"));
            Assert.True(Membership.ValidateUser(name, Password)); // a right one resets the count
            for (int i = 0; i < 3; i++)
                Assert.False(Membership.ValidateUser(name, "Wrong!123"));
            Assert.False(Membership.GetUser(name).IsLockedOut);

            Assert.False(Membership.ValidateUser(name, "Wrong!123"));
            MembershipUser user = Membership.GetUser(name);
            Assert.True(user.IsLockedOut);
            // A locked-out user fails even with the right password.
            Assert.False(Membership.ValidateUser(name, Password));

            // UnlockUser on the copy read after the lock clears it, and the right password works
            // again.
            Assert.True(user.UnlockUser());
            Assert.False(Membership.GetUser(name).IsLockedOut);
            Assert.True(Membership.ValidateUser(name, Password));
        }

        [Fact]
        public void ChangePasswordNeedsTheOldOneAndALongEnoughNewOne()
        {
            string name = NewName();
            MembershipUser user = CreateUser(name);

            // A wrong old password gives false; a new password that is too short throws
            // ArgumentException instead.
            Assert.False(user.ChangePassword("Wrong!123", "Newer!456"));
            Assert.Throws<ArgumentException>(() => user.ChangePassword(Password, "N!1"));
            Assert.True(user.ChangePassword(Password, "Newer!456"));

            Assert.True(Membership.ValidateUser(name, "Newer!456"));
            Assert.False(Membership.ValidateUser(name, Password));
        }

        [Fact]
        public void ChangePasswordQuestionAndAnswerStoresBoth()
        {
            string name = NewName();
            MembershipUser user = CreateUser(name);

            // Changing the question and answer needs the current password; afterwards the old
            // answer Rex no longer resets it, and the new answer Paris does.
            Assert.False(user.ChangePasswordQuestionAndAnswer("Wrong!123", "Town?", "Paris"));
            Assert.True(user.ChangePasswordQuestionAndAnswer(Password, "Town?", "Paris"));

            user = Membership.GetUser(name);
            Assert.Equal("Town?", user.PasswordQuestion);
            Assert.Throws<MembershipPasswordException>(() => user.ResetPassword(Answer));
            // ResetPassword returns the generated password, which then validates.
            Assert.True(Membership.ValidateUser(name, user.ResetPassword("Paris")));
        }

        [Fact]
        public void ResetPasswordNeedsTheRightAnswer()
        {
            string name = NewName();
            MembershipUser user = CreateUser(name);

            Assert.Throws<MembershipPasswordException>(() => user.ResetPassword("Max"));
            Assert.True(Membership.ValidateUser(name, Password));

            // The spaced, lower-case answer is accepted, and the old password stops working after
            // the reset.
            string generated = user.ResetPassword(" rex ");
            Assert.True(Membership.ValidateUser(name, generated));
            Assert.False(Membership.ValidateUser(name, Password));
        }

        [Fact]
        public void GetPasswordOnClearProviderNeedsTheRightAnswer()
        {
            // A second provider from the host config that stores passwords in a form GetPassword
            // can return. The hashed default provider throws NotSupportedException for
            // GetPassword.
            MembershipProvider clear = Membership.Providers["ClearMembershipProvider"];
            string name = NewName();
            MembershipCreateStatus status;
            // Called on the provider directly, with a null providerUserKey.
            clear.CreateUser(name, Password, name + "@example.com", "Pet?", Answer, true, null, out status);
            Assert.Equal(MembershipCreateStatus.Success, status);

            Assert.Equal(Password, clear.GetPassword(name, "REX"));
            Assert.Throws<MembershipPasswordException>(() => clear.GetPassword(name, "Max"));
            Assert.Throws<NotSupportedException>(() => Membership.Provider.GetPassword(name, Answer));
        }

        [Fact]
        public void GetUserByNameAndKeyMovesLastActivityWhenOnline()
        {
            string name = NewName();
            MembershipUser created = CreateUser(name);
            // Moves LastActivityDate an hour back through UpdateUser, so the reads below can tell
            // whether a read moves it.
            created.LastActivityDate = DateTime.Now.AddHours(-1);
            Membership.UpdateUser(created);

            // With userIsOnline false, reads by name and by key both leave the date an hour back.
            DateTime before = Membership.GetUser(name, false).LastActivityDate;
            Assert.True(before < DateTime.Now.AddMinutes(-30));
            Assert.Equal(before, Membership.GetUser(created.ProviderUserKey, false).LastActivityDate);

            // With userIsOnline true, the read by key sets the date to now; after setting it back
            // again, the read by name does the same.
            Assert.True(Membership.GetUser(created.ProviderUserKey, true).LastActivityDate > before.AddMinutes(30));
            created.LastActivityDate = before;
            Membership.UpdateUser(created);
            Assert.True(Membership.GetUser(name, true).LastActivityDate > before.AddMinutes(30));

            // Unknown names, keys and emails give null rather than throwing.
            Assert.Null(Membership.GetUser(NewName()));
            Assert.Null(Membership.GetUser(int.MaxValue));
            Assert.Equal(name, Membership.GetUserNameByEmail(name + "@example.com"));
            Assert.Null(Membership.GetUserNameByEmail(NewName() + "@example.com"));
        }

        /// <summary>
        /// Checks that page 0 holds exactly two distinct users and page 1 repeats none of them.
        /// When expectedTotal is above zero, it also checks that the two pages together hold all
        /// matches and that the reported total equals them. For example, with 4 matches and page
        /// size 2: pages of 2 and 2, and a total of 4. When expectedTotal is 0 the total check is
        /// skipped, and total may be null.
        /// </summary>
        private static void AssertPaged(Func<int, MembershipUserCollection> page, int expectedTotal, Func<int> total)
        {
            HashSet<string> seen = new HashSet<string>();
            foreach (MembershipUser user in page(0)) seen.Add(user.UserName);
            Assert.Equal(2, seen.Count);
            foreach (MembershipUser user in page(1)) Assert.True(seen.Add(user.UserName), "page 1 repeats " + user.UserName);
            if (expectedTotal > 0)
            {
                Assert.Equal(expectedTotal, seen.Count);
                Assert.Equal(expectedTotal, total());
            }
        }

        [Fact]
        public void GetAllAndFindUsersArePagedAndCountEveryMatch()
        {
            string prefix = NewName();
            for (int i = 0; i < 4; i++)
                CreateUser(prefix + i);
            // The lambdas write totalRecords through out, and () => totalRecords reads the value
            // from the latest call.
            int totalRecords = 0;

            AssertPaged(p => Membership.FindUsersByName(prefix, p, 2, out totalRecords), 4, () => totalRecords);
            // Emails are the name plus "@example.com", so the name prefix also matches all four
            // emails.
            AssertPaged(p => Membership.FindUsersByEmail(prefix, p, 2, out totalRecords), 4, () => totalRecords);
            // GetAllUsers also returns other tests' users, so only the paging is checked;
            // afterwards totalRecords counts every user, at least these 4.
            AssertPaged(p => Membership.GetAllUsers(p, 2, out totalRecords), 0, null);
            Assert.True(totalRecords >= 4);
            Assert.Equal(totalRecords, Membership.GetAllUsers().Count);
        }

        [Fact]
        public void GetNumberOfUsersOnlineCountsRecentActivity()
        {
            // A newly created user counts as online.
            int before = Membership.GetNumberOfUsersOnline();
            MembershipUser user = CreateUser(NewName());
            Assert.Equal(before + 1, Membership.GetNumberOfUsersOnline());

            // Setting the activity one minute past UserIsOnlineTimeWindow minutes ago takes the
            // user off the count. The check needs no other test to run at the same time, which the
            // assembly-wide setting in HRTests ensures.
            user.LastActivityDate = DateTime.Now.AddMinutes(-Membership.UserIsOnlineTimeWindow - 1);
            Membership.UpdateUser(user);
            Assert.Equal(before, Membership.GetNumberOfUsersOnline());
        }

        [Fact]
        public void UpdateUserSavesEmailCommentAndApproval()
        {
            string name = NewName();
            MembershipUser user = CreateUser(name);
            string other = NewName();
            CreateUser(other);

            user.Email = name + "@example.org";
            user.Comment = "moved";
            user.IsApproved = false;
            Membership.UpdateUser(user);

            MembershipUser saved = Membership.GetUser(name);
            Assert.Equal(name + "@example.org", saved.Email);
            Assert.Equal("moved", saved.Comment);
            Assert.False(saved.IsApproved);
            // A user saved as not approved fails ValidateUser even with the right password.
            Assert.False(Membership.ValidateUser(name, Password));

            // Taking another user's email makes UpdateUser throw ProviderException, and the stored
            // email stays as before.
            saved.Email = other + "@example.com";
            Assert.Throws<ProviderException>(() => Membership.UpdateUser(saved));
            Assert.Equal(name + "@example.org", Membership.GetUser(name).Email);
        }

        [Fact]
        public void DeleteUserRemovesItAndAnswersFalseForUnknown()
        {
            string name = NewName();
            CreateUser(name);

            // Deleting returns true once; afterwards the user is gone, and a second delete returns
            // false.
            Assert.True(Membership.DeleteUser(name));
            Assert.Null(Membership.GetUser(name));
            Assert.False(Membership.DeleteUser(name));
        }
    }
}
