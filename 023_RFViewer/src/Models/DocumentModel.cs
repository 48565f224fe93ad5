using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows;
using Fax.XamlTools;
using WelleTec.Tools.Processes;
using WelleTec.Tools.Registry;
using RF = WelleTec.Api.Common.RFApi32.RF32;
using static WelleTec.Api.Common.RFApi32;

namespace RFViewer.Models
{
	/// <summary>
	/// Base class for open documents; the public methods only forward to virtual hooks that derived
	/// documents override.
	/// </summary>
	public abstract class DocumentModel
		: ModelBase
	{
		/// <summary>
		/// Protected constructor to prevent direct instantiation.
		/// </summary>
		protected DocumentModel ()
		{ }


		public abstract string Name { get; }

		/// <summary>
		/// The parent model
		/// </summary>
		public MainModel Main { get; set; }

		/// <summary>
		/// A key that uniquely identifies the document.
		/// </summary>
		public string Key { get; set; }

		/// <summary>
		/// Notifies the document that it has been selected by the UI
		/// </summary>
		public void Selected ()
		{
			OnSelected ();
		}
		/// <summary>
		/// Notifies the document that it has been selected by the UI
		/// </summary>
		protected virtual void OnSelected ()
		{ }

		/// <summary>
		/// Can the viewer accept dragged-and-dropped files
		/// </summary>
		public virtual bool CanAcceptDraggedFiles { get { return false; } }

		/// <summary>
		/// Is there unsaved data in the model
		/// </summary>
		public virtual bool IsDirty { get { return false; } }

		/// <summary>
		/// Notifies the document that one or more files have been dragged-and-dropped
		/// </summary>
		/// <param name="files">An array of filenames</param>
		public virtual void OnFilesDropped (string[] files, DragEventArgs e) { }

		/// <summary>
		/// Save the document to disk
		/// </summary>
		public async Task Save ()
		{
			await OnSave ();
		}
		/// <summary>
		/// The default save does nothing; a derived document overrides this when CanSave is true.
		/// </summary>
		protected virtual Task OnSave ()
		{
			return Task.Run (() =>
			{
			});
		}

		/// <summary>
		/// Close the document after offering to save the data if it is dirty
		/// </summary>
		/// <returns>True if the close is successful, False if the close is cancelled</returns>
		public async Task<bool> Close ()
		{
			return await OnClose ();
		}

		/// <summary>
		/// Do the close after checking if dirty
		/// </summary>
		protected virtual async Task<bool> OnClose ()
		{
			// Check if dirty
			if (IsDirty)
			{
				// Ask the user
				MessageBoxResult result = App.Current.ShowMessage (
					string.Format (Properties.Resources.App_UnsavedChanges_Query_Format,
						Name),
					MessageBoxButton.YesNoCancel,
					null);

				// Any answer other than Yes or Cancel (that is, No) falls through and closes
				// without saving.
				switch (result)
				{
				case MessageBoxResult.Yes:
					// Save the dirty document
					await Save ();
					break;

				// Cancel returns before the delete step, so a cancelled close never removes files.
				case MessageBoxResult.Cancel:
					// The user aborted the close, tell the caller that it failed
					return false;
				}
			}

			// Determine if the document should be deleted
			if (App.Current.Model.DeleteClosedDocuments)
			{
				Delete ();
			}

			// Successfully closed
			return true;
		}

		/// <summary>
		/// Deletes any related files
		/// </summary>
		public void Delete ()
		{
			OnDelete ();
		}

		/// <summary>
		/// Deletes any related files
		/// </summary>
		protected virtual void OnDelete ()
		{ }

		/// <summary>
		/// Save the document to disk, asking the user for a filename
		/// </summary>
		public async Task SaveAs ()
		{
			await OnSaveAs ();
		}
		protected virtual Task OnSaveAs ()
		{
			return Task.Run (() =>
			{
			});
		}

		/// <summary>
		/// Launch an external app that associated with the document
		/// </summary>
		public void Launch ()
		{
			OnLaunch ();
		}

		/// <summary>
		/// Launch an external app that associated with the document
		/// </summary>
		protected virtual void OnLaunch ()
		{ }

		/// <summary>
		/// Status information for display on the first status line
		/// </summary>
		public virtual string StatusInfo1 { get { return ""; } }

		/// <summary>
		/// Status information for display on the second status line
		/// </summary>
		public virtual string StatusInfo2 { get { return ""; } }

		/// <summary>
		/// Status information for display on the third status line
		/// </summary>
		public virtual string StatusInfo3 { get { return ""; } }

		/// <summary>
		/// Can the model perform a server-side print operation
		/// </summary>
		public virtual bool CanPrint { get { return false; } }

		/// <summary>
		/// Can the model perform a save operation
		/// </summary>
		public virtual bool CanSave { get { return false; } }

		/// <summary>
		/// Do a server-side print operation
		/// </summary>
		public async Task Print ()
		{
			await OnPrint ();
		}

		/// <summary>
		/// Do a server-side print operation
		/// </summary>
		protected virtual Task OnPrint ()
		{
			// The default server-side print is a no-op task, in line with CanPrint returning
			// false.
			return Task.Run (() =>
			{
			});
		}

		/// <summary>
		/// Do a client-side print operation
		/// </summary>
		public async Task LocalPrint ()
		{
			await OnLocalPrint ();
		}

		/// <summary>
		/// Do a client-side print operation
		/// </summary>
		protected virtual Task OnLocalPrint ()
		{
			return Task.Run (() =>
			{
			});
		}


		/// <summary>
		/// Launch the specified viewer 
		/// </summary>
		/// <param name="exeRegistryPath">The registry path of the desired ".exe"</param>
		protected internal void LaunchExe (string exeRegistryPath)
		{
			// The helper path is read from the value "Viewer_AppToRun" under the given registry
			// path, and a missing value gives an empty string.
			string appToRun = RegistryUtil.GetValue<string>(RegistryUtil.MakeRemotePath(null, exeRegistryPath),
					@"Viewer_AppToRun", string.Empty);

			// When no helper is configured, the method silently does nothing.
			if (!string.IsNullOrEmpty(appToRun))
			{
				// The source fax is passed as a lowercase hexadecimal argument, for example 255
				// becomes "ff".
				string fax = string.Format("{0:x}", App.Current.Model.SourceFax);
				// A wait time of 0 waits until the helper exits, so a caller on the UI thread
				// waits that long; its exit code is not an error.
				ProcessUtils.SpawnProcess(appToRun, fax, 0, string.Empty, true);
			}
		}
	}
}
