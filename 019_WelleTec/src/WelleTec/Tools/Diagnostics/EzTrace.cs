using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Collections.Generic;

namespace WelleTec.Tools.Diagnostics {
    /// <summary>
    /// Trace switch class (derived from TraceSwitch from standard trace toolset).
    /// </summary>
    [DebuggerDisplay("Name = {DisplayName}, Level = {Level}")]
    public class EzTrace : TraceSwitch {

        #region switches...
        //kind of trace switches for general app environment
        private static readonly EzTrace localizationTrace;
        /// <summary>
        /// These fields are set only by the static constructor. Each switch also lands in the
        /// traces list via the instance constructor.
        /// </summary>
        private static readonly EzTrace wizardTrace;
        private static readonly EzTrace userinterfaceTrace;
        private static readonly EzTrace processTrace;
        private static readonly EzTrace serviceTrace;
        private static readonly EzTrace securityTrace;
        private static readonly EzTrace generalTrace;
        #endregion

        #region private (static/class state)
        /// <summary>
        /// List of predefined traces.
        /// </summary>
        private static readonly List<EzTrace> predefinedTraces;
        /// <summary>
        /// Reusable trace list.
        /// </summary>
        private static List<EzTrace> traces;

        /// <summary>
        /// Default trace level for new trace file. The initial value (Error) can be
        /// overridden by changing GlobalLevel which will explicitly change the level of
        /// all trace Managed (we maintain member variable for some convenience stuff)
        /// </summary>
        private static TraceLevel defaultTraceLevel = TraceLevel.Error;
        #endregion

