using WelleTec.Api.Common;
using static WelleTec.Api.Common.RFApi32;

namespace WelleTec.Api.Client
{
	/// <summary>
	/// Files stored on a client workstation, maintains a list of the local files used to 
	/// send documents.
	/// </summary>
	public class LocalFiles : Files
	{
		/// <summary>
		/// Intialize as new
		/// </summary>
		/// <param name="ServerConnection"></param>
		/// <param name="Parent"></param>
		internal LocalFiles(Server ServerConnection, object Parent) : base(ServerConnection, Parent) { }

		/// <summary>
		/// Initialize off of existing
		/// </summary>
		/// <param name="ServerConnection"></param>
		/// <param name="Parent"></param>
		/// <param name="logdir"></param>
		internal LocalFiles(Server ServerConnection, object Parent, LogicalDirectory logdir) : base(ServerConnection, Parent, logdir) { }

		/// <summary>
		/// Uploads files and creates a RemoteFiles object based on the files uploaded
		/// </summary>
		/// <returns></returns>
		public RemoteFiles Upload()
		{
			// The remote set shares this list's logical directory and parent. Each file uploads
			// into it.
			RemoteFiles filesRemote = new RemoteFiles(this.Server, Parent, LogDir);
			this.Upload(filesRemote);

			return filesRemote;
		}

		/// <summary>
		/// Uploads files using already intialized RemoteFiles object
		/// </summary>
		/// <param name="filesRemote"></param>
		public void Upload(RemoteFiles filesRemote)
		{
			foreach (File file in this)
			{
				file.Upload(filesRemote);
			}
			// After uploading, this list takes the remote logical directory as its own, so later
			// operations on this list point at the remote directory.
			LogDir = filesRemote.LogDir;
		}

		/// <summary>
		/// Delete the local files.
		/// </summary>
		public void Delete()
		{
			// Every file is deleted. Any exception from DeleteLocal stops the loop and leaves the
			// remaining files in place.
			foreach (File file in this)
			{
				file.DeleteLocal();
			}
		}

		/// <summary>
		/// Delete the local files only if all files are accounted for.
		/// </summary>
		/// <returns>true if all files were deleted and accounted for, or false if not.</returns>
		public bool DeleteSilent()
		{
			bool DeleteSucceeded = true;
			// The loop does not stop on a failure, so every file is still attempted. One failure
			// is enough to make the result false.
			foreach (File file in this)
			{
				if (!file.DeleteLocalSilent())
				{
					DeleteSucceeded = false;
				}
			}
			
			return DeleteSucceeded;
		}
	}
}
