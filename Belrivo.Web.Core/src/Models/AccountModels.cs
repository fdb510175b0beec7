using System.ComponentModel.DataAnnotations;
using Obtanix.User;

namespace Belrivo.Web.Models
{
    public class LoginModel
    {
        [Display(Name = "User name")]
        public string UserName { get; set; }

        [Display(Name = "Password")]
        [DataType(DataType.Password)]
        public string Password { get; set; }

        [Display(Name = "Remember me")]
        public bool RememberMe { get; set; }
    }

    public class PasswordUpdateModel
    {
        [Display(Name = "Current password")]
        [DataType(DataType.Password)]
        public string CurrentPassword { get; set; }

        [Display(Name = "New password")]
        [DataType(DataType.Password)]
        public string NewPassword { get; set; }

        [Display(Name = "Confirm new password")]
        [DataType(DataType.Password)]
        public string ConfirmNewPassword { get; set; }
    }

    /// <summary>
    /// The names and email of a staff user.
    /// </summary>
    public class EditProfileModel
    {
        [Display(Name = "First name")]
        public string FirstName { get; set; }

        [Display(Name = "Last name")]
        public string LastName { get; set; }

        [Display(Name = "Email")]
        public string Email { get; set; }

        public EditProfileModel()
        {
        }

        /// <summary>
        /// Takes the user's names and email; a null user leaves them empty.
        /// </summary>
        public EditProfileModel(MemberUser user)
        {
            if (user != null)
            {
                FirstName = user.FirstName;
                LastName = user.LastName;
                Email = user.Email;
            }
        }

        /// <summary>
        /// Writes the names and email to the user; MemberUser.Save stores them.
        /// </summary>
        public void Update(MemberUser user)
        {
            user.FirstName = FirstName;
            user.LastName = LastName;
            user.Email = Email;
        }
    }
}
