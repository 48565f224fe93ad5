using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Fax.Text;

namespace RFServiceConfig.UI
{
    /// <summary>
    /// One settings item: the title of its ConfigLogic, the current value and a Modify button.
    /// LoadData hides the item when the logic is not configurable on the server.
    /// </summary>
    public class ConfigItemControl : UserControl
    {
        private ConfigLogic logic = new NilConfigLogic();
        private readonly Label title = new Label();
        private readonly TextBox display = new TextBox();
        private readonly Button modify = new Button();
        private bool loaded;
        private readonly ToolTip problemTip = new ToolTip();

        public ConfigItemControl()
        {
            title.Dock = DockStyle.Top;
            title.Height = 16;
            display.ReadOnly = true;
            display.Location = new Point(0, 18);
            display.Anchor = AnchorStyles.Left | AnchorStyles.Top | AnchorStyles.Right;
            modify.Text = "&Modify...";
            modify.Size = new Size(75, 23);
            modify.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            modify.Click += delegate { Logic.Modify(this); ShowData(); };
            Controls.AddRange(new Control[] { modify, display, title });
            Size = new Size(338, 42);
            modify.Location = new Point(Width - modify.Width, 17);
            display.Width = modify.Left - 6;
            ShowData();
        }

        /// <summary>
        /// The ConfigLogic subclass this item edits; setting it creates a new logic object.
        /// </summary>
        [TypeConverter(typeof(LogicTypeStandardValues))]
        public Type LogicType
        {
            get { return logic.GetType(); }
            set
            {
                logic = value == null ? new NilConfigLogic() : (ConfigLogic)Activator.CreateInstance(value, true);
                ShowData();
            }
        }

        [Browsable(false), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public ConfigLogic Logic
        {
            get { return logic; }
        }

        /// <summary>
        /// Asks the logic whether it applies to the server and loads its value. When that cannot
        /// be told, the item stays and can be edited if its value loads; the reason is its tooltip.
        /// </summary>
        public void LoadData(string serverName)
        {
            logic.ServerName = serverName;
            loaded = false;
            string problem = null;
            bool configurable = true;
            try
            {
                configurable = logic.IsConfigurable();
            }
            catch (Exception e)
            {
                problem = ExceptionFormatter.FormatUser(e, " ");
            }
            Visible = configurable;
            if (!configurable)
                return;
            try
            {
                logic.LoadData();
                loaded = true;
            }
            catch (Exception e)
            {
                problem = (problem == null ? "" : problem + " ") + ExceptionFormatter.FormatUser(e, " ");
            }
            ShowData();
            if (!loaded)
                display.Text = problem;
            problemTip.SetToolTip(display, problem);
        }

        private void ShowData()
        {
            title.Text = logic.Title;
            display.Text = logic.DisplayData;
            modify.Enabled = loaded;
        }
    }
}
