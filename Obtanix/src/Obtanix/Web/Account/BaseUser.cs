namespace Obtanix.Web.Account
{
    /// <summary>
    /// The base of an application's user: how the user was authenticated ("User" or "Admin").
    /// </summary>
    public abstract class BaseUser
    {
        public string AuthenticationType { get; set; }
    }
}
