/*
 * Shared installation context that holds a caller-supplied parameter dictionary and a Log, and
 * raises change events when Action, Detail or Ticks take a new value. Parameter reads look in the
 * dictionary first and then raise ParameterNotFound so a handler can supply the value. Only then
 * does the read fall back to a default or throw. Any value found, from either source, is converted
 * to the requested type by ChangeType.
 */
using System;
using System.Collections.Generic;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Installation
{
    public class InstallerContext : IInstallerContext
    {
        /// <summary>
        /// Kept by reference, so additions through AddParameter land in the caller's dictionary,
        /// and key matching follows that dictionary's comparer.
        /// </summary>
        private readonly IDictionary<string, object> parameters;
        private readonly Log log;
        private string action;
        private string detail;
        private int ticks;

        public InstallerContext(IDictionary<string, object> parameters, Log log)
        {
            this.parameters = parameters;
            this.log = log;
        }

        #region IInstallerContext Members

        public string Action
        {
            get
            {
                return action;
            }

            set
            {
                // Events fire only on an actual change; assigning the same string again raises
                // nothing, and strings compare by content here.
                if (action != value)
                {
                    action = value;
                    FireEvent(actionChangedHandler, value);
                }
            }
        }

        /// <summary>
        /// A private backing delegate with explicit add/remove lets the setter pass the current
        /// invocation list to FireEvent.
        /// </summary>
        private event EventHandler<PropertyChangedEventArgs<string>> actionChangedHandler;
        public event EventHandler<PropertyChangedEventArgs<string>> ActionChanged
        {
            add { actionChangedHandler += value; }
            remove { actionChangedHandler -= value; }
        }

        public string Detail
        {
            get
            {
                return detail;
            }

            set
            {
                if (detail != value)
                {
                    detail = value;
                    FireEvent(detailChangedHandler, value);
                }
            }
        }

        private event EventHandler<PropertyChangedEventArgs<string>> detailChangedHandler;
        public event EventHandler<PropertyChangedEventArgs<string>> DetailChanged
        {
            add { detailChangedHandler += value; }
            remove { detailChangedHandler -= value; }
        }

        public int Ticks
        {
            get
            {
                return ticks;
            }

            set
            {
                if (ticks != value)
                {
                    ticks = value;
                    FireEvent(ticksChangedHandler, value);
                }
            }
        }

        private event EventHandler<PropertyChangedEventArgs<int>> ticksChangedHandler;
        public event EventHandler<PropertyChangedEventArgs<int>> TicksChanged
        {
            add { ticksChangedHandler += value; }
            remove { ticksChangedHandler -= value; }
        }

        public Log Log
        {
            get { return log; }
        }

        public void AddParameter(string name, object value)
        {
            // A duplicate name is rejected rather than overwritten, so replacing a value is not
            // possible through this method.
            if (parameters.ContainsKey(name))
            {
                throw new InvalidOperationException((string)new LocalizedString(GetType(), "ParameterAlreadyExists", "Parameter'{0}' cannot be added because it already exists.", new object[] { name }));
            }

            parameters[name] = value;
        }

        /// <summary>
        /// Without a default, a name missing from both the dictionary and every ParameterNotFound
        /// handler throws InvalidOperationException.
        /// </summary>
        public T GetParameter<T>(string name)
        {
            return GetParameter<T>(name, false, default(T));
        }

        /// <summary>
        /// Example: GetParameter("Port", 80) returns 80 when neither the dictionary nor a handler
        /// knows "Port"; the default is returned without conversion.
        /// </summary>
        public T GetParameter<T>(string name, T defaultValue)
        {
            return GetParameter<T>(name, true, defaultValue);
        }

        public bool HasParameter(string name)
        {
            return parameters.ContainsKey(name);
        }

        #endregion

        /// <summary>
        /// Order is dictionary, then event, then throw or default, then conversion. A value
        /// supplied by a handler is not written back to the dictionary, so the handler is asked
        /// again on each read.
        /// </summary>
        private T GetParameter<T>(string name, bool hasDefault, T defaultValue)
        {
            T result = defaultValue;
            object value;
            bool found = parameters.TryGetValue(name, out value);

            if (!found)
            {
                found = TryGetParameterViaEvent<T>(name, out value, hasDefault);
            }

            if (!found && !hasDefault)
            {
                throw new InvalidOperationException((string)new LocalizedString(GetType(), "ParameterMissing", "Parameter '{0}' was not found.", new object[] { name }));
            }

            if (found)
            {
                try
                {
                    // Conversion runs for values from both sources; a stored "8080" read as int
                    // yields 8080.
                    result = ChangeType<T>(value);
                }
                catch (Exception ex)
                {
                    // Every conversion failure, including a null value read as a value type or as
                    // Version, surfaces as InvalidOperationException naming the parameter, value
                    // and target type.
                    throw new InvalidOperationException((string)new LocalizedString(GetType(), "ParameterBadValue", "Parameter '{0}' has value '{1}' which could not be converted to type '{2}'", new object[] { name, value, typeof(T).Name }), ex);
                }
            }

            return result;
        }

        private bool TryGetParameterViaEvent<T>(string name, out object value, bool hasDefaultValue)
        {
            var args = new ParameterNotFoundEventArgs(name, typeof(T), hasDefaultValue);
            OnParameterNotFound(args);
            // A handler must set Found; a Value set without it is discarded.
            value = args.Found ? args.Value : null;
            return args.Found;
        }

        /// <summary>
        /// Version and Boolean are parsed from the value's text, so a stored string "1.2.3" becomes
        /// a Version and "True" or "false" becomes a bool. Enums are parsed case-insensitively only
        /// from strings. Everything else is cast directly when already of the type, or else goes
        /// through IConvertible, so numeric text or a boxed int can be read as long.
        /// </summary>
        private static T ChangeType<T>(object value)
        {
            if (typeof(T) == typeof(Version))
            {
                return (T)(object)new Version(value.ToString());
            }
            
            if (typeof(T).IsEnum && value is string)
            {
                return (T)(Enum.Parse(typeof(T), (string)value, true));
            }
            
            if (typeof(T) == typeof(Boolean))
            {
                return (T)(object)Boolean.Parse(value.ToString());
            }
            
            // Null passes through here: reference types get null, while a value type fails on
            // unboxing and is reported by the caller's catch.
            if (value == null || value is T)
            {
                return (T)value;
            }
            return (T)Convert.ChangeType(value, typeof(T));
        }

        private event EventHandler<ParameterNotFoundEventArgs> parameterNotFound;
        public event EventHandler<ParameterNotFoundEventArgs> ParameterNotFound
        {
            add { parameterNotFound += value; }
            remove { parameterNotFound -= value; }
        }

        /// <summary>
        /// Virtual, so a subclass can resolve missing parameters itself instead of relying on
        /// subscribers.
        /// </summary>
        protected virtual void OnParameterNotFound(ParameterNotFoundEventArgs args)
        {
            // Copying to a local keeps the null check and the call on the same delegate if the
            // last handler unsubscribes in between.
            EventHandler<ParameterNotFoundEventArgs> handler = parameterNotFound;
            if (handler != null)
            {
                handler(this, args);
            }
        }

        private void FireEvent<T>(EventHandler<PropertyChangedEventArgs<T>> eventHandler, T value)
        {
            if (eventHandler != null)
            {
                eventHandler(this, new PropertyChangedEventArgs<T>(value));
            }
        }
    }
}
