/*
 * Wraps the Win32 open-file dialog, passing filter and selection settings straight through and
 * returning the chosen paths as FileInfo objects after ShowDialog.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace Fax.XamlTools
{
	public class OpenFileDialog
	{
		readonly Microsoft.Win32.OpenFileDialog dialog = new Microsoft.Win32.OpenFileDialog();

		public bool? ShowDialog()
		{
			return dialog.ShowDialog();
		}

		public FileInfo File 
		{ 
			get 
			{
				return new FileInfo(dialog.FileName);
			}
		}

		public IEnumerable<FileInfo> Files
		{
			get
			{
				// Deferred projection: each enumeration creates new FileInfo objects from the
				// dialog's current FileNames.
				return dialog.FileNames.Select(fileName => new FileInfo(fileName));
			}
		}

		public string Filter 
		{
			get 
			{
				return dialog.Filter;
			}

			set
			{
				dialog.Filter = value;
			}
		}

		/// <summary>
		/// Passed through unchanged; the Win32 dialog counts filters from 1.
		/// </summary>
		public int FilterIndex
		{
			get
			{
				return dialog.FilterIndex;
			}

			set
			{
				dialog.FilterIndex = value;
			}
		}

		public bool Multiselect 
		{
			get
			{
				return dialog.Multiselect;
			}

			set
			{
				dialog.Multiselect = value;
			}
		}
	}
}
