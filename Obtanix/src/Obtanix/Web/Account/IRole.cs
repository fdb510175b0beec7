namespace Obtanix.Web.Account
{
    /// <summary>
    /// A role that users are in.
    /// </summary>
    public interface IRole
    {
        string Name { get; }
    }
}