        #region constructors
        /// <summary>
        /// Trace class default (static) constructor - creates statically defined trace declarations
        /// </summary>
        static EzTrace() {
            //init predefined list ...
            if (predefinedTraces == null) {
                // This check always succeeds, because the static constructor runs only once.
                predefinedTraces = new List<EzTrace>();
            }

            //construct predefined trace definitions (and load their definitions into the config instance
            localizationTrace = new EzTrace("Localization", "Localization-related logging.");

            // Every switch created here reads the executable's .config file again to pick up any
            // saved level.
            wizardTrace = new EzTrace("Wizard", "Wizard-related logging.");

            userinterfaceTrace = new EzTrace("User Interface", "User-interface related logging.");

            processTrace = new EzTrace("Process", "Process-related logging.");

            serviceTrace = new EzTrace("Service", "Service-related logging.");
            
            securityTrace = new EzTrace("Security", "Security-related logging.");

            generalTrace = new EzTrace("General", "General logging.");

            //load default traces into the predefined list
            predefinedTraces.Add(localizationTrace);
            // The order here is the order that predefinedTraces keeps.
            predefinedTraces.Add(wizardTrace);
            predefinedTraces.Add(userinterfaceTrace);
            predefinedTraces.Add(processTrace);
            predefinedTraces.Add(serviceTrace);
            predefinedTraces.Add(securityTrace);
            predefinedTraces.Add(generalTrace);
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="displayName">Name displayed in the ui.</param>
        /// <param name="description">Description displayed in the ui.</param>
        public EzTrace(string displayName, string description)  : this(displayName, description, defaultTraceLevel) {
            //potentially override the trace level if config defines this trace
            EzTraceProxy[] proxieList = LoadFromConfig(Application.ExecutablePath + ".config");
            // If a name appears more than once, the last matching entry in the config wins.
            foreach(EzTraceProxy proxy in proxieList) {
                if(proxy.DisplayName == displayName) {
                    //override level ala config definition
                    this.Level = proxy.Level;
                }
            }
        }

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="displayName">Name displayed in the ui.</param>
        /// <param name="description">Description displayed in the ui.</param>
        /// <param name="ignoreDefaultTraceLevel">True to use the trace level already in place by a saved configuration.</param>
        public EzTrace(string displayName, string description, bool ignoreDefaultTraceLevel) : this(displayName, description, ignoreDefaultTraceLevel, defaultTraceLevel) {}

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="displayName">Name displayed in the ui.</param>
        /// <param name="description">Description displayed in the ui.</param>
        /// <param name="level">Level which you.</param>
        public EzTrace(string displayName, string description, TraceLevel level) : this(displayName, description, false, level) {}

        /// <summary>
        /// Constuctor.
        /// </summary>
        /// <param name="displayName">Name displayed in the ui.</param>
        /// <param name="description">Description displayed in the ui.</param>
        /// <param name="ignoreTraceLevel">True to use the trace level already in place by a saved configuration.</param>
        /// <param name="level">Level which you.</param>
        protected EzTrace(string displayName, string description, bool ignoreTraceLevel, TraceLevel level) : base(displayName, description) {
            // The static list is built lazily and is not synchronised, so switches created at the
            // same time on different threads can race.
            if (traces == null) {
                traces = new List<EzTrace>();
            }

            // Every instance is registered and never removed, so GlobalLevel and FindInstance see
            // them for the life of the process.
            traces.Add(this);

            // When ignoreTraceLevel is true, the level set by the base TraceSwitch from its config
            // lookup is kept.
            if (!ignoreTraceLevel) {
                this.Level = level;
            }
        }
        #endregion

        #region tracing methods

		/// <summary>
		/// Does the actual trace output at error level of for an error using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
        public void Error(string message) {
			// Trace output failures are swallowed so that logging never throws into the caller.
			// The same pattern repeats in every method below.
			if(this.TraceError) {
                try {
				Trace.WriteLine(message, EzTraceCategory.Error );
                } catch (Exception) { }
			}
		}

		/// <summary>
		/// Does the actual trace output at error level of for an error using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
		/// <param name="e">Exception object that encapsulates the formatting and emitting to the trace sink for handling exceptions.</param>
		public void Error( string message, Exception e ) {
            if (this.TraceError) {
                try {
				Trace.WriteLine( FormatException( message, e, true ), EzTraceCategory.Error );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at warning level of for an warning using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
        public void Warning(string message) {
			if( this.TraceWarning ) {
                try {
				Trace.WriteLine(message, EzTraceCategory.Warning );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at warning level of for an warning using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
		/// <param name="e">Exception object that encapsulates the formatting and emitting to the trace sink for handling exceptions.</param>
		public void Warning( string message, Exception e ) {
            if (this.TraceWarning) {
                try {
				Trace.WriteLine( FormatException( message, e, true ), EzTraceCategory.Warning );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at info level of for an info message using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
        public void Info(string message) {
			if(this.TraceInfo) {
                try {
				Trace.WriteLine(message, EzTraceCategory.Info );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at info level of for an info message using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
		/// <param name="e">Exception object that encapsulates the formatting and emitting to the trace sink for handling exceptions.</param>
		public void Info(string message, Exception e) {
            if(this.TraceInfo) {
                try {
				Trace.WriteLine(FormatException( message, e, true ), EzTraceCategory.Info );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at verbose level of for informative message using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
        public void Verbose(string message) {
			if( this.TraceVerbose ) {
                try {
				Trace.WriteLine(message, EzTraceCategory.Verbose );
                } catch (Exception) {}
			}
		}

		/// <summary>
		/// Does the actual trace output at verbose level of for informative message using the proper event category flag.
		/// </summary>
		/// <param name="message">Message to attach to the error event</param>
		/// <param name="e">Exception formatting; allows us to be able to output decent error trace about thrown exceptions easily.</param>
		public void Verbose( string message, Exception e ) {
            if( this.TraceVerbose ) {
                try {
				Trace.WriteLine( FormatException( message, e, true ), EzTraceCategory.Verbose ) ;
                } catch (Exception) {}
			}
		}

        #endregion

        /// <summary>
        /// Formats simple or complex (inner exceptions recursively) exceptions into strings suitable for tracing
        /// </summary>
        /// <param name="e">Exception to format</param>
        /// <param name="recurseInner">True to recurse exceptions, false to ignore (only display top-level exception)</param>
		public  static string FormatException( Exception e, bool recurseInner ) {
			// Always uses modern tab formatting.
			return FormatException( null, e, recurseInner, true );
		}

		/// <summary>
		/// Format exceptions w/ user message that describes specific context of an exception.
		/// </summary>
		/// <param name="message">Custom message to give a bit more context to a halted event.</param>
		/// <param name="e">Exception to format.</param>
		/// <param name="recurseInner">True to include inner exception parts. False to ignore them (surface of the top layer).</param>
		/// <returns></returns>
		public  static string FormatException(string message, Exception e, bool recurseInner) {
			return FormatException( message, e, recurseInner, true );
		}

		/// <summary>
		/// Format exceptions w/ user message that describes specific context of an exception.
		/// </summary>
		/// <param name="e">Exception to format.</param>
		/// <param name="recurseInner">True to include inner exception parts. False to ignore them (surface of the top layer).</param>
		/// <param name="modernFormatting">True to use a leading tab for each line in the given output. False for legacy formatting.</param>
		/// <returns></returns>
		public  static string FormatException( Exception e, bool recurseInner, bool modernFormatting ) {
			return FormatException( null, e, recurseInner, modernFormatting );
		}

		/// <summary>
		/// Format exceptions w/ user message that describes specific context of an exception.
		/// </summary>
		/// <param name="message">Custom message to give a bit more context to a halted event.</param>
		/// <param name="e">Exception to format.</param>
		/// <param name="recurseInner">True to include inner exception parts. False to ignore them (surface of the top layer).</param>
		/// <param name="modernFormatting">True to use a leading tab for each line in the given output. False for legacy formatting.</param>
		/// <returns></returns>
		public  static string FormatException( string message, Exception e, bool recurseInner, bool modernFormatting ) {
			System.Text.StringBuilder	sbTrace = new System.Text.StringBuilder();
			// The top level starts with no indent; each inner exception adds one more step of
			// indentation.
			FormatExceptionCore( sbTrace, "", message, e, recurseInner, modernFormatting );
			return sbTrace.ToString();
		}

		/// <summary>
		/// Format exceptions w/ user message that describes specific context of an exception. This function does the real work.
		/// </summary>
		/// <param name="build">StringBuilder to build the result on.</param>
		/// <param name="indent">Indent for this recursion level.</param>
		/// <param name="message">Custom message to give a bit more context to a halted event.</param>
		/// <param name="e">Exception to format.</param>
		/// <param name="recurseInner">True to include inner exception parts. False to ignore them (surface of the top layer).</param>
		/// <param name="modernFormatting">True to use a leading tab for each line in the given output. False for legacy formatting.</param>
		/// <returns></returns>
		static void FormatExceptionCore( System.Text.StringBuilder build, string indent, string message, Exception e, bool recurseInner, bool modernFormatting ) {
			// Modern formatting indents with a tab, legacy formatting with three spaces.
			string			extraIndent = ( modernFormatting ) ? "\t" : "   ";
            string          eol         = Environment.NewLine;

			if ( ! string.IsNullOrEmpty( message ) ) {
				build.Append( indent );
				build.Append( message );
				build.Append( eol );
			}			

			build.Append( indent );
			// Adds the type's full name. The e parameter must not be null.
			build.Append( e.GetType(  ) );
			build.Append( ": " );
			build.Append( e.Message );
			build.Append( eol );
			build.Append( indent );
			build.Append( extraIndent );
			// The stack trace's first line follows the indent added just above; its later lines
			// get the prefix inside ReformatStackTrace.
			build.Append( ReformatStackTrace( e.StackTrace, indent + extraIndent ) );

			if( recurseInner && e.InnerException != null ) {
				build.Append( eol );
				// Recurses through the whole inner-exception chain, adding one indent per level.
				FormatExceptionCore( build, indent + extraIndent, "Inner exception", e.InnerException, recurseInner, modernFormatting );
			}
		}

		/// <summary>
		/// Reformat exception stack trace.
		/// </summary>
		/// <param name="original">Original stack trace.</param>
		/// <param name="prefix">Prefix to prepend on each line of reformatted stack trace.</param>
		/// <returns></returns>
		public static string ReformatStackTrace( string original, string prefix ) {
			if( original == null ) {
				// A null stack trace, for an exception that was never thrown, is replaced by this
				// text.
				original = "No stack trace available.";
			}

			System.Text.StringBuilder	reformatted = new System.Text.StringBuilder( original.Length * 2 );
			int i = 0;
			bool			firstLine = true;
			bool			done = false;
			while( ! done ) {
				// Leading spaces are stripped from every line so that prefix alone controls the
				// indent. An empty string, or one that is all spaces, runs past the end and throws
				// IndexOutOfRangeException.
				while( original[i] == ' ' ) {
					++i;
				}

				// Lines are split on Environment.NewLine, so traces that use bare LF are treated
				// as one line.
				int				eol = original.IndexOf( System.Environment.NewLine, i );
				if( eol >= 0 ) {
					// The first line gets no prefix, because the caller has already written its
					// indent.
					if( ! firstLine ) {
						reformatted.Append( prefix );
					}

					reformatted.Append( original, i, eol - i );
					reformatted.Append( Environment.NewLine );
					i = eol + Environment.NewLine.Length;
				} else {
					if( ! firstLine ) {
						reformatted.Append( prefix );
					}

					// The last line gets no trailing newline.
					reformatted.Append( original, i, original.Length - i );
					done = true;
				}

				firstLine = false;
			}

			return reformatted.ToString();
		}

        #region static collection accessor & utility methods

        ///<summary>
		/// Retrieves reference to internal collection of internally managed EzTrace objects.
		/// </summary>
		public static System.Collections.ICollection Instances {
            get {
                // Returns the live list, not a copy; it is null only if no EzTrace has been built,
                // which the static constructor rules out.
                return EzTrace.traces;
            }
        }

        /// <summary>
        /// Find instance of trace from internal trace collection.
        /// </summary>
        /// <param name="strDisplayName">Display name of EzTrace reference to find in saved collection.</param>
        /// <returns>Reference to internal trace collection instance.</returns>
        public static EzTrace FindInstance(string strDisplayName) {
            EzTrace trace = null;
            foreach (EzTrace t in traces) {
                // The name match is exact and case sensitive; the first match wins, and null is
                // returned if none matches.
                if (String.Compare(strDisplayName, t.DisplayName) == 0) {
                    trace = t;
                    break;
                }
            }
            return trace;
        }
		
        /// <summary>
		/// Saves the specified collection's EzTrace/EzTraceProxy information to the given config file.
		/// </summary>
		/// <param name="collection">ICollection to save</param>
		/// <param name="bSaveLevels">True to save the current trace level, false to ignore the current trace level (keeps the default install level when saving)</param>
		/// <param name="strConfigFile">Config file to save traces out to</param>
		public static void SaveToConfig( System.Collections.ICollection collection, bool bSaveLevels, string strConfigFile ) {
			AppConfig	config = new AppConfig();
			// The file is read, changed in memory, then written back whole.
			config.Load( strConfigFile );
			SaveToConfig( collection, bSaveLevels, config );
			config.Save( strConfigFile );			
		}

		/// <summary>
		/// Saves current EzTrace collection to the given AppConfig instance.
		/// </summary>
        /// <param name="collection">Collection (to save configuration settings from).</param>
        /// <param name="bSaveLevels">True to save levels - sets them to the state in the collection.</param>
		/// <param name="config">Config file instance to operate on when saving new settings to the EzTrace collection</param>
		public static void SaveToConfig( System.Collections.ICollection collection, bool bSaveLevels, AppConfig config ) {
            //get existing config switches containing element (or create it)
			System.Xml.XmlNode	switches = config.GetNode( "/configuration/system.diagnostics/switches", true );
			// Both parent nodes are created if they are missing, so the lookups below never see
			// null.
			System.Xml.XmlNode  appsettings = config.GetNode ("/configuration/appSettings", true);

            //interate through the collection
			foreach( object obj in collection ) {
				// Accepts a mix of EzTrace and EzTraceProxy; any other element type throws
				// InvalidCastException.
				EzTraceProxy		proxy = ( obj is EzTrace ) ? new EzTraceProxy( (EzTrace)obj ) : (EzTraceProxy)obj;

                //look for an existing node w/ this same name
                System.Xml.XmlNode eachNode = switches.SelectSingleNode(String.Format("add[@name='{0}']", proxy.DisplayName));
                // New switches are always written with their level; existing ones keep the file's
                // value unless bSaveLevels is set.
                if (eachNode != null) {
                    //we found it, if we're required to save levels then update the value
                    if (bSaveLevels) {
                        //save level
                        eachNode.Attributes["value"].Value = ((int) proxy.Level).ToString();
                    }
                } else {
                    //couldn't find, so we'll need to add the XML node
					config.AppendNewNameValuePair( switches, "add", proxy.DisplayName, ((int)proxy.Level).ToString() );
                }

                //see if there's an existing node for the description of the trace class (string)
				string		description = proxy.DisplayName + ".Description";		// don't localize without note in Help file
				// The name is placed into the XPath without escaping, so a display name that
				// contains an apostrophe breaks the query.
				eachNode = appsettings.SelectSingleNode( "add[@key='" + description + "']" );
				// Descriptions are always written over, whatever bSaveLevels says.
				if ( eachNode == null ) {
                    //didn't exist, we have to add one
					config.AppendNewKeyValuePair( appsettings, "add", description, proxy.Description );
				} else {
                    //it did exist, so we just overwrite the value
					eachNode.Attributes["value"].Value = proxy.Description;
				}
			}
		}

		/// <summary>
		/// Loads an EzTraceProxy[] from the given config file.
		/// </summary>
		/// <param name="strConfigFile">The config file.</param>
		/// <returns>EzTraceProxy[]</returns>
		public static EzTraceProxy[]	LoadFromConfig( string strConfigFile ) {
			// A config file that is missing or cannot be loaded yields an empty array rather than
			// an error.
			EzTraceProxy[]			proxies = new EzTraceProxy[0];
			AppConfig			config = new AppConfig();
			// The proxies come only from this file.
			if ( config.Load( strConfigFile ) ) {
				proxies = LoadFromConfig( config );
			}
			return proxies;
		}

		/// <summary>
		/// Loads trace objects from an AppConfig instance.
		/// </summary>
		/// <param name="config">Configuration to load the traces from</param>
		/// <returns>EzTraceProxy[]</returns>
		public static EzTraceProxy[] LoadFromConfig( AppConfig config ) {
			System.Collections.ArrayList	list = new System.Collections.ArrayList();
			// Passing true may create the missing nodes in the in-memory document; the file is not
			// saved here.
			System.Xml.XmlNode				switches = config.GetNode( "/configuration/system.diagnostics/switches", true );
			System.Xml.XmlNode				appSettings = config.GetNode( "/configuration/appSettings", true );

			foreach( System.Xml.XmlNode node in switches.SelectNodes( "add" ) ) {
				string					name = node.Attributes["name"].Value;
				// Enum.Parse accepts both names like "Warning" and numbers like "2"; an entry
				// with any other text is another kind of switch and is skipped.
				string					sLevel = node.Attributes["value"].Value;
				// A number outside the enum's range is still accepted by Enum.Parse.
				TraceLevel level;
				try {
					level = (TraceLevel) Enum.Parse( typeof(TraceLevel), sLevel );
				} catch( ArgumentException ) {
					continue;
				}

				System.Xml.XmlNode		appNode = appSettings.SelectSingleNode("add[@key='" + name + ".Description']");
				// A missing description becomes an empty string.
				string					description = ( appNode != null ) ? appNode.Attributes["value"].Value: "";
				list.Add( new EzTraceProxy( name, description, level, null ) );
			}

            //new up list and return to caller.
			EzTraceProxy[] proxies = new EzTraceProxy[list.Count];
			// Copies out of the untyped list into the typed array.
			list.CopyTo( proxies );
			return proxies;
		}

        /// <summary>
        /// Gets and sets GlobalLevel.
        /// </summary>
        public static TraceLevel GlobalLevel {
			// This is the level new switches start with before any config override.
			get {
                return EzTrace.defaultTraceLevel;
			}
			set {
                // Also overwrites the level of every existing switch, including levels loaded from
                // the config.
                EzTrace.defaultTraceLevel = value;
				// The list is read without a lock while it is being iterated.
				foreach(EzTrace trace in EzTrace.Instances) {
					trace.Level = EzTrace.defaultTraceLevel;
				}
			}
		}
        #endregion

        #region predefined static trace objects
        /// <summary>
        /// The property getters below return the switches made in the static constructor, so they
        /// are never null.
        /// </summary>
        public static EzTrace LocalizationTrace {
            get
            {
                return EzTrace.localizationTrace;
            }
        }

        /// <summary>
        /// Display name "Wizard".
        /// </summary>
        public static EzTrace WizardTrace {
            get
            {
                return EzTrace.wizardTrace;
            }
        }

        /// <summary>
        /// The display name "User Interface" contains a space, and this is the name used as the
        /// config key.
        /// </summary>
        public static EzTrace UserInterfaceTrace {
            get
            {
                return EzTrace.userinterfaceTrace;
            }
        }

        /// <summary>
        /// Display name "Process".
        /// </summary>
        public static EzTrace ProcessTrace {
            get
            {
                return EzTrace.processTrace;
            }
        }

        /// <summary>
        /// Display name "Service".
        /// </summary>
        public static EzTrace ServiceTrace {
            get
            {
                return EzTrace.serviceTrace;
            }
        }

        /// <summary>
        /// Display name "Security".
        /// </summary>
        public static EzTrace SecurityTrace {
            get
            {
                return EzTrace.securityTrace;
            }
        }

        /// <summary>
        /// Display name "General".
        /// </summary>
        public static EzTrace GeneralTrace {
            get
            {
                return EzTrace.generalTrace;
            }
        }
        #endregion
    }
}
