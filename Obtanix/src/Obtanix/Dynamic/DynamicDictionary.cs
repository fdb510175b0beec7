using System.Collections.Generic;
using System.Dynamic;

namespace Obtanix.Dynamic
{
    /// <summary>
    /// A dynamic view of a dictionary: a member read gives the value under that key, or null when
    /// the key is missing; a member write stores the value under that key.
    /// </summary>
    public class DynamicDictionary : DynamicObject
    {
        private readonly IDictionary<string, object> dictionary;

        public DynamicDictionary(IDictionary<string, object> dictionary)
        {
            this.dictionary = dictionary;
        }

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            dictionary.TryGetValue(binder.Name, out result);
            return true;
        }

        public override bool TrySetMember(SetMemberBinder binder, object value)
        {
            dictionary[binder.Name] = value;
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames()
        {
            return dictionary.Keys;
        }
    }
}
