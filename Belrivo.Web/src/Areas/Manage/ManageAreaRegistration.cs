/*
 * Registers the Manage MVC area so that URLs of the form Manage/{controller}/{action}/{id} reach
 * its controllers, with Index as the default action and id optional.
 */
using System.Web.Mvc;

namespace Belrivo.Web.Areas.Manage
{
    public class ManageAreaRegistration : AreaRegistration 
    {
        public override string AreaName 
        {
            get 
            {
                return "Manage";
            }
        }

        public override void RegisterArea(AreaRegistrationContext context) 
        {
            context.MapRoute(
                "Manage_default",
                "Manage/{controller}/{action}/{id}",
                new { action = "Index", id = UrlParameter.Optional }
            );
        }
    }
}
