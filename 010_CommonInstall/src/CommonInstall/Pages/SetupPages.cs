/*
 * Setup wizard pages whose texts come from Localizer.Get with a key and an English text.
 * ChoicePage puts a message over a column of radio buttons and exposes the checked one as an
 * index, which the choice pages below map to and from an enum or bool. Pages that check input do
 * it in OnValidate: they show a problem through the manager's message box and set e.Cancel to keep
 * the wizard on the page. FeaturePage edits the shared manager.Features and redraws its tree from
 * it, and SqlServerPage builds a connection string from its fields and tests it.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using CommonInstall.Features;
using TaskWizard.Pages;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Credentials;
using WelleTec.Tools.Database;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI;
using WelleTec.Tools.UI.Wizard;

namespace CommonInstall.Pages
{
	/// <summary>
	/// A page offering one choice out of a few options, shown as radio buttons under a message.
	/// </summary>
	public class ChoicePage : WizardPage
	{
		/// <summary>
		/// Top-down and unwrapped, so the message and the options stack in the order they are
		/// added. Subclasses reach it through Panel to add controls, as EulaPage does.
		/// </summary>
		private readonly FlowLayoutPanel panel = new FlowLayoutPanel();
		/// <summary>
		/// Holds the radio buttons in the order of the constructor's options, so an option's
		/// position here is its value in SelectedIndex.
		/// </summary>
		private readonly List<RadioButton> choices = new List<RadioButton>();
		/// <summary>
		/// Protected so a subclass can change or hide the message, as EulaPage hides it.
		/// </summary>
		protected readonly Label MessageLabel = new Label();

		/// <summary>
		/// All radio buttons share one panel, so they form one group in which checking one unchecks
		/// the rest. None is checked here, so each subclass sets SelectedIndex in its constructor.
		/// </summary>
		protected ChoicePage(string title, string subtitle, string message, params string[] options)
		{
			Name = GetType().Name;
			Title = title;
			Subtitle = subtitle;
			panel.Dock = DockStyle.Fill;
			panel.FlowDirection = FlowDirection.TopDown;
			panel.WrapContents = false;
			MessageLabel.Text = message;
			MessageLabel.AutoSize = true;
			// A width limit with height 0 lets the auto-sized label wrap long messages at 460
			// pixels while it grows in height as needed.
			MessageLabel.MaximumSize = new Size(460, 0);
			MessageLabel.Margin = new Padding(3, 3, 3, 12);
			panel.Controls.Add(MessageLabel);
			foreach (string option in options)
			{
				RadioButton radio = new RadioButton { Text = option, AutoSize = true };
				choices.Add(radio);
				panel.Controls.Add(radio);
			}
			Controls.Add(panel);
		}

		protected FlowLayoutPanel Panel { get { return panel; } }

		protected IList<RadioButton> Choices { get { return choices; } }

		/// <summary>
		/// Get returns -1 when no option is checked. Set takes a position in Choices and throws for
		/// one outside it, such as 2 on a two-option page.
		/// </summary>
		protected int SelectedIndex
		{
			get { return choices.FindIndex(radio => radio.Checked); }
			set { choices[value].Checked = true; }
		}
	}

	/// <summary>
	/// The first page of a new install.
	/// </summary>
	public class InstallWelcomePage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();

		public InstallWelcomePage(CommonInstallManager manager)
			: base(string.Format(loc.Get("Title", "Welcome to {0} Setup"), manager.Oem.ProductName), string.Empty,
				string.Format(loc.Get("Message", "This wizard prepares your system, installs {0} and configures it.\n\nTo continue, click Next."), manager.Oem.ProductName), null)
		{
			CustomFrameType = typeof(WizardSidebarPageFrame);
		}
	}

	/// <summary>
	/// The first page when setup only prepares the system.
	/// </summary>
	public class PrepareWelcomePage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();

		public PrepareWelcomePage(CommonInstallManager manager)
			: base(string.Format(loc.Get("Title", "Prepare for {0}"), manager.Oem.ProductName), string.Empty,
				string.Format(loc.Get("Message", "This wizard checks and prepares your system for the features of {0} you choose.\n\nTo continue, click Next."), manager.Oem.ProductName), null)
		{
			CustomFrameType = typeof(WizardSidebarPageFrame);
		}
	}

	/// <summary>
	/// Shows the license agreement; Next is enabled once it is accepted.
	/// </summary>
	public class EulaPage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public EulaPage(string eula)
			: base(loc.Get("Title", "License Agreement"), loc.Get("Subtitle", "Please read the following license agreement carefully."), string.Empty,
				loc.Get("Accept", "I &accept the terms of the license agreement"), loc.Get("Decline", "I do &not accept the terms of the license agreement"))
		{
			// The agreement box is moved to position 0 of the panel, so it shows above the hidden
			// message and the two options.
			TextBox text = new TextBox { Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Vertical, Text = eula, Size = new Size(460, 200) };
			Panel.Controls.Add(text);
			Panel.Controls.SetChildIndex(text, 0);
			MessageLabel.Visible = false;
			// Decline starts checked, so Next stays disabled until the user picks accept.
			SelectedIndex = 1;
			// Both options sit in one group, so checking either one changes the accept button's
			// Checked; this single handler therefore follows every switch.
			Choices[0].CheckedChanged += (sender, e) => EnableNext = AcceptedEula;
		}

		public bool AcceptedEula { get { return SelectedIndex == 0; } }

		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			// CheckedChanged runs only on a switch, so the rule is applied again each time the
			// page is shown.
			EnableNext = AcceptedEula;
		}
	}

	/// <summary>
	/// Offered when the product is already set up: modify, repair or remove it.
	/// </summary>
	public class ModifyPage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public ModifyPage(ModifyMode mode, bool includeSelectionButtons)
			: base(loc.Get("Title", "Modify, Repair or Remove"), loc.Get("Subtitle", "The product is already installed on this computer."),
				loc.Get("Message", "Choose what setup should do."),
				loc.Get("Modify", "&Modify: add or remove features"), loc.Get("Repair", "&Repair the installed features"), loc.Get("Remove", "Re&move the product from this computer"))
		{
			// The option at position (int)mode is checked and SelectedMode casts the index back,
			// so the order of the options must follow ModifyMode's numeric values.
			SelectedIndex = (int)mode;
			// Without selection buttons, only the checked option stays visible, so the page shows
			// the preset choice and it cannot be changed.
			if (!includeSelectionButtons)
				foreach (RadioButton radio in Choices)
					radio.Visible = radio.Checked;
		}

		public ModifyMode SelectedMode { get { return (ModifyMode)SelectedIndex; } }
	}

	/// <summary>
	/// Asks, when the server is removed, whether its data goes too.
	/// </summary>
	public class RemovalPage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly CheckBox checkData = new CheckBox();

		public RemovalPage(bool removeDataToo)
		{
			Name = GetType().Name;
			Title = loc.Get("Title", "Remove Data");
			Subtitle = loc.Get("Subtitle", "The server is being removed.");
			checkData.Text = loc.Get("RemoveData", "Also &remove the server's data (database, images and settings).");
			checkData.AutoSize = true;
			// The box starts at the caller's default, and RemoveDataToo reports whatever state the
			// user left it in.
			checkData.Checked = removeDataToo;
			checkData.Location = new Point(10, 10);
			Controls.Add(checkData);
		}

		public bool RemoveDataToo { get { return checkData.Checked; } }
	}

	/// <summary>
	/// Lists the features to check or uncheck; the feature rules (<see cref="FeatureCop"/>) are
	/// applied on each change and before leaving the page.
	/// </summary>
	public class FeaturePage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly CommonInstallManager manager;
		private readonly TreeView tree = new TreeView();
		private readonly Label labelDescription = new Label();
		private readonly CheckBox checkDebug = new CheckBox();
		/// <summary>
		/// True while FillTree rebuilds the nodes, so TreeAfterCheck ignores the AfterCheck events
		/// raised by setting node.Checked there.
		/// </summary>
		private bool filling;

		public FeaturePage(CommonInstallManager manager)
		{
			Name = GetType().Name;
			this.manager = manager;
			Title = loc.Get("Title", "Select Features");
			Subtitle = loc.Get("Subtitle", "Check the features to install; uncheck the features to remove.");
			tree.CheckBoxes = true;
			tree.Dock = DockStyle.Fill;
			tree.AfterCheck += TreeAfterCheck;
			// Every node's Tag is the Feature it was built from, set in AddNodes.
			tree.AfterSelect += (sender, e) => labelDescription.Text = ((Feature)e.Node.Tag).Description;
			labelDescription.Dock = DockStyle.Bottom;
			labelDescription.Height = 48;
			checkDebug.Text = loc.Get("Debug", "&Review the tasks before they run");
			checkDebug.Dock = DockStyle.Bottom;
			Controls.Add(tree);
			Controls.Add(labelDescription);
			Controls.Add(checkDebug);
		}

		public bool SelectedDebug
		{
			get { return checkDebug.Checked; }
			set { checkDebug.Checked = value; }
		}

		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			// The review option is shown only when manager.Settings.Debug is set; SelectedDebug
			// can still be read and set while it is hidden.
			checkDebug.Visible = manager.Settings.Debug;
			// The tree is rebuilt on each visit, so it shows the current state of
			// manager.Features.
			FillTree();
		}

		private void FillTree()
		{
			filling = true;
			// BeginUpdate and EndUpdate hold back repainting while every node is removed and added
			// again. The selection is lost, and each node ends up expanded.
			tree.BeginUpdate();
			tree.Nodes.Clear();
			AddNodes(tree.Nodes, manager.Features);
			tree.ExpandAll();
			tree.EndUpdate();
			filling = false;
		}

		private static void AddNodes(TreeNodeCollection nodes, FeatureCollection features)
		{
			foreach (Feature feature in features)
			{
				// A hidden feature is skipped together with all its subfeatures, because the
				// recursion runs only for features that are shown.
				if (!feature.Visible)
					continue;
				TreeNode node = nodes.Add(feature.Name);
				node.Tag = feature;
				node.Checked = feature.Checked;
				node.ToolTipText = feature.State.ToString();
				AddNodes(node.Nodes, feature.SubFeatures);
			}
		}

		private void TreeAfterCheck(object sender, TreeViewEventArgs e)
		{
			if (filling)
				return;
			// The click is written into the feature first, so FeatureCop judges the changed state.
			// Errors from EnforceErrors, then warnings, are shown in one box, separated by blank
			// lines.
			Feature feature = (Feature)e.Node.Tag;
			feature.Checked = e.Node.Checked;
			FeatureCop cop = new FeatureCop(manager.Features);
			List<string> messages = cop.EnforceErrors(feature);
			messages.AddRange(cop.GetWarnings(feature));
			if (messages.Count > 0)
				manager.ShowMessageBox(string.Join("\n\n", messages.ToArray()), Title, MessageBoxButtons.OK, MessageBoxIcon.Warning);
			// BeginInvoke queues the rebuild to run after this event returns, instead of clearing
			// the nodes while the tree is still raising the event for one of them. The rebuilt
			// tree shows the features as they stand after the rules ran.
			BeginInvoke(new MethodInvoker(FillTree));
		}

		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			// Runs the check with no particular feature given, as the last check before the page
			// is left; any error keeps the wizard here.
			List<string> errors = new FeatureCop(manager.Features).GetErrors(null);
			if (errors.Count > 0)
			{
				manager.ShowMessageBox(string.Join("\n\n", errors.ToArray()), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}
	}

	/// <summary>
	/// Asks for the folder the product is installed in.
	/// </summary>
	public class InstallFolderPage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly CommonInstallManager manager;
		private readonly TextBox textFolder = new TextBox();

		public InstallFolderPage(CommonInstallManager manager, string folder)
		{
			Name = GetType().Name;
			this.manager = manager;
			Title = loc.Get("Title", "Installation Folder");
			Subtitle = loc.Get("Subtitle", "Choose the folder the product is installed in.");
			textFolder.Text = folder;
			textFolder.SetBounds(10, 30, 360, 20);
			Button browse = new Button { Text = loc.Get("Browse", "&Browse...") };
			browse.SetBounds(380, 28, 80, 24);
			browse.Click += (sender, e) =>
			{
				// The dialog opens at the folder typed so far.
				FolderBrowserDialog dialog = new FolderBrowserDialog { SelectedPath = textFolder.Text };
				if (manager.ShowCommonDialog(dialog) == DialogResult.OK)
					textFolder.Text = dialog.SelectedPath;
			};
			Controls.Add(new Label { Text = loc.Get("Folder", "&Folder:"), AutoSize = true, Location = new Point(10, 10) });
			Controls.Add(textFolder);
			Controls.Add(browse);
		}

		public string SelectedFolder { get { return textFolder.Text.Trim(); } }

		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			// The trimmed text must be non-empty, rooted and free of invalid path characters.
			// "Product" is refused and "C:\Product" passes; "\Product" passes too, since
			// Path.IsPathRooted counts a leading backslash as rooted.
			if (SelectedFolder.Length == 0 || !Path.IsPathRooted(SelectedFolder) || SelectedFolder.IndexOfAny(Path.GetInvalidPathChars()) >= 0)
			{
				manager.ShowMessageBox(loc.Get("InvalidFolder", "Enter the full path of a folder."), Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
			}
		}
	}

	public class MsmqInstallModePage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public MsmqInstallModePage(bool installTypical)
			: base(loc.Get("Title", "Microsoft Message Queue"), loc.Get("Subtitle", "MSMQ is required and is not installed."),
				loc.Get("Message", "Choose how MSMQ is installed."),
				loc.Get("Typical", "&Typical: setup installs MSMQ"), loc.Get("Manual", "&Manual: I will install MSMQ myself"))
		{
			// Option 0 is Typical and option 1 is Manual; InstallTypical reads the same mapping
			// back.
			SelectedIndex = installTypical ? 0 : 1;
		}

		public bool InstallTypical { get { return SelectedIndex == 0; } }
	}

	public class ConfigWebAppsPage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public ConfigWebAppsPage(WebAppConfigurationMode mode)
			: base(loc.Get("Title", "Web Applications"), loc.Get("Subtitle", "Choose how the web applications are configured in IIS."),
				string.Empty,
				loc.Get("Automatic", "&Automatic: setup configures the web applications"), loc.Get("Manual", "&Manual: I will configure the web applications myself"))
		{
			// Manual selects option 1 and every other mode selects option 0, which SelectedMode
			// reads back as Automatic. A mode other than these two therefore comes back as
			// Automatic.
			SelectedIndex = mode == WebAppConfigurationMode.Manual ? 1 : 0;
		}

		public WebAppConfigurationMode SelectedMode
		{
			get { return SelectedIndex == 1 ? WebAppConfigurationMode.Manual : WebAppConfigurationMode.Automatic; }
		}
	}

	public class SqlNewOrExistingPage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public SqlNewOrExistingPage(SqlInstallType type)
			: base(loc.Get("Title", "SQL Server"), loc.Get("Subtitle", "A SQL Server is needed for the product's database."),
				string.Empty,
				loc.Get("New", "&Install SQL Server Express on this computer"), loc.Get("Existing", "&Use an existing SQL Server"))
		{
			// UseExisting selects option 1; any other type selects option 0 and is read back as
			// InstallExpressTypical.
			SelectedIndex = type == SqlInstallType.UseExisting ? 1 : 0;
		}

		public SqlInstallType SelectedType
		{
			get { return SelectedIndex == 1 ? SqlInstallType.UseExisting : SqlInstallType.InstallExpressTypical; }
		}
	}

	public class SqlExpressModePage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		public SqlExpressModePage(bool typical)
			: base(loc.Get("Title", "SQL Server Express"), loc.Get("Subtitle", "Choose how SQL Server Express is installed."),
				string.Empty,
				loc.Get("Typical", "&Typical installation"), loc.Get("Custom", "&Custom installation"))
		{
			SelectedIndex = typical ? 0 : 1;
		}

		public bool Typical { get { return SelectedIndex == 0; } }
	}

	public class DatabaseInstallModePage : ChoicePage
	{
		private static readonly Localizer loc = new Localizer();

		/// <summary>
		/// Listed in the same order as the options passed to the base constructor, so a position
		/// here is also an option index.
		/// </summary>
		private static readonly DatabaseConfigurationMode[] modes =
		{
			DatabaseConfigurationMode.CreateNew, DatabaseConfigurationMode.UseEmpty,
			DatabaseConfigurationMode.JoinShared, DatabaseConfigurationMode.TakeControl
		};

		public DatabaseInstallModePage(DatabaseConfigurationMode mode)
			: base(loc.Get("Title", "Database"), loc.Get("Subtitle", "Choose the database the product uses."),
				string.Empty,
				loc.Get("CreateNew", "&Create a new database"), loc.Get("UseEmpty", "Use an &empty database"),
				loc.Get("JoinShared", "&Join a shared services database"), loc.Get("TakeControl", "&Take control of an existing database"))
		{
			// A mode missing from modes gives IndexOf -1, which Math.Max turns into 0, so the page
			// then starts on CreateNew.
			SelectedIndex = Math.Max(0, Array.IndexOf(modes, mode));
		}

		public DatabaseConfigurationMode SelectedMode { get { return modes[SelectedIndex]; } }
	}

	public class DatabaseUpgradePage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();
		private bool isSharedDatabase;

		public DatabaseUpgradePage(bool isSharedDatabase)
			: base(loc.Get("Title", "Upgrade Database"), string.Empty, string.Empty, null)
		{
			// Set through the property so the message label already gets its text in the
			// constructor.
			IsSharedDatabase = isSharedDatabase;
		}

		public bool IsSharedDatabase
		{
			get { return isSharedDatabase; }
			set
			{
				// Each set rebuilds the whole message and adds the shared-database warning after a
				// blank line only when the value is true, so setting it back to false removes the
				// warning.
				isSharedDatabase = value;
				labelMessage.Text = loc.Get("Message", "The database will be upgraded to this version. Back up the database before you continue.")
					+ (value ? "\n\n" + loc.Get("Shared", "This is a shared services database: every server using it must be upgraded too.") : string.Empty);
			}
		}
	}

	/// <summary>
	/// Asks for a SQL Server connection and tests it (connection, permissions and the kind of
	/// database) before the wizard moves on.
	/// </summary>
	public class SqlServerPage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly CommonInstallManager manager;
		private readonly Label labelDescription = new Label();
		private readonly TextBox textServer = new TextBox();
		private readonly TextBox textCatalog = new TextBox();
		private readonly RadioButton radioWindows = new RadioButton();
		private readonly RadioButton radioSql = new RadioButton();
		private readonly TextBox textUser = new TextBox();
		private readonly TextBox textPassword = new TextBox { UseSystemPasswordChar = true };
		/// <summary>
		/// Kept so that ShowInitialCatalog can hide the database label together with its box.
		/// </summary>
		private readonly Label labelCatalog;
		/// <summary>
		/// Backs LockInitialCatalog, whose setter assigns this field and textCatalog.ReadOnly in
		/// one chained assignment.
		/// </summary>
		private bool lockInitialCatalog;

		public SqlServerPage(CommonInstallManager manager)
		{
			Name = GetType().Name;
			this.manager = manager;
			labelDescription.SetBounds(10, 0, 460, 40);
			Controls.Add(labelDescription);
			AddRow(loc.Get("Server", "&Server:"), textServer, 45);
			labelCatalog = AddRow(loc.Get("Database", "&Database:"), textCatalog, 72);
			radioWindows.Text = loc.Get("Windows", "&Windows authentication");
			radioWindows.SetBounds(10, 100, 300, 20);
			radioWindows.Checked = true;
			radioSql.Text = loc.Get("SqlAuth", "S&QL Server authentication");
			radioSql.SetBounds(10, 122, 300, 20);
			// Login and password can be edited only while SQL Server authentication is chosen.
			radioSql.CheckedChanged += (sender, e) => textUser.Enabled = textPassword.Enabled = radioSql.Checked;
			Controls.Add(radioWindows);
			Controls.Add(radioSql);
			AddRow(loc.Get("User", "&Login:"), textUser, 148);
			AddRow(loc.Get("Password", "&Password:"), textPassword, 175);
			// Disabled here because Windows authentication starts checked, and the CheckedChanged
			// handler runs only on a change.
			textUser.Enabled = textPassword.Enabled = false;
		}

		/// <summary>
		/// Puts the label at x 10, 3 pixels below the box's top so the texts line up, and the box
		/// at x 120 on the same row. The label is returned so a caller can hide it later.
		/// </summary>
		private Label AddRow(string label, TextBox box, int top)
		{
			Label result = new Label { Text = label, AutoSize = true, Location = new Point(10, top + 3) };
			box.SetBounds(120, top, 300, 20);
			Controls.Add(result);
			Controls.Add(box);
			return result;
		}

		public string Description
		{
			get { return labelDescription.Text; }
			set { labelDescription.Text = value; }
		}

		public string ServerName
		{
			get { return textServer.Text.Trim(); }
			set { textServer.Text = value; }
		}

		public string InitialCatalog
		{
			get { return textCatalog.Text.Trim(); }
			set { textCatalog.Text = value; }
		}

		public bool LockServerName
		{
			get { return textServer.ReadOnly; }
			set { textServer.ReadOnly = value; }
		}

		public bool LockInitialCatalog
		{
			get { return lockInitialCatalog; }
			set { lockInitialCatalog = textCatalog.ReadOnly = value; }
		}

		public bool ShowInitialCatalog
		{
			get { return textCatalog.Visible; }
			set { textCatalog.Visible = labelCatalog.Visible = value; }
		}

		/// <summary>
		/// The catalog is left out of the connection string, as when the database is still to be created.
		/// </summary>
		public bool IgnoreInitialCatalog { get; set; }

		/// <summary>
		/// Passed to SqlTester when OnValidate tests the connection.
		/// </summary>
		public SqlStatementPermissions RequiredPermissions { get; set; }

		/// <summary>
		/// The account tested when Windows authentication is chosen.
		/// </summary>
		public ServiceCredentials WindowsAccount { get; set; }

		/// <summary>
		/// ValidateEmpty, ValidateShared and ValidateNotShared turn on the database checks at the
		/// end of OnValidate.
		/// </summary>
		public bool ValidateEmpty { get; set; }

		public bool ValidateShared { get; set; }

		public bool ValidateNotShared { get; set; }

		public string ConnectionString
		{
			get
			{
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder();
				builder.DataSource = ServerName;
				// Without a catalog the connection string has no Initial Catalog, so SQL Server
				// opens the login's default database.
				if (!IgnoreInitialCatalog && InitialCatalog.Length > 0)
					builder.InitialCatalog = InitialCatalog;
				// User and password are written only with SQL Server authentication, and they are
				// not trimmed, unlike the server and catalog.
				builder.IntegratedSecurity = radioWindows.Checked;
				if (radioSql.Checked)
				{
					builder.UserID = textUser.Text;
					builder.Password = textPassword.Text;
				}
				return builder.ConnectionString;
			}
			set
			{
				// A null string is read as empty, which leaves the fields empty and chooses
				// Windows authentication.
				SqlConnectionStringBuilder builder = new SqlConnectionStringBuilder(value ?? string.Empty);
				ServerName = builder.DataSource;
				InitialCatalog = builder.InitialCatalog;
				// Windows authentication is chosen when the string sets Integrated Security or has
				// no User ID: "Data Source=srv" gives Windows, and "Data Source=srv;User ID=sa"
				// gives SQL Server authentication. radioSql gets the opposite of radioWindows, and
				// its handler enables or disables the login fields.
				radioSql.Checked = !(radioWindows.Checked = builder.IntegratedSecurity || string.IsNullOrEmpty(builder.UserID));
				textUser.Text = builder.UserID;
				textPassword.Text = builder.Password;
			}
		}

		/// <summary>
		/// The checks run in order: required fields, then the connection and permissions test, then
		/// the kind of database. The first failure cancels the move.
		/// </summary>
		protected override void OnValidate(WizardCancelableEventArgs e)
		{
			string error = null;
			// The database name is required only when its box is shown and the catalog is not
			// ignored.
			if (ServerName.Length == 0)
				error = loc.Get("NoServer", "Enter the name of the SQL Server.");
			else if (ShowInitialCatalog && !IgnoreInitialCatalog && InitialCatalog.Length == 0)
				error = loc.Get("NoDatabase", "Enter the name of the database.");
			if (error != null)
			{
				manager.ShowMessageBox(error, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
				e.Cancel = true;
				return;
			}

			string connection = ConnectionString;
			// An account is tested only with Windows authentication; with SQL Server
			// authentication, null is passed.
			ServiceCredentials account = radioWindows.Checked ? WindowsAccount : null;
			// A failed test cancels here without a message of its own; the tester gets the
			// ErrorMessage flag along with the progress bar.
			if (!new SqlTester(manager).TestSqlServerConnection(connection, RequiredPermissions, account, WorkMonitorFeatures.ProgressBar | WorkMonitorFeatures.ErrorMessage))
			{
				e.Cancel = true;
				return;
			}

			// Only the first failing rule is reported. With ValidateShared and ValidateEmpty both
			// set, a shared database that is not empty gets "not empty", and a database that is
			// not shared gets "not shared". Empty means GetDatabaseVersion returns 0.0.0.0.
			if (ValidateEmpty || ValidateShared || ValidateNotShared)
			{
				try
				{
					bool shared = DbHelper.IsSharedServicesDatabase(connection);
					if (ValidateShared && !shared)
						error = loc.Get("NotShared", "The database is not a shared services database.");
					else if (ValidateNotShared && shared)
						error = loc.Get("Shared", "The database is a shared services database.");
					else if (ValidateEmpty && DbHelper.GetDatabaseVersion(connection) != new Version(0, 0, 0, 0))
						error = loc.Get("NotEmpty", "The database is not empty.");
				}
				catch (Exception ex)
				{
					// An exception from DbHelper is shown by its message and cancels the move like
					// a failed rule.
					error = ex.Message;
				}
				if (error != null)
				{
					manager.ShowMessageBox(error, Title, MessageBoxButtons.OK, MessageBoxIcon.Error);
					e.Cancel = true;
				}
			}
		}
	}

	/// <summary>
	/// Tells the user that IIS will be stopped while setup runs.
	/// </summary>
	public class ShutdownIISPage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();

		public ShutdownIISPage()
			: base(loc.Get("Title", "Stop IIS"), loc.Get("Subtitle", "Internet Information Services is running."),
				loc.Get("Message", "Setup stops Internet Information Services (IIS) while it updates the web applications, and starts it again afterwards. Web sites on this computer are unavailable in the meantime.\n\nTo continue, click Next."), null)
		{
		}
	}

	/// <summary>
	/// Lists the running processes and services of the product that setup will stop.
	/// </summary>
	public class ShutdownPage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();

		public ShutdownPage(ProcessInfoCollection processes)
			: base(loc.Get("Title", "Stop Programs and Services"), loc.Get("Subtitle", "Programs and services of the product are running."),
				loc.Get("Message", "Setup stops the following programs and services, and starts the services again when it has finished. To continue, click Next."),
				string.Join(Environment.NewLine, RunningNames(processes)))
		{
		}

		/// <summary>
		/// Only processes whose status is Running are listed, one per line, as the page's fourth
		/// base argument.
		/// </summary>
		private static string[] RunningNames(ProcessInfoCollection processes)
		{
			List<string> names = new List<string>();
			foreach (ProcessInfo process in processes)
				if (process.Status == ProcessInfoStatus.Running)
					names.Add(process.DisplayName);
			return names.ToArray();
		}
	}
}
