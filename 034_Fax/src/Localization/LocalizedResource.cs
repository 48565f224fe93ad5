namespace Fax.Localization
{
	/// <summary>
	/// Provides common functionality for various localized resources.
	/// </summary>
	public abstract class LocalizedResource
	{
		/// <summary>
		/// Initializes the <see cref="LocalizedResource"/> class.
		/// </summary>
		static LocalizedResource()
		{
			// Ensures DefaultProvider is never null until it is set, so Provider always has
			// something to fall back on.
			DefaultProvider = new NullLocalizationProvider();
		}

		/// <summary>
		/// Gets or sets the default localization provider.
		/// </summary>
		/// <value>The default provider. If a resource is not provided it falls back to a provider that returns the reference language.</value>
		/// <remarks>This value should be set around your main <c>Main</c> method or during the loading of the application.</remarks>
		public static ILocalizationProvider DefaultProvider { get; set; }
	}
}
