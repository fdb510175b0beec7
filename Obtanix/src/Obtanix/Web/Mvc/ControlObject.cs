/*
 * Carries the settings of one form control as settable properties with no logic. value and
 * otherName are typed object, so any value fits.
 */
namespace Obtanix.Web.Mvc
{
    public class ControlObject
    {
        public string name { get; set; }

        public string rel { get; set; }

        public object value { get; set; }

        public string type { get; set; }

        public string @class { get; set; }

        public bool multi { get; set; }

        public bool allowOtherValue { get; set; }

        public object otherName { get; set; }
    }
}
