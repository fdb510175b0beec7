/*
 * Admin user form that extends EditProfileModel with the user name, the password and a flag saying
 * whether a user is being created.
 */
using System.ComponentModel.DataAnnotations;
using System.Web;
using Belrivo.Web.Models;

namespace Belrivo.Web.Areas.Manage.Models
{
  public class UserModel : EditProfileModel
  {
    public bool IsCreate { get; set; }

    [Display(Name = "User name")]
    [Required]
    [StringLength(50)]
    public string UserName { get; set; }

    [Display(Name = "Password")]
    [Required]
    [StringLength(256)]
    public string Password { get; set; }

    public UserModel()
    {
    }

    public UserModel(Obtanix.User.MemberUser user)
      : base(user)
    {
      // A null user means a new account; otherwise the existing user name fills the form.
      IsCreate = user == null;
      if (!IsCreate)
      {
        UserName = user.UserName;
      }
    }
  }
}
