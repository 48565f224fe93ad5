namespace Fax.WebApi
{
	/// <summary>
	/// Command for creating a new resource.
	/// </summary>
	public class ResourceCreationCommand : Command<IId>
	{
		/// <summary>
		/// Names the controller that creates the resource; the command's result is the new
		/// resource's Id.
		/// </summary>
		public string Controller { get; set; }
	}
}
