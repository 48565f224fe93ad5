/*
 * Tests SettingsBase, ConfigItem, SerializeAttribute and RegistryUtil against a GUID-named key
 * below HKCU that each test deletes in its finally block. Fields marked with Serialize are written
 * as registry values named by the attribute. Create layers /settings.Name=value arguments over
 * what is stored, and Refresh and Compare check the stored values against the object. The combo
 * box test covers how ComboBoxMode saves and loads a selection.
 */
using System;
using System.Windows.Forms;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Settings;
using WelleTec.Tools.UI;
using Xunit;

namespace Fax.Suite.Tests.Tools
{
	/// <summary>
	/// Settings objects stored in the registry and overridden from the command line, and the
	/// registry helpers they rest on.
	/// </summary>
	[Collection("WinForms")]
	public class SettingsRegistryTests
	{
		/// <summary>
		/// Port and Server are stored under the value names in their Serialize attributes; the
		/// defaults are 8080 and localhost.
		/// </summary>
		public class SampleSettings : SettingsBase
		{
			[Serialize("Port")]
			int port = 8080;
			[Serialize("Server")]
			string server = "localhost";

			public int Port { get { return port; } set { port = value; } }
			public string Server { get { return server; } set { server = value; } }
		}

		[Fact]
		public void SettingsSaveToTheRegistryAndTheCommandLineOverridesThem()
		{
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			try
			{
				var saved = new SampleSettings { Port = 9100, Server = "127.0.0.1" };
				saved.Save(key);
				Assert.Equal(9100, RegistryUtil.GetValue(key, "Port", 0));

				var loaded = SettingsBase.Create<SampleSettings>(new[] { "/settings.Port=9200" }, key);
				Assert.Equal("127.0.0.1", loaded.Server);
				Assert.Equal(9200, loaded.Port);

				// Compare reports that the stored values differ from the object's.
				var fresh = SettingsBase.Create<SampleSettings>(new string[0], key);
				// Compare is false here because nothing differs, and true once Server is changed
				// in memory.
				Assert.False(fresh.Compare(key));
				fresh.Server = "changed";
				Assert.True(fresh.Compare(key));
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}

		[Fact]
		public void RefreshAfterARemoteChangeKeepsTheCommandLineOverride()
		{
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			try
			{
				// The key starts with the defaults, Port 8080 and Server localhost; a second
				// instance then saves Server elsewhere, and Refresh reports and takes that change
				// while Port stays 9200 from the command line instead of the stored 8080.
				new SampleSettings().Save(key);
				var loaded = SettingsBase.Create<SampleSettings>(new[] { "/settings.Port=9200" }, key);
				var other = SettingsBase.Create<SampleSettings>(new string[0], key);
				other.Server = "elsewhere";
				other.Save(key);

				Assert.True(loaded.Refresh());
				Assert.Equal("elsewhere", loaded.Server);
				Assert.Equal(9200, loaded.Port);
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}

		/// <summary>
		/// RootRegistryKey is the test key, so the item's RegistryKey is created below it.
		/// </summary>
		public class NamedItem : WelleTec.Tools.UI.ConfigItem
		{
			string root;

			public NamedItem(string root, string name) : base(name, false, false, false) { this.root = root; }

			public override string RootRegistryKey { get { return root; } }
		}

		[Fact]
		public void AnItemRenamedTwiceBeforeSavingLeavesNoKeyUnderItsFirstName()
		{
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			try
			{
				var item = new NamedItem(key, "First");
				item.Save();
				string firstKey = item.RegistryKey;
				Assert.True(RegistryUtil.Exists(firstKey, "Name"));

				// Second is never saved; after saving as Third, no Name value remains under the
				// key of the first saved name.
				item.Name = "Second";
				item.Name = "Third";
				item.Save();

				Assert.Equal("Third", RegistryUtil.GetValue(item.RegistryKey, "Name", ""));
				Assert.False(RegistryUtil.Exists(firstKey, "Name"));
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}

		public class ResolutionPage
		{
			/// <summary>
			/// ComboBoxItem2 stores the selected item's value; the other box uses SelectedItem
			/// mode.
			/// </summary>
			[Serialize("Resolution", ComboBoxMode = SerializeAttribute.ComboBoxModes.ComboBoxItem2)]
			public ComboBox resolution = new ComboBox();
			[Serialize("Cover", ComboBoxMode = SerializeAttribute.ComboBoxModes.SelectedItem)]
			public ComboBox cover = new ComboBox();
		}

		[Fact]
		public void ComboBoxesWithNoItemSelectedSaveNothingAndLoadTheStoredItem()
		{
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			try
			{
				var page = new ResolutionPage();
				page.resolution.Items.Add(new ComboBoxItem("Fine", 196));
				page.resolution.Items.Add(new ComboBoxItem("Normal", 98));

				// With nothing selected in either box, Save writes neither value.
				SerializeAttribute.Serialize(SerializeAttribute.Mode.Save, page, key);
				Assert.False(RegistryUtil.Exists(key, "Resolution"));
				Assert.False(RegistryUtil.Exists(key, "Cover"));
				Assert.True(SerializeAttribute.Serialize(SerializeAttribute.Mode.Compare, page, key));

				// Loading a stored 98 selects the item whose Value is 98, Normal.
				RegistryUtil.SetValue(key, "Resolution", 98);
				Assert.True(SerializeAttribute.Serialize(SerializeAttribute.Mode.Load, page, key));
				Assert.Equal(98, ((ComboBoxItem)page.resolution.SelectedItem).Value);
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}

		[Fact]
		public void RegistryPathsNamingThisMachineOpenTheLocalRegistry()
		{
			string key = @"\HKCU\Software\WelleTecToolsTests\" + Guid.NewGuid().ToString("N");
			// The \\machine prefix names this computer, so the write lands in the local registry
			// and the plain path reads it back.
			string remoteForm = @"\\" + Environment.MachineName + key;
			try
			{
				RegistryUtil.SetValue(remoteForm, "Args", new[] { "/a", "/b" });
				Assert.Equal(new[] { "/a", "/b" }, RegistryUtil.GetValue(key, "Args", new string[0]));
				Assert.True(RegistryUtil.Exists(key, "Args"));
				// Delete with a value name removes only that value; the key itself goes in the
				// finally block.
				RegistryUtil.Delete(key, "Args");
				Assert.False(RegistryUtil.Exists(key, "Args"));
			}
			finally
			{
				RegistryUtil.Delete(key);
			}
		}
	}
}
