using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using WelleTec.Tools.Diagnostics;
using WelleTec.Tools.Localization;
using WelleTec.Tools.UI.Wizard;

namespace TaskWizard.Pages
{
	/// <summary>
	/// A page holding a message label over an optional read-only details box.
	/// </summary>
	[ComVisible(false)]
	public class MessagePage : WizardPage
	{
		protected readonly Label labelMessage = new Label();
		protected readonly TextBox textDetails = new TextBox();
		private string nextText;

		public MessagePage(string title, string subtitle, string message, string details)
		{
			Name = GetType().Name;
			Title = title;
			Subtitle = subtitle;
			labelMessage.Text = message;
			labelMessage.Dock = DockStyle.Top;
			labelMessage.Height = 90;
			textDetails.Multiline = true;
			textDetails.ReadOnly = true;
			textDetails.ScrollBars = ScrollBars.Both;
			textDetails.Dock = DockStyle.Fill;
			textDetails.Text = details;
			textDetails.Visible = !string.IsNullOrEmpty(details);
			Controls.Add(textDetails);
			Controls.Add(labelMessage);
		}

		/// <summary>
		/// The text of the Next button while the page is shown; null keeps the wizard's text.
		/// </summary>
		public string NextText
		{
			get { return nextText; }
			set { nextText = value; }
		}

		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			if (nextText != null)
				Buttons.NextText = nextText;
		}
	}

	/// <summary>
	/// The last page of a wizard that ended by an error, a cancel or a restart: Finish closes it.
	/// </summary>
	[ComVisible(false)]
	public class ResultPage : MessagePage
	{
		private static readonly Localizer loc = new Localizer();

		public ResultPage(TaskWizardManager manager, string title, string subtitle, string message)
			: this(manager, title, subtitle, message, string.Empty, true)
		{
		}

		public ResultPage(TaskWizardManager manager, string title, string subtitle, Exception error)
			: this(manager, title, subtitle, error.Message, EzTrace.FormatException(error, true), true)
		{
		}

		public ResultPage(TaskWizardManager manager, string title, string subtitle, string message, string details, bool showLogFile)
			: base(title, subtitle, message, details)
		{
			if (showLogFile && manager.Settings != null && !string.IsNullOrEmpty(manager.Settings.LogFilename))
				labelMessage.Text += "\n\n" + string.Format(loc.Get("LogFile", "Log file: {0}"), manager.Settings.LogFilename);
			ShowBack = false;
			ShowCancel = false;
			SuppressConfirmCancellation = true;
			NextText = loc.Get("Finish", "&Finish");
		}
	}

	/// <summary>
	/// Tells the user a step is done and what comes next.
	/// </summary>
	[ComVisible(false)]
	public class StepDonePage : MessagePage
	{
		public StepDonePage(string title, string message, bool showBack)
			: base(title, string.Empty, message, null)
		{
			ShowBack = showBack;
		}
	}

	/// <summary>
	/// The last page when the run completed with non-critical errors: lists them.
	/// </summary>
	[ComVisible(false)]
	public class NonCriticalErrorsPage : ResultPage
	{
		private static readonly Localizer loc = new Localizer();

		public NonCriticalErrorsPage(TaskWizardManager manager, IEnumerable<Exception> errors)
			: base(manager, loc.Get("Title", "Setup Completed With Errors"), string.Empty,
				loc.Get("Message", "Setup completed, but the following problems occurred:"), FormatErrors(errors), true)
		{
		}

		private static string FormatErrors(IEnumerable<Exception> errors)
		{
			List<string> lines = new List<string>();
			foreach (Exception error in errors)
				lines.Add(EzTrace.FormatException(error, true));
			return string.Join(Environment.NewLine + Environment.NewLine, lines.ToArray());
		}
	}

	/// <summary>
	/// Lists the tasks a worker is about to run with their status; Next is enabled only when no
	/// task is unsolvable or waiting for the user.
	/// </summary>
	[ComVisible(false)]
	public class TaskListPage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();

		public TaskListPage(TaskCollection tasks, bool canContinue)
		{
			Name = GetType().Name;
			Title = loc.Get("Title", "Review Tasks");
			Subtitle = canContinue
				? loc.Get("CanContinue", "The following tasks will be performed. Click Next to continue.")
				: loc.Get("CannotContinue", "The following issues must be resolved before setup can continue.");
			EnableNext = canContinue;
			ListView list = new ListView();
			list.View = View.Details;
			list.Dock = DockStyle.Fill;
			list.SmallImageList = new ImageList();
			list.Columns.Add(loc.Get("Task", "Task"), 220);
			list.Columns.Add(loc.Get("Status", "Status"), 110);
			list.Columns.Add(loc.Get("Details", "Details"), 300);
			foreach (Task task in tasks)
			{
				list.SmallImageList.Images.Add(task.StatusIcon);
				ListViewItem item = new ListViewItem(new string[] { task.Name, task.StatusText, task.UserMessage }, list.SmallImageList.Images.Count - 1);
				item.ToolTipText = task.Description;
				list.Items.Add(item);
			}
			Controls.Add(list);
		}
	}

	/// <summary>
	/// A review page listing a tree of tasks (pre-tasks and post-tasks below their task) with
	/// their status, for the tasks a derived page determines.
	/// </summary>
	[ComVisible(false)]
	public class TaskTestPage : WizardPage
	{
		private static readonly Localizer loc = new Localizer();
		private readonly TaskWizardManager manager;
		private readonly TreeView tree = new TreeView();

		protected TaskTestPage()
		{
			Name = GetType().Name;
			Title = loc.Get("Title", "Review Tasks");
			Subtitle = loc.Get("Subtitle", "These are the tasks for the chosen action.");
			tree.Location = new Point(0, 27);
			tree.Size = new Size(Width, Height - 27);
			tree.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
			Controls.Add(tree);
		}

		public TaskTestPage(TaskWizardManager manager)
			: this()
		{
			this.manager = manager;
		}

		protected TaskWizardManager Manager { get { return manager; } }

		protected virtual TaskCollection OnDetermineTasks()
		{
			return new TaskCollection();
		}

		protected void PopulateTaskTree()
		{
			tree.BeginUpdate();
			tree.Nodes.Clear();
			AddNodes(tree.Nodes, OnDetermineTasks());
			tree.ExpandAll();
			tree.EndUpdate();
		}

		private static void AddNodes(TreeNodeCollection nodes, TaskCollection tasks)
		{
			foreach (Task task in tasks)
			{
				TreeNode node = nodes.Add(string.Format("{0} [{1}]", task.Name, task.StatusText));
				node.ToolTipText = task.Description;
				AddNodes(node.Nodes, task.PreTasks);
				AddNodes(node.Nodes, task.PostTasks);
			}
		}

		protected override void OnPageBegin()
		{
			base.OnPageBegin();
			PopulateTaskTree();
		}
	}

	/// <summary>
	/// A page frame with an image down its left side.
	/// </summary>
	[ComVisible(false)]
	public class WizardSidebarPageFrame : WizardPageFrame
	{
		private readonly PictureBox sidebar = new PictureBox();
		private readonly Label labelTitle = new Label();

		public WizardSidebarPageFrame()
		{
			labelTitle.Dock = DockStyle.Top;
			labelTitle.Height = 48;
			labelTitle.Font = new Font(Font.FontFamily, 12f, FontStyle.Bold);
			labelTitle.Padding = new Padding(5, 10, 5, 0);
			Controls.Add(labelTitle);
			sidebar.Dock = DockStyle.Left;
			sidebar.SizeMode = PictureBoxSizeMode.StretchImage;
			Controls.Add(sidebar);
		}

		protected override void OnPageAdded(EventArgs args)
		{
			IBasicWizardPage page = Page as IBasicWizardPage;
			labelTitle.Text = page != null ? page.Title : string.Empty;
			base.OnPageAdded(args);
		}

		public int SidebarWidth
		{
			get { return sidebar.Width; }
			set { sidebar.Width = value; }
		}

		public Image SidebarImage
		{
			get { return sidebar.Image; }
			set { sidebar.Image = value; }
		}
	}
}
