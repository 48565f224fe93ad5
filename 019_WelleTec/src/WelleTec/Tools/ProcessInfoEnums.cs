/*
 * Declares four small enums for process operations, statuses, types and error handling; each has
 * zero as its default value.
 */
namespace WelleTec.Tools
{
	public enum ProcessInfoCollectionOperationErrorAction
	{
		None	= 0,
		Throw	= 1,
		Retry	= 2,
	}

	public enum ProcessInfoOperation
	{
		None	= 0,
		Refresh	= 1,
		Stop	= 2,
		Start	= 3,
	}

	public enum ProcessInfoStatus
	{
		Unknown	= 0,
		Stopped	= 1,
		Running	= 2,
	}

	public enum ProcessInfoType
	{
		Application	= 0,
		Service		= 1,
	}
}
