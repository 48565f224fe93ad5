using System;
using System.Collections.Generic;
using Fax.Diagnostics;
using Fax.Localization;

namespace Fax.Installation
{
    /// <summary>
    /// Represents the context of an installation.  This provides installation parameters
    /// as well as logging functionality.
    /// </summary>
    public class InstallerContext : IInstallerContext
    {
        /// <summary>
        /// The dictionary is held by reference rather than copied, so AddParameter writes into the
        /// caller's dictionary and the caller's later changes show up here.
        /// </summary>
        private readonly IDictionary<string, object> parameters;
        private readonly Log log;

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="parameters">Parameters for this installation context.  Parameters
        /// are accessible by name and have string values.</param>
        /// <param name="log">Log for the current installation</param>
        public InstallerContext(IDictionary<string, object> parameters, Log log)
        {
            // No null check here, so a null dictionary only fails on the first parameter lookup or
            // add.
            this.parameters = parameters;
            this.log = log;
        }

        #region Properties

        /// <summary>
        /// The current Action property.  This string friendly name is printed out before the current installer
        /// begins execution.  This is strictly for informational purposes to provide a user-readable log and is
        /// not used in any computation.
        /// </summary>
        public string Action
        {
            get
            {
                return action;
            }
            set
            {
                // Setting the same string again fires nothing, so listeners see changes only and
                // never repeats.
                if (action != value)
                {
                    action = value;
                    // The field is assigned before the event fires, so a handler reading Action
                    // already sees the new value.
                    FireEvent(ActionChanged, value);
                }
            }
        }
        private string action;
        /// <summary>
        /// An event fired when the <see cref="Action"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<string>> ActionChanged;

        /// <summary>
        /// The current Detail property.  This string friendly name provides more details about the
        /// current step in an installation.   This is strictly for informational purposes to provide a user-readable log and is
        /// not used in any computation.
        /// </summary>
        public string Detail
        {
            get
            {
                return detail;
            }
            set
            {
                // Same change-only rule as Action: an unchanged value raises no DetailChanged.
                if (detail != value)
                {
                    detail = value;
                    FireEvent(DetailChanged, value);
                }
            }
        }
        private string detail;
        /// <summary>
        /// An event fired when the <see cref="Detail"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<string>> DetailChanged;

        /// <summary>
        /// Indicates the number of ticks completed for this installation.  This gets automatically
        /// changed after each installer completes execution.
        /// </summary>
        public int Ticks
        {
            get
            {
                return ticks;
            }
            set
            {
                // Equal tick counts raise no TicksChanged, so a progress display gets no redundant
                // refreshes.
                if (ticks != value)
                {
                    ticks = value;
                    // The value is not checked, so a decrease or a negative count is stored and
                    // reported like any other change.
                    FireEvent(TicksChanged, value);
                }
            }
        }
        private int ticks;
        /// <summary>
        /// An event fired when the <see cref="Ticks"/> property changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> TicksChanged;

        /// <summary>
        /// Gets the log for this installation.
        /// </summary>
        public Log Log
        {
            get
            {
                return log;
            }
        }

        #endregion

        #region Parameter Handling Code

        /// <summary>
        /// Add a parameter.  If a parameter with name already exists, an
        /// exception is thrown.
        /// </summary>
        public void AddParameter(string name, object value)
        {
            // The check comes first so an existing value is never overwritten; set the dictionary
            // directly to replace one.
            if (parameters.ContainsKey(name))
                throw new InvalidOperationException(new LocalizedString(
                    GetType(), "ParameterAlreadyExists", "Parameter'{0}' cannot be added because it already exists.", name));
            parameters[name] = value;
        }

        /// <summary>
        /// Gets a string-based parameter by name.  Will throw an exception if not found.
        /// </summary>
        /// <typeparam name="T">The type of the parameter to return.</typeparam>
        /// <param name="name">The name of the parameter.</param>
        public T GetParameter<T>(string name)
        {
            // With no default, a parameter missing from both the dictionary and every
            // ParameterNotFound handler throws.
            return GetParameter<T>(name, false, default(T));
        }

