using System;
using System.Web.Security;

namespace Obtanix.User
{
    /// <summary>
    /// A staff account of ASP.NET Membership. Its first and last names are kept in the
    /// membership user's Comment, as "first\tlast".
    /// </summary>
    public class MemberUser
    {
        private readonly MembershipUser user;

        public MemberUser(MembershipUser user)
        {
            if (user == null)
                throw new ArgumentNullException("user");
            this.user = user;
            var names = (user.Comment ?? string.Empty).Split('\t');
            FirstName = names[0];
            LastName = names.Length > 1 ? names[1] : string.Empty;
        }

        public string UserName { get { return user.UserName; } }

        /// <summary>
        /// The membership key as a Guid (a provider may hand it over as its string).
        /// </summary>
        public object ProviderUserKey
        {
            get { return user.ProviderUserKey is Guid ? user.ProviderUserKey : new Guid(user.ProviderUserKey.ToString()); }
        }

        public string Email
        {
            get { return user.Email; }
            set { user.Email = value; }
        }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public bool IsLockedOut { get { return user.IsLockedOut; } }

        public bool IsApproved
        {
            get { return user.IsApproved; }
            set { user.IsApproved = value; }
        }

        /// <summary>
        /// The names put into the format ({FIRST}, {LAST}); the user name when no name is kept.
        /// </summary>
        public string GetFullName(string format = "{FIRST} {LAST}")
        {
            var name = format.Replace("{FIRST}", FirstName).Replace("{LAST}", LastName).Trim();
            return name.Length == 0 ? UserName : name;
        }

        /// <summary>
        /// Stores the email, the names and the approval.
        /// </summary>
        public void Save()
        {
            user.Comment = FirstName + "\t" + LastName;
            Membership.UpdateUser(user);
        }

        public bool ChangePassword(string oldPassword, string newPassword)
        {
            return user.ChangePassword(oldPassword, newPassword);
        }

        public bool UnlockUser()
        {
            return user.UnlockUser();
        }

        /// <summary>
        /// Signs the user in, or throws when the user name or password is wrong.
        /// </summary>
        public static void Login(string userName, string password, bool remember)
        {
            if (!Membership.ValidateUser(userName, password))
                throw new Exception("The user name or password is incorrect.");
            FormsAuthentication.SetAuthCookie(userName, remember);
        }

        public static void Logoff()
        {
            FormsAuthentication.SignOut();
        }

        public static MemberUser GetUser(string userName, bool userIsOnline)
        {
            return Wrap(Membership.GetUser(userName, userIsOnline));
        }

        public static MemberUser GetUser(Guid providerUserKey, bool userIsOnline)
        {
            return Wrap(Membership.GetUser(providerUserKey, userIsOnline));
        }

        public static MemberUser GetUser(Guid providerUserKey)
        {
            return GetUser(providerUserKey, false);
        }

        /// <summary>
        /// Creates the account, and signs it in when login is set; throws with the reason when
        /// the account is refused.
        /// </summary>
        public static MemberUser Register(string userName, string email, string password, bool login, bool isApproved)
        {
            MembershipCreateStatus status;
            var user = Membership.CreateUser(userName, password, email, null, null, isApproved, out status);
            if (status != MembershipCreateStatus.Success)
                throw new MembershipCreateUserException(status);
            if (login)
                FormsAuthentication.SetAuthCookie(userName, false);
            return Wrap(user);
        }

        public static bool DeleteUser(Guid providerUserKey)
        {
            var user = Membership.GetUser(providerUserKey, false);
            return user != null && Membership.DeleteUser(user.UserName, true);
        }

        private static MemberUser Wrap(MembershipUser user)
        {
            return user == null ? null : new MemberUser(user);
        }
    }
}
