using System.Collections.Generic;

namespace WelleTec.Tools.Diagnostics
{
	/// <summary>
	/// A trace category with its display text and color.
	/// </summary>
	public class EzTraceCategory
	{
        #region fields

		/// <summary>
		/// List of categories that have been created - these are statically defined categories
		/// </summary>
		private static readonly List<EzTraceCategory> categories = new List<EzTraceCategory>();

        /// <summary>
        /// The category
        /// </summary>
		readonly string category;
        /// <summary>
        /// The category with separator
        /// </summary>
        readonly string categoryWithSeparator;
        /// <summary>
        /// The color
        /// </summary>
        readonly System.Drawing.Color color;

		/// <summary>
		/// Error category(statically defined).
		/// </summary>
		public const string Error					= "Error";

		/// <summary>
		/// Warning category (statically defined).
		/// </summary>
		public const string Warning					= "Warning";

		/// <summary>
		/// Info message category (statically defined).
		/// </summary>
		public const string Info					= "Info";

		/// <summary>
		/// Verbose Message category (desc. of operations being carried out) (statically defined).
		/// </summary>
		public const string Verbose					= "Verbose";

		/// <summary>
		/// Fail = actual failure. This should never happen category. (statically defined).
		/// </summary>
		public const string Fail					= "Fail";

		/// <summary>
		/// Internal handled exception = eh, this can happen. Nothing to be really concerned about category. (statically defined).
		/// </summary>
		public const string Handled					= "Handled";

		/// <summary>
		/// Separator
		/// </summary>
		public const string Separator				= " : ";
        #endregion

        #region constructors
		/// <summary>
		/// Static contructor for EzTraceCategory class
		/// </summary>
		static EzTraceCategory() {
			// The text with separator is written out by hand here and must match Separator;
			// changing one does not change the other.
			categories.Add( new EzTraceCategory( Error,		"Error : ",		System.Drawing.Color.Red ) );
			// Color is used for display only.
			categories.Add( new EzTraceCategory( Warning,	"Warning : ",	System.Drawing.Color.Chocolate ) );
			// Info and Verbose share the same color, so they differ only by their text.
			categories.Add( new EzTraceCategory( Info,		"Info : ",		System.Drawing.Color.Black ) );
			categories.Add( new EzTraceCategory( Verbose,	"Verbose : ",	System.Drawing.Color.Black ) );
			// Fail shares Error's color; the event log listener also maps both to Error.
			categories.Add( new EzTraceCategory( Fail,		"Fail : ",		System.Drawing.Color.Red ) );
			// Handled uses the same color as Warning.
			categories.Add( new EzTraceCategory( Handled,	"Handled : ",	System.Drawing.Color.Chocolate ) );
		}

        /// <summary>
        /// Initializes a new instance of the <see cref="EzTraceCategory"/> class.
        /// </summary>
        /// <param name="category">The category.</param>
        /// <param name="categoryWithSeparator">The category with separator.</param>
        /// <param name="color">The color.</param>
		public EzTraceCategory( string category, string categoryWithSeparator, System.Drawing.Color color ) {
			// The value is stored as given, with no check that it matches the separator text.
			this.category = category;
			this.categoryWithSeparator = categoryWithSeparator;
			this.color = color;
		}
        #endregion

        #region accessors

        /// <summary>
        /// Access to category string
        /// </summary>
        public string Category {
            get {
                return category;
            }
        }

        /// <summary>
        /// Accesses category string 
        /// </summary>
        public string CategoryWithSeparator {
            get {
                return categoryWithSeparator;
            }
        }

        /// <summary>
        /// Access Color of the category
        /// </summary>
        public System.Drawing.Color Color {
            get {
                return color;
            }
        }

        /// <summary>
        /// Gets the categories.
        /// </summary>
		static public IEnumerable<EzTraceCategory> Categories {
			get {
				// Returns the live list, typed as IEnumerable so callers cannot add to it
				// directly.
				return categories;
			}
		}
        #endregion
    }
}
