/*
 * Stores an action's on/off switch and its condition as entries of the dictionary itself, so they
 * sit alongside any other keys. Both constructors set both keys, which the getters rely on.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class UserActionDefinition : Dictionary<string, object>
    {
        public UserActionDefinition()
        {
            Condition = null;
            IsEnabled = false;
        }
        public UserActionDefinition(UserActionCondition? when, bool isEnabled)
        {
            // ToString on a nullable that has a value gives the enum name; with no value, the
            // entry holds null.
            Condition = when.HasValue ? when.ToString() : null;
            IsEnabled = isEnabled;
        }

        public bool IsEnabled
        {
            // The cast throws if the key has been removed or holds something other than a bool.
            get { return (bool) this["IsEnabled"]; }
            set { this["IsEnabled"] = value; }
        }

        [EnumNameType(typeof(UserActionCondition))]
        public string Condition
        {
            get { return (string)this["Condition"]; }
            set { this["Condition"] = value; }
        }
    }
}
