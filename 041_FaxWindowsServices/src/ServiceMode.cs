namespace Fax.Windows.Services
{
	/// <summary>What a service executable is asked to do on its command line.</summary>
	public enum ServiceMode
	{
		Run,
		Start,
		Stop,
		Query,
	}
}
