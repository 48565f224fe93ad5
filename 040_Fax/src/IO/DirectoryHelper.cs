using System; 
using System.Diagnostics.CodeAnalysis; 
using System.IO; 
using System.Linq; 
using System.Threading; 
using Fax.Localization;

namespace Fax.IO
{
	/// <summary>
	/// Utility methods to manipulate directories.
	/// </summary>
	public class DirectoryHelper
	{
		/// <summary>
		/// Split a wildcard pathname spec into a folder part and a searchPattern part.
		/// </summary>
		/// <remarks>
		/// The spec may be absolute or relative to the current directory.
		/// </remarks>
		/// <param name="spec"></param>
		/// <param name="folder"></param>
		/// <param name="searchPattern"></param>
		public static void SplitWildcardSpec(string spec, out string folder, out string searchPattern)
		{
			if (spec == null)
				throw new ArgumentNullException("spec");

			try
			{
				// split string into folder and searchPattern parts;
				searchPattern = Path.GetFileName(spec);
				// Example: "C:\logs\*.txt" splits into "C:\logs\" and "*.txt". A spec with no
				// folder part resolves to the current directory.
				folder = spec.Substring(0, spec.Length - searchPattern.Length);	// can't use Path.GetDirectoryName() because it chokes on *?

				if (folder != "")
					folder = Path.GetFullPath(folder);
				else
					folder = Directory.GetCurrentDirectory();
			}
			catch (Exception ex)
			{
				throw new IOException(string.Format("Invalid wildcard specification '{0}': {1}", spec, ex.Message), ex);
			}
		}

		/// <summary>
		/// Recursive calculation of total bytes of the specified folders.
		/// </summary>
		/// <param name="folder"></param>
		/// <returns></returns>
		public static long CalculateDirectorySize(string folder)
		{
			if (string.IsNullOrEmpty(folder))
			{
				throw new ArgumentNullException(new LocalizedString(typeof(DirectoryHelper), "FolderNullOrEmpty", "Folder parameter is null or empty.", folder));
			}
			if (!Directory.Exists(folder))
			{
				throw new ArgumentException(new LocalizedString(typeof(DirectoryHelper), "FolderDoesntExist", "Folder {0} does not exist.", folder));
			}

			var dir = new DirectoryInfo(folder);
			// Recurses into every subfolder; an inaccessible subfolder throws rather than being
			// skipped.
			return dir.GetFiles().Sum(file => file.Length) + 
				dir.GetDirectories().Sum(d => CalculateDirectorySize(d.FullName));
		}

		/// <summary>
		/// Perform an action on all files in a folder
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="searchPattern"></param>
		/// <param name="recurse"></param>
		/// <param name="action"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		public static int ForEachFile(string folder, string searchPattern, bool recurse, Action<string> action, CancellationToken? token)
		{
			int count = 0;
			foreach (string file in Directory.EnumerateFiles(folder, searchPattern, recurse ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly))
			{
				if(token != null)
					token.Value.ThrowIfCancellationRequested();

				action(file);
				++count;
			}
			return count;
		}

		/// <summary>
		/// Perform an action on all folders after recursing into sub-directories
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="searchPattern"></param>
		/// <param name="recurse"></param>
		/// <param name="action"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		public static int ForEachFolder(string folder, string searchPattern, bool recurse, Action<string> action, CancellationToken? token)
		{
			int count = 0;
			// The pattern also filters which subfolders are recursed into, unlike ForEachFile,
			// which searches all directories.
			foreach (string subFolder in Directory.EnumerateDirectories(folder, searchPattern))
			{
				if (token != null)
					token.Value.ThrowIfCancellationRequested();

				// Children are visited before their parent, so an action that deletes a folder
				// sees it already emptied.
				if (recurse)
					count += ForEachFolder(subFolder, searchPattern, true, action, token);
				
				action(subFolder);
				++count;
			}
			return count;
		}

		/// <summary>
		/// Delete an entire tree of files and directories
		/// </summary>
		/// <param name="folder"></param>
		/// <param name="token"></param>
		/// <returns></returns>
		public static int DeleteTree(string folder, CancellationToken? token = null)
		{
			int count = 0;

			if (Directory.Exists(folder))
			{
				// Delete files and directories in use root
				count += ForEachFile(folder, "*", true, item =>
					{
						// File.Delete fails on read-only files, so the attribute is cleared first.
						ClearReadOnly(item);
						File.Delete(item);
					}, token);

				count += ForEachFolder(folder, "*", true, Directory.Delete, token);

				Directory.Delete(folder);

				++count;
			}

			return count;
		}

		/// <summary>
		/// Clear the read-only attribute on the specified file
		/// </summary>
		/// <param name="file"></param>
		public static void ClearReadOnly(string file)
		{
			FileAttributes attributes = File.GetAttributes(file);

			// Clear the read-only attribute from this file
			if ((attributes & FileAttributes.ReadOnly) != 0)
				File.SetAttributes(file, attributes & ~FileAttributes.ReadOnly);
		}

		/// <summary>
		/// Gets a new, empty temporary directory.
		/// </summary>
		public static string GetTemporaryDirectory()
		{
			string tempDir = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(tempDir);
			return tempDir;
		}
	}
}
