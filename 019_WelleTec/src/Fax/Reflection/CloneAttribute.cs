/*
 * Marks a class or field with the CloneAction that Cloner applies when copying fields of that type
 * or that field; Value is the replacement used only for ForceValue.
 */
using System;

namespace Fax.Reflection
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = false, Inherited = false)]
    public class CloneAttribute : Attribute
    {
        private CloneAction action;
        private Object val;

        public CloneAction Action
        {
            get { return action; }
        }

        public Object Value
        {
            get { return val; }
            set { val = value; }
        }

        public CloneAttribute(CloneAction action)
        {
            this.action = action;
        }
    }
}