        /// <summary>
        /// Gets a string-based parameter by name.  Will not throw an exception if not found; instead,
        /// the default value will be returned.  If an explicit null is provided as the default value,
        /// and the type of the property is NOT a class (e.g. value types), an exception will be thrown
        /// because null is not valid for those types.
        /// </summary>
        /// <typeparam name="T">The type of the parameter.</typeparam>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="defaultValue">The default value to return.</param>
        public T GetParameter<T>(string name, T defaultValue)
        {
            // Passing default(T) as the default still counts as having one, so for example
            // GetParameter<int>("x", 0) returns 0 when x is missing.
            return GetParameter<T>(name, true, defaultValue);
        }

        /// <summary>
        /// Determines if a parameter with this name was defined.
        /// </summary>
        /// <param name="name">Name of the parameter.</param>
        /// <returns>True if the parameter is present, false otherwise.</returns>
        public bool HasParameter(string name)
        {
            return parameters.ContainsKey(name);
        }

        /// <summary>
        /// Internal logic for getting parameters.  If hasDefault is
        /// false, an exception will be thrown if the parameter is
        /// not present.  If hasDefault is true, the value of defaultValue
        /// will be returned.
        /// </summary>
        private T GetParameter<T>(string name, bool hasDefault, T defaultValue)
        {
            // The default survives only when nothing is found; a found value, even null, replaces
            // it through ChangeType.
            T result = defaultValue;
            object paramValue;

            //try to get the parameter directly from the context
            bool foundParameter = parameters.TryGetValue(name, out paramValue);

            //if the parameter was not found directly via the context,
            //try to get it via the event
            if (!foundParameter)
                foundParameter = TryGetParameterViaEvent<T>(name, out paramValue, hasDefault);

            //if the parameter was not found directly or via the event,
            //and a default value was not provided, throw an exception
            if (!foundParameter && !hasDefault)
                throw new InvalidOperationException(new LocalizedString(
                    GetType(), "ParameterMissing", "Parameter '{0}' was not found.", name));

            // A value found through either path is converted even when a default exists; a bad
            // value throws rather than falling back to the default.
            if (foundParameter)
                try
                {
                    result = ChangeType<T>(paramValue);
                }
                catch (Exception e)
                {
                    // The original conversion error is kept as the inner exception, and the
                    // message shows the raw value and the target type name.
                    throw new InvalidOperationException(new LocalizedString(
                        GetType(), "ParameterBadValue", "Parameter '{0}' has value '{1}' which could not be converted to type '{2}'",
                        name, paramValue, typeof(T).Name), e);
                }
            return result;
        }

        /// <summary>
        /// Try to get a parameter via the ParameterNotFound event.
        /// </summary>
        /// <typeparam name="T">The parameter type.</typeparam>
        /// <param name="name">The name of the parameter.</param>
        /// <param name="value">The value of the parameter if found.</param>
        /// <param name="hasDefaultValue">True if a default value is available.</param>
        /// <returns>True if the parameter was found via the event, false otherwise.</returns>
        private bool TryGetParameterViaEvent<T>(string name, out object value, bool hasDefaultValue)
        {
            ParameterNotFoundEventArgs args = new ParameterNotFoundEventArgs(name, typeof(T), hasDefaultValue);
            OnParameterNotFound(args);
            // A handler that sets Value but leaves Found false is ignored, and the caller gets
            // null.
            value = args.Found ? args.Value : null;
            return args.Found;
        }

