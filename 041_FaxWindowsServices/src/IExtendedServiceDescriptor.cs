using Fax.Processes;

namespace Fax.Windows.Services
{
	/// <summary>A service descriptor with the properties unique to services.</summary>
	public interface IExtendedServiceDescriptor : IServiceDescriptor
	{
		/// <summary>The event source to log event entries with.</summary>
		string EventSourceName { get; }

		/// <summary>The instance the service runs as; null when none is given.</summary>
		string Instance { get; }
	}
}
