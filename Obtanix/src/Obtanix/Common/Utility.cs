using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;

namespace Obtanix.Common
{
    public static class Utility
    {
        /// <summary>
        /// The whole numbers in a separated list, in their order; entries that are not whole
        /// numbers are left out. Example: "12, 6,,x,3" gives 12, 6, 3.
        /// </summary>
        public static IEnumerable<int> ToInts(this string value, string separator = ",")
        {
            int i;
            return (value ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Where(d => int.TryParse(d.Trim(), out i))
                .Select(d => int.Parse(d.Trim()));
        }

        /// <summary>
        /// The Guids in a separated list, in their order. An entry that is not a Guid is left
        /// out when skipInvalid is set, and throws FormatException otherwise.
        /// </summary>
        public static IEnumerable<Guid> ToGuids(this string value, string separator = ",", bool skipInvalid = true)
        {
            Guid g;
            return (value ?? string.Empty).Split(new[] { separator }, StringSplitOptions.RemoveEmptyEntries)
                .Select(d => d.Trim())
                .Where(d => d.Length > 0 && (!skipInvalid || Guid.TryParse(d, out g)))
                .Select(d => Guid.Parse(d)).ToList();
        }

        /// <summary>
        /// The value converted to T, or the default when it is empty or does not convert.
        /// </summary>
        public static T? To<T>(string value, T? defaultValue) where T : struct
        {
            if (string.IsNullOrWhiteSpace(value))
                return defaultValue;
            try
            {
                return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(value.Trim());
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }
    }
}