        /// <summary>
        /// Special handling for type changes.  Many of the types we need to handle here CANNOT be changed by IConvertible.
        /// For example, int[] c = (int[])(double[])new double[] { 9 }; throws an exception because the conversion
        /// is not valid.  If anything else gets into this method that IConvertible cannot handle,
        /// an exception will be thrown.
        /// </summary>
        /// <typeparam name="T">The type of the parameter to return.</typeparam>
        /// <param name="value">The value to convert.</param>
        /// <returns>The converted value.</returns>
        private static T ChangeType<T>(object value)
        {
            // The special cases come before the plain cast because a string such as "2.1" cannot
            // be cast to Version, bool or an enum.
            if (typeof(T) == typeof(Version))
                return (T)(object)new Version(value.ToString());

            // Enum names are matched ignoring case, so "Daily" and "daily" give the same value.
            // Non-string values fall through to the plain cast.
            if (typeof(T).IsEnum && value is string)
                return (T)Enum.Parse(typeof(T), (string)value, true);

            // Converting to a string first lets both "True" and a boxed true work, but any text
            // other than true or false throws FormatException.
            if (typeof(T) == typeof(bool))
                return (T)(object)bool.Parse(value.ToString());

            // A value already of the requested type (or null) is cast directly; anything else,
            // such as numeric text or a boxed int requested as long, goes through IConvertible.
            if (value == null || value is T)
                return (T)value;
            return (T)Convert.ChangeType(value, typeof(T));
        }

        /// <summary>
        /// Fired when a parameter is not found explicitly.  This gives
        /// a chance for someone to handle fetching it from another location
        /// if desired or to default it.
        /// </summary>
        public event EventHandler<ParameterNotFoundEventArgs> ParameterNotFound;
        /// <summary>
        /// Fires the <see cref="ParameterNotFound"/> event.
        /// </summary>
        /// <param name="args">Parameters for the event.</param>
        protected virtual void OnParameterNotFound(ParameterNotFoundEventArgs args)
        {
            // The delegate is copied first so a handler unsubscribing between the check and the
            // call cannot cause a null call.
            EventHandler<ParameterNotFoundEventArgs> handler = ParameterNotFound;
            if (handler != null)
                handler(this, args);
        }

        #endregion

        /// <summary>
        /// Fires an event with a property changed event type.
        /// </summary>
        private void FireEvent<T>(EventHandler<PropertyChangedEventArgs<T>> eventHandler, T value)
        {
            // The event delegate is passed by value, so the snapshot is taken at the call site and
            // no separate copy is needed here.
            if (eventHandler != null)
                eventHandler(this, new PropertyChangedEventArgs<T>(value));
        }
    }

    /// <summary>
    /// Represents data passed in the ParameterNotFound event.
    /// </summary>
    public class ParameterNotFoundEventArgs : EventArgs
    {
        private readonly string name;
        private readonly Type type;
        private readonly bool hasDefaultValue;

        /// <summary>
        /// Constructs new instance of this class.
        /// </summary>
        /// <param name="name">Parameter name.</param>
        /// <param name="type">Parameter type.</param>
        /// <param name="hasDefaultValue">Tue if a defautl value is available (explicit or general-null).</param>
        public ParameterNotFoundEventArgs(string name, Type type, bool hasDefaultValue)
        {
            this.name = name;
            this.type = type;
            this.hasDefaultValue = hasDefaultValue;
        }

        /// <summary>
        /// True if the parameter has a default value, false otherwise (so not even a null default
        /// value was explicitly specified).
        /// </summary>
        public bool HasDefaultValue
        {
            get
            {
                return hasDefaultValue;
            }
        }

        /// <summary>
        /// Gets the type parameter.
        /// </summary>
        public Type Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// Gets the name of the parameter.
        /// </summary>
        public string Name
        {
            get
            {
                return name;
            }
        }

        /// <summary>
        /// On return, allows you to publish the value that was found.
        /// </summary>
        public object Value
        {
            get;
            set;
        }

        /// <summary>
        /// On return, must be set to true (and value set to a valid object)
        /// to indicate the parameter was found.
        /// </summary>
        public bool Found
        {
            get;
            set;
        }
    }

    /// <summary>
    /// EventArgs class for when a property is changed.
    /// </summary>
    /// <typeparam name="T">The type of object that changed.</typeparam>
    public class PropertyChangedEventArgs<T> : EventArgs
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="value">The value that changed.</param>
        public PropertyChangedEventArgs(T value)
        {
            this.value = value;
        }

        /// <summary>
        /// Gets the value that changed.
        /// </summary>
        public T Value
        {
            get
            {
                return value;
            }
        }
        private readonly T value;
    }
}
