namespace WelleTec.Tools.Storage
{
	/// <summary>
	/// Callbacks that a storage provider invokes on an object after each lifecycle operation.
	/// </summary>
	public interface IStorageAware
	{
		// Raised after the object has been loaded
		void Loaded();

		// Raised after the object has been saved
		void Saved();

		// Raised after the object has been created
		void Created();

		// Raised after the object has been deleted
		void Deleted();
	}
}
