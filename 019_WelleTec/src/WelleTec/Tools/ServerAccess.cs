/*
 * Checks, from this machine, whether the current user can reach a WelleTec server's registry, its
 * WelleTec share, and its image and outgoing folders, according to a set of requirement flags.
 * CheckRequirements runs each requested check in a fixed order and adds one ServerAccessMessage
 * per outcome to a ServerAccessMessageCollection. That collection keeps a running count of error
 * messages. DemandRequirements turns any error into a ServerAccessException that carries all the
 * messages. Each file-system check writes a temporary file, then reads it back and deletes it,
 * trying each later step only if the write succeeded. Most failures are recorded as error
 * messages; only invalid share flags and a failed registry write are thrown.
 */
#region Using
using System;
using System.IO;
using System.Data;
using System.Data.Odbc;
using System.Collections;
using System.Collections.Generic;
using System.ServiceProcess;
using System.Runtime.Remoting;
using System.Net.Sockets;
#endregion

namespace WelleTec.Tools
{
	#region ServerAccessValidator Class
	/// <summary>
	/// Holds the target server name and the requirement flags. Requirements must be set before
	/// calling CheckRequirements, because with no flags set no check runs and an empty collection
	/// is returned.
	/// </summary>
	public class ServerAccessValidator
	{
		#region Private Declarations
		private static readonly Localizer loc = new Localizer();
		private readonly string serverName;
		private ServerAccessRequirements requirements;
		#endregion
		#region Constructors
		public ServerAccessValidator(string serverName)
		{
			this.serverName = serverName;
		}
		#endregion
		#region Public Properties
		public string ServerName
		{
			get { return serverName; }
		}
		public ServerAccessRequirements Requirements
		{
			get { return requirements; }
			set { requirements = value; }
		}
		#endregion
		#region Public Methods
		/// <summary>
		/// The registry is checked first, so its messages come before any share or folder messages.
		/// The share flag rules are tested only after the registry check has run, so an invalid
		/// combination throws and the registry messages are lost.
		/// </summary>
		public ServerAccessMessageCollection CheckRequirements()
		{
			ServerAccessMessageCollection ret = new ServerAccessMessageCollection();

			bool regRead = (requirements & ServerAccessRequirements.RegistryReadAccess) != 0;
			bool regWrite = (requirements & ServerAccessRequirements.RegistryWriteAccess) != 0;
			if (regRead || regWrite)
				CheckRegistryAccess(serverName ,regWrite, ret);

			bool shareRead = (requirements & ServerAccessRequirements.ShareReadAccess) != 0;
			bool shareWrite = (requirements & ServerAccessRequirements.ShareWriteAccess) != 0;
			bool shareDelete = (requirements & ServerAccessRequirements.ShareDeleteAccess) != 0;
			// Share read and delete are tested through the file that the write test creates, so
			// neither can be requested without write; for example, ShareReadAccess alone throws
			// here.
			if (shareRead && !shareWrite)
				throw new InvalidOperationException("ShareReadAccess requires ShareWriteAccess.");
			if (shareDelete && !shareWrite)
				throw new InvalidOperationException("ShareDeleteAccess requires ShareWriteAccess.");

			// Write is always tested once any share flag is set; only read and delete are passed
			// on as options.
			if (shareRead || shareWrite || shareDelete)
				CheckShareAccess(serverName, shareRead, shareDelete, ret);

			// The image and outgoing folders are each tested for write, read and delete whenever
			// their flag is set, with no separate read or delete flags.
			if ((requirements & ServerAccessRequirements.ImageAllAccess) != 0)
				CheckLogicalFolderAccess(serverName, ProductInfo.LogicalFolder.Image, ret);

			if ((requirements & ServerAccessRequirements.OutgoingAllAccess) != 0)
				CheckLogicalFolderAccess(serverName, ProductInfo.LogicalFolder.Outgoing, ret);

			return ret;
		}

