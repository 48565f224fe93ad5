/*
 * Describes the install media. Each MediaManifest pairs a MediaInfo (name, volume label, alternate
 * folder) with a list of relative file paths. ProductManifest keeps a collection of them, and
 * FindFileInfo locates a bare file name across all media, returning the medium and path together.
 * The Browsable, TypeConverter and Editor attributes let these objects be edited in a designer
 * property grid.
 */
using System;using System.Collections.Generic;using System.ComponentModel;using System.Drawing.Design;using System.Globalization;using System.IO;using TaskWizard;

namespace CommonInstall{	public class MediaInfo	{		public string Name { get; set; }

		public string VolumeLabel { get; set; }

		public string AltFolder { get; set; }	}

	/// <summary>
	/// Files and Info start as empty objects, so a new manifest has no null members.
	/// </summary>
	public class MediaManifest	{		public MediaManifest()		{			Files = new List<string>();			Info = new MediaInfo();		}

		[Browsable(true)]		[TypeConverter(typeof (ExpandableObjectConverter))]		public MediaInfo Info { get; set; }

		[Editor("System.Windows.Forms.Design.StringCollectionEditor, System.Design, Version=2.0.0.0, Culture=neutral, PublicKeyToken=b03f5f7f11d50a3a", typeof (UITypeEditor))]		public List<string> Files { get; set; }	}	public class MediaManifestCollection : System.Collections.ObjectModel.Collection<MediaManifest>	{	}

	public class ProductManifest : TaskSettings	{
		#region Variables

		private MediaManifestCollection manifests;
		#endregion

		/// <summary>
		/// The collection starts empty, so searching a new manifest returns null.
		/// </summary>
		public ProductManifest()		{			Manifests = new MediaManifestCollection();		}

		public MediaManifestCollection Manifests		{			get { return manifests; }			set { manifests = value; }		}

		public string SetupUpdateUrlFormat { get; set; }

		/// <summary>
		/// A null or empty name throws ArgumentNullException. A name with a directory part, for
		/// example "disk1\setup.msi", throws ArgumentException.
		/// </summary>
		public ManifestFileInfo FindFileInfo(string uniqueFileName)		{			if (String.IsNullOrEmpty(uniqueFileName))			{				throw new ArgumentNullException("uniqueFileName");			}

			// Do some sanity checking.
			if (String.IsNullOrEmpty(Path.GetDirectoryName(uniqueFileName)) == false)			{				throw new ArgumentException("The file name must not contain path information.", "uniqueFileName");			}

			ManifestFileInfo foundFileInfo = null;

			// Matching ignores case, using the invariant culture. Within one medium the first
			// match is taken; a match in a later medium replaces an earlier one. Returns null if
			// nothing matches.
			foreach (MediaManifest mediaManifest in manifests)			{				foreach (string relativePath in mediaManifest.Files)				{					if (string.Compare(Path.GetFileName(relativePath), uniqueFileName, true,					                   CultureInfo.InvariantCulture) == 0)					{						foundFileInfo = new ManifestFileInfo(mediaManifest.Info, relativePath);						break;					}				}			}			return foundFileInfo;		}	}

	public class ManifestFileInfo	{		private readonly MediaInfo media;		private readonly string relativePath;

		public ManifestFileInfo(MediaInfo media, string relativePath)		{			this.media = media;			this.relativePath = relativePath;		}

		public MediaInfo Media		{			get { return media; }		}

		public string RelativePath		{			get { return relativePath; }		}	}}
