/*
 * A dictionary of action parameters whose CanSetCondition flag is stored under the
 * "CanSetCondition" key; both constructors set that key, so the getter's lookup and cast succeed.
 */
using System.Collections.Generic;

namespace Fax.WebApi
{
    public class UserActionParameters : Dictionary<string, object>
    {
        public UserActionParameters()
        {
            CanSetCondition = false;
        }
        public UserActionParameters(bool canSetCondition)
        {
            CanSetCondition = canSetCondition;
        }

        public bool CanSetCondition
        {
            get { return (bool) this["CanSetCondition"]; }
            set { this["CanSetCondition"] = value; }
        }
    }
}