		/// <summary>
		/// Only messages marked as errors cause the throw; success messages alone let this return
		/// normally. Exceptions raised inside CheckRequirements, such as the invalid-flag one or a
		/// failed registry write, pass through unchanged rather than being wrapped.
		/// </summary>
		public void DemandRequirements()
		{
			ServerAccessMessageCollection messages = CheckRequirements();
			if (messages.ContainsErrors)
				throw new ServerAccessException(messages);
		}
		#endregion
		#region Private Methods
		/// <summary>
		/// Tests access through the RFServerName value under the Install key on the named server,
		/// which is reached as a remote registry path.
		/// </summary>
		private static void CheckRegistryAccess(string serverName, bool requiresWriteAccess, ICollection<ServerAccessMessage> messages)
		{
			string regKey = Registry.RegistryUtil.MakeRemotePath(serverName, @"\HKLM\SOFTWARE\WelleTec\Install");
			string regValue = "RFServerName";
			string value = string.Empty;

			//
			// Check read access, which is implied if we can get a non-empty value
			// from the registry successfully.
			//
			bool regReadGood = false;
			try
			{
				value = Registry.RegistryUtil.GetValue<string>(regKey, regValue, string.Empty);
				// A read that succeeds but returns an empty or missing value still counts as an
				// error. It also blocks the write test below, because there is no value to write
				// back.
				if (!string.IsNullOrEmpty(value))
				{
					regReadGood = true;
					string message = loc.Get("RegistryReadVerified", "Read access to WelleTec registry on server '{0}' verified."); 
					message = string.Format(message, serverName);
					messages.Add(new ServerAccessMessage(message, false));
				}
				else
				{
					string message = loc.Get("RegistryReadMissingValue", "Read access to WelleTec registry on server '{0}' verified but an expected value was not found; check that the WelleTec server is correctly installed.");
					message = string.Format(message, serverName);
					messages.Add(new ServerAccessMessage(message, true));
				}
			} 
			catch (Exception ex)
			{
				string message = loc.Get("RegistryReadFailed", "No read access to WelleTec registry on server '{0}' from machine {1} as user {2}\\{3}: {4}");
				message = string.Format(message, serverName, Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}

			//
			// Check write access, but only if we were able to read the thing back.
			//
			if (requiresWriteAccess)
			{
				if (regReadGood)
				{
					try
					{
						// Writes back the value just read, so a successful test leaves the
						// registry content unchanged.
						Registry.RegistryUtil.SetValue(regKey, regValue, value);
						string message = loc.Get("RegistryWriteVerified", "Write access to WelleTec registry on server '{0}' verified."); 
						message = string.Format(message, serverName);
						messages.Add(new ServerAccessMessage(message, false));
					}
					catch (Exception ex)
					{
						string message = loc.Get("RegistryWriteFailed", "No write access to WelleTec registry on server '{0}' from machine {1} as user {2}\\{3}: {4}");
						message = string.Format(message, serverName, Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
						// Unlike every other check here, a failed write is thrown instead of
						// recorded. It ends CheckRequirements and discards the messages gathered
						// so far.
						throw new Exception(message, ex);
					}
				}
				else
				{
					string message = loc.Get("RegistryWriteSkipped", "Write access to WelleTec registry could not be verified due to a previous error.");
					messages.Add(new ServerAccessMessage(message, true));
				}
			}
		}

		/// <summary>
		/// The share path is built from the server name alone; the write test always runs, and read
		/// and delete follow the caller's flags.
		/// </summary>
		private static void CheckShareAccess(string serverName, bool requiresReadAccess, bool requiresDeleteAccess, ICollection<ServerAccessMessage> messages)
		{
			// For server "fax01" this gives \\fax01\WelleTec.
			string shareFolder = string.Format(@"\\{0}\WelleTec", serverName);
			//
			// If we can't even see the share folder, there's no way we can verify anything else.
			//
			if (CheckShareFolderExists(shareFolder, messages))
			{
				// The share's existence is already confirmed here, but CheckPathAccess runs its
				// own existence test, so a second "exists" message is added.
				CheckPathAccess(shareFolder, messages, requiresReadAccess, requiresDeleteAccess);
			}
			else
			{
				string message = loc.Get("PathAccessSkipped", "Access to {0} could not be verified due to a previous error.");
				messages.Add(new ServerAccessMessage(string.Format(message, shareFolder), true));
			}
		}

		/// <summary>
		/// The path is resolved on the remote server with Minimal relativity. There is no share
		/// pre-check; CheckPathAccess's own existence test is the only gate.
		/// </summary>
		private static void CheckLogicalFolderAccess(string serverName, ProductInfo.LogicalFolder logicalFolder, ICollection<ServerAccessMessage> messages)
		{
			//
			// We do not use GetPhysicalFolder here because we have no desire to fall back on the
			// installed version if the remote server is unable to supply the corresponding
			// location; if that's the case, then we absolutely should NOT fall back to this machine, since
			// the remote server's default will definitely be invalid.
			//
			string path = ProductInfo.GetLogicalFolder(serverName, logicalFolder, ProductInfo.FolderRelativity.Minimal);
			//
			// In addition, we're explicitly demanding read+delete access here.
			//
			CheckPathAccess(path, messages, true, true);
		}

		/// <summary>
		/// Runs the write, read and delete tests against one temporary file in the path. Every
		/// outcome, success or error, is added to messages, and the file is removed again whenever
		/// a write was attempted.
		/// </summary>
		private static void CheckPathAccess(string path, ICollection<ServerAccessMessage> messages, bool requiresReadAccess, bool requiresDeleteAccess)
		{
			bool pathExists = CheckPathExists(path, messages);

			bool writeGood = false;
			// The file name is this machine's name plus the current tick count, for example
			// WS1_<ticks>.tmp, so tests from different machines use different files.
			string file = Path.Combine(path, string.Format(@"{0}_{1}.tmp", Environment.MachineName, DateTime.Now.Ticks));
			bool deleteCleanupPath = false;
			try
			{
				//
				// We won't try write access unless the folder exists.
				//
				if (pathExists)
				{
					// If the folder is missing, writeGood stays false, so the read and delete
					// tests below are recorded as skipped errors rather than attempted.
					writeGood = CheckPathWriteAccess(file, messages);
					//
					// Even if it fails, we want to clean up the file in finally{}, since
					// for all we know, the write op might have succeeded.
					//
					deleteCleanupPath = true;
				}
				else
				{
					string message = loc.Get("PathWriteSkipped", "Write access to {0} could not be verified due to a previous error.");
					messages.Add(new ServerAccessMessage(string.Format(message, path), true));
				}
				//
				// We need a successful write operation to accomplish readaccess/deleteaccess.
				//
				if (requiresReadAccess)
				{
					// Read is tested by reading back the file just written, which is why it
					// depends on writeGood.
					if (writeGood)
					{
						CheckPathReadAccess(file, messages);
					}
					else
					{
						string message = loc.Get("PathReadSkipped", "Read access to {0} could not be verified due to a previous error."); 
						messages.Add(new ServerAccessMessage(string.Format(message, path), true));
					}
				}
				if (requiresDeleteAccess)
				{
					if (writeGood)
					{
						CheckPathDeleteAccess(file, messages);
						// Once the delete test has run, whether or not it succeeded, cleanup is
						// cancelled so the finally block does not delete the file a second time.
						deleteCleanupPath = false;
					}
					else
					{
						string message = loc.Get("PathDeleteSkipped", "Delete access to {0} could not be verified due to a previous error."); 
						messages.Add(new ServerAccessMessage(string.Format(message, path), true));
					}
				}
			}
			finally
			{
				// This runs when a write was attempted but the delete test did not run. The
				// cleanup delete adds its own message to the collection.
				if (deleteCleanupPath)
				{
					CheckPathDeleteAccess(file, messages);
				}
			}
		}

		/// <summary>
		/// Directory.GetAccessControl serves only as an existence and visibility test; its result
		/// is discarded.
		/// </summary>
		private static bool CheckPathExists(string share, ICollection<ServerAccessMessage> messages)
		{
			bool pathExists = false;
			//
			// Test directory existence (to see if it exists and if we have read permissions) by
			// calling Directory.GetAccessControl(), which will throw a DirectoryNotFoundException
			// if the directory doesn't exist or we have insufficient permissions to see it.
			//
			try
			{
				Directory.GetAccessControl(share);
				pathExists = true;
				string message = loc.Get("PathExistsVerified", "Path '{0}' exists.");
				message = string.Format(message, share);
				messages.Add(new ServerAccessMessage(message, false));
			}
			catch (DirectoryNotFoundException)
			{
				string message = loc.Get("PathReadFailed.NotFound", "Unable to access path '{0}' from machine {1} running as user {2}\\{3}: Either the share does not exist or the user does not have the necessary permissions to see it.");
				message = string.Format(message, share, Environment.MachineName, Environment.UserDomainName, Environment.UserName);
				messages.Add(new ServerAccessMessage(message, true));
			}
			catch (Exception ex)
			{
				string message = loc.Get("PathReadFailed", "Unable to access path '{0}' from machine {1} running as user {2}\\{3}: {4}");
				message = string.Format(message, share, Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}
			return pathExists;
		}

		/// <summary>
		/// When Directory.Exists returns false, the method throws into its own catch. A missing
		/// folder and any other failure then produce the same ShareFolderFailed message, with the
		/// not-found text as the reason.
		/// </summary>
		private static bool CheckShareFolderExists(string folder, ICollection<ServerAccessMessage> messages)
		{
			bool folderFound = false;
			try
			{
				folderFound = Directory.Exists(folder);
				if (folderFound)
				{
					string message = loc.Get("ShareFolderVerified", "WelleTec share folder '{0}' exists."); 
					message = string.Format(message, folder);
					messages.Add(new ServerAccessMessage(message, false));
				}
				else
				{
					string message = loc.Get("ShareFolderNotFound", "Either the folder does not exist or the user does not have the necessary permissions to see it."); 
					throw new Exception(message);
				}
			}
			catch (Exception ex)
			{
				string message = loc.Get("ShareFolderFailed", "Unable to access WelleTec share folder '{0}' from machine {1} running as user {2}\\{3}: {4}");
				message = string.Format(message, folder, Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}
			return folderFound;
		}

		/// <summary>
		/// Returns true only if File.WriteAllText completed. The messages name the containing
		/// directory, not the temporary file.
		/// </summary>
		private static bool CheckPathWriteAccess(string file, ICollection<ServerAccessMessage> messages)
		{
			bool writeGood = false;
			try
			{
				File.WriteAllText(file, "Testing server access.");
				writeGood = true;
				string message = loc.Get("ShareWriteVerified", "Write access to path '{0}' verified."); 
				message = string.Format(message, Path.GetDirectoryName(file));
				messages.Add(new ServerAccessMessage(message, false));
			}
			catch (Exception ex)
			{
				string message = loc.Get("ShareWriteFailed", "No write access to path on server '{0}' from machine {1} running as user {2}\\{3}: {4}");
				message = string.Format(message, Path.GetDirectoryName(file), Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}
			return writeGood;
		}

		/// <summary>
		/// A failed read adds an error message but does not stop the delete test that follows.
		/// </summary>
		private static void CheckPathReadAccess(string file, ICollection<ServerAccessMessage> messages)
		{
			try
			{
				File.ReadAllText(file);
				string message = loc.Get("ShareReadVerified", "Read access to path '{0}' verified.");
				message = string.Format(message, Path.GetDirectoryName(file));
				messages.Add(new ServerAccessMessage(message, false));
			}
			catch (Exception ex)
			{
				string message = loc.Get("ShareReadFailed", "No read access to path '{0}' from machine {1} running as user {2}\\{3}: {4}");
				message = string.Format(message, Path.GetDirectoryName(file), Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}
		}

		/// <summary>
		/// Serves both as the delete test and as the cleanup step in CheckPathAccess, so each call
		/// adds a message.
		/// </summary>
		private static void CheckPathDeleteAccess(string file, ICollection<ServerAccessMessage> messages)
		{
			try
			{
				File.Delete(file);
				string message = loc.Get("ShareDeleteVerified", "Delete access to path '{0}' verified.");
				message = string.Format(message, Path.GetDirectoryName(file));
				messages.Add(new ServerAccessMessage(message, false));
			}
			catch (Exception ex)
			{
				string message = loc.Get("ShareDeleteFailed", "No delete access to path '{0}' from machine {1} running as user {2}\\{3}: {4}");
				message = string.Format(message, Path.GetDirectoryName(file), Environment.MachineName, Environment.UserDomainName, Environment.UserName, ex.Message);
				messages.Add(new ServerAccessMessage(message, true));
			}
		}
		#endregion
	}
	#endregion

	#region ServerAccessMessage Class
	/// <summary>
	/// One check outcome: its text, and whether it counts as an error toward ContainsErrors.
	/// </summary>
	public class ServerAccessMessage
	{
		#region Private Declarations
		private readonly string message;
		private readonly bool error;
		#endregion
		#region Constructors
		public ServerAccessMessage(string message, bool error)
		{
			this.message = message;
			this.error = error;
		}
		#endregion
		#region Public Properties
		public string Message
		{
			get { return message; }
		}
		public bool Error
		{
			get { return error; }
		}
		#endregion
		#region Public Methods
		public override string ToString()
		{
			// Errors get an "ERROR:" prefix with no space, so an error with text x prints as
			// ERROR:x.
			return string.Format("{0}{1}", error ? "ERROR:" : string.Empty, message);
		}
		#endregion
	}
	#endregion

	#region ServerAccessMessageCollection Class
	/// <summary>
	/// Keeps errorCount in step with the items by overriding every Collection&lt;T&gt; change
	/// method, so ContainsErrors needs no scan. Add and Insert both pass through InsertItem.
	/// </summary>
	public class ServerAccessMessageCollection : System.Collections.ObjectModel.Collection<ServerAccessMessage>
	{
		#region Private Declarations
		private int errorCount = 0;
		#endregion
		#region Public Properties
		public bool ContainsErrors
		{
			get { return errorCount > 0; }
		}
		#endregion
		#region Protected Methods
		protected override void InsertItem(int index, ServerAccessMessage item)
		{
			if (item.Error)
				errorCount++;
			base.InsertItem(index, item);
		}

		protected override void RemoveItem(int index)
		{
			if (this[index].Error)
				errorCount--;
			base.RemoveItem(index);
		}

		/// <summary>
		/// Replacing an item changes the count by the difference between old and new. An error
		/// replaced by a non-error lowers the count by one, and the reverse raises it. A null on
		/// either side counts as a non-error.
		/// </summary>
		protected override void SetItem(int index, ServerAccessMessage item)
		{
			if (this[index] != null && this[index].Error)
				errorCount--;
			if (item != null && item.Error)
				errorCount++;
			base.SetItem(index, item);
		}

		/// <summary>
		/// Clearing resets the count to zero directly instead of lowering it once per item.
		/// </summary>
		protected override void ClearItems()
		{
			errorCount = 0;
			base.ClearItems();
		}
		#endregion
	}
	#endregion

	#region ServerAccessException Class
	/// <summary>
	/// Thrown by DemandRequirements. It carries every message from the check, successes included,
	/// not just the errors.
	/// </summary>
	public class ServerAccessException : Exception
	{
		#region Private Declarations
		private static readonly Localizer loc = new Localizer();
		/// <summary>
		/// Looked up once, for all instances, when the type is first initialized.
		/// </summary>
		private static readonly string defaultMessage = loc.Get("DefaultMessage", "Unable to access WelleTec server.");
		private readonly ServerAccessMessageCollection messages = new ServerAccessMessageCollection();
		#endregion
		#region Constructors
		static ServerAccessException()
		{
		}

		/// <summary>
		/// Copies the messages into the exception's own collection, so later changes to the source
		/// sequence do not affect it.
		/// </summary>
		public ServerAccessException(string primaryMessage, IEnumerable<ServerAccessMessage> messages): base(primaryMessage)
		{
			foreach (ServerAccessMessage message in messages)
			{
				this.messages.Add(message);
			}
		}

		public ServerAccessException(IEnumerable<ServerAccessMessage> messages) : this(defaultMessage, messages)
		{
		}
		#endregion
		#region Public Properties
		public ServerAccessMessageCollection Messages
		{
			get { return messages; }
		}
		#endregion
	}
	#endregion
}
