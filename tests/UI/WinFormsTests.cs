using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Fax.Applications;
using Fax.Diagnostics;
using Fax.Metrics.Performance;
using Fax.WinForms;
using Xunit;

namespace Fax.Suite.Tests.UI
{
    /// <summary>
    /// Fax.WinForms under Xvfb: the log view (fed through the application Logger, as in the programs), its filters and row
    /// formatting, and the dialogs with their control bars; and WelleTec.Tools' chart control. Each test runs on its own STA thread with its own message pump.
    /// Only rows of the test's own log categories are read, since other tests may log at the same time.
    /// </summary>
    [Collection("WinForms")]
    public class WinFormsTests
    {

        static void Pump(int milliseconds)
        {
            var end = DateTime.Now.AddMilliseconds(milliseconds);
            while (DateTime.Now < end)
            {
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        /// <summary>Shows a LogViewControl, logs through two new categories and returns the control with its list.</summary>
        static LogViewControl ShowLogView(Form form, out ListView list, out Log alpha, out Log beta)
        {
            var view = new LogViewControl { Dock = DockStyle.Fill };
            form.Controls.Add(view);
            form.Show();
            Pump(300);
            var suffix = Guid.NewGuid().ToString("N").Substring(0, 6);
            var logger = ApplicationServices.Get<Logger>();
            alpha = new Log("UiAlpha" + suffix, "", logger);
            beta = new Log("UiBeta" + suffix, "", logger);
            list = (ListView)view.Controls.Find("logEntryView", true).Single();
            return view;
        }

        /// <summary>The showing rows of the given categories: log, type and message columns, and the row itself.</summary>
        static List<ListViewItem> Rows(ListView list, params Log[] logs)
        {
            Pump(600);
            var names = logs.Select(log => log.Name).ToList();
            return Enumerable.Range(0, list.VirtualListSize).Select(i => list.Items[i])
                .Where(item => names.Contains(((LogEntry)item.Tag).LogName)).ToList();
        }

        static string Messages(IEnumerable<ListViewItem> rows)
        {
            return string.Join("|", rows.Select(row => ((LogEntry)row.Tag).MessageText));
        }

        [Fact]
        public void LogViewFiltersByTypeCategoryLevelAndText()
        {
            Sta.Run(() =>
            {
                using (var form = new Form { Size = new Size(900, 400) })
                {
                    ListView list; Log alpha, beta;
                    var view = ShowLogView(form, out list, out alpha, out beta);
                    alpha.Info(LogLevel.Normal, "hello");
                    alpha.Warning(LogLevel.Critical, "careful");
                    alpha.Error(LogLevel.Normal, "broken");
                    alpha.Info(LogLevel.Diagnostic, "detail");
                    beta.Info(LogLevel.Normal, "beta says hi");
                    beta.Write(LogType.Error, LogLevel.Normal, new InvalidOperationException("boom"));

                    // The default levels are Critical and Normal, so the Diagnostic entry is hidden.
                    Assert.Equal("hello|careful|broken|beta says hi|System.InvalidOperationException: boom", Messages(Rows(list, alpha, beta)));

                    // Warnings off; an exception is an object, shown by the Objects toggle whatever its type.
                    ((ToolStripButton)view.Tools.Items["showWarnings"]).PerformClick();
                    ((ToolStripButton)view.Tools.Items["showErrors"]).PerformClick();
                    Assert.Equal("hello|beta says hi|System.InvalidOperationException: boom", Messages(Rows(list, alpha, beta)));
                    ((ToolStripButton)view.Tools.Items["showWarnings"]).PerformClick();
                    ((ToolStripButton)view.Tools.Items["showErrors"]).PerformClick();

                    // Level menu: switching Diagnostic on shows the detail entry.
                    var levels = (ToolStripDropDownButton)view.Tools.Items["showLevels"];
                    levels.ShowDropDown();
                    levels.DropDownItems.OfType<ToolStripMenuItem>().Single(item => Equals(item.Tag, LogLevel.Diagnostic)).PerformClick();
                    levels.HideDropDown();
                    Assert.Contains("detail", Messages(Rows(list, alpha)));

                    // Category menu: unchecking Beta hides its entries.
                    var categories = (ToolStripDropDownButton)view.Tools.Items["showCategories"];
                    categories.ShowDropDown();
                    categories.DropDownItems.OfType<ToolStripMenuItem>().Single(item => item.Text == beta.Name).PerformClick();
                    categories.HideDropDown();
                    Assert.Empty(Rows(list, beta));

                    // Text filter with a regular expression (case-insensitive).
                    var find = (ToolStripSplitButton)view.Tools.Items["findButton"];
                    ((ToolStripTextBox)view.Tools.Items["searchText"]).Text = "^(HEL|bro)";
                    ((ToolStripMenuItem)find.DropDownItems["regularExpressionToolStripMenuItem"]).Checked = true;
                    ((ToolStripMenuItem)find.DropDownItems["filterToolStripMenuItem"]).PerformClick();
                    Assert.Equal("hello|broken", Messages(Rows(list, alpha, beta)));
                    ((ToolStripMenuItem)find.DropDownItems["clearFilterToolStripMenuItem"]).PerformClick();
                    Assert.Equal(4, Rows(list, alpha).Count);
                }
            });
        }

        [Fact]
        public void LogViewFilterWithAnUnfinishedRegularExpressionShowsNoRows()
        {
            Sta.Run(() =>
            {
                using (var form = new Form { Size = new Size(900, 400) })
                {
                    ListView list; Log alpha, beta;
                    var view = ShowLogView(form, out list, out alpha, out beta);
                    alpha.Info(LogLevel.Normal, "hello (world");
                    Assert.Equal("hello (world", Messages(Rows(list, alpha)));

                    // "(wor" is not a whole pattern yet, as while the user is still typing it.
                    var find = (ToolStripSplitButton)view.Tools.Items["findButton"];
                    ((ToolStripTextBox)view.Tools.Items["searchText"]).Text = "(wor";
                    ((ToolStripMenuItem)find.DropDownItems["regularExpressionToolStripMenuItem"]).Checked = true;
                    ((ToolStripMenuItem)find.DropDownItems["filterToolStripMenuItem"]).PerformClick();
                    Assert.Empty(Rows(list, alpha));
                }
            });
        }

        [Fact]
        public void LogViewRowsShowEntryFieldsStylesAndRelativeTimes()
        {
            Sta.Run(() =>
            {
                using (var form = new Form { Size = new Size(900, 400) })
                {
                    ListView list; Log alpha, beta;
                    ShowLogView(form, out list, out alpha, out beta);
                    alpha.Info(LogLevel.Critical, "first");
                    Thread.Sleep(50);
                    alpha.Error(LogLevel.Normal, "broken");
                    beta.Write(LogType.Info, LogLevel.Normal, new System.IO.FileInfo("/etc/hostname"));
                    var rows = Rows(list, alpha, beta);
                    Assert.Equal(3, rows.Count);

                    // Columns: Time, Log, Type, Class, Method, File, Line, Message, URL.
                    Assert.Equal(new[] { alpha.Name, "Info", "first" }, new[] { rows[0].SubItems[1].Text, rows[0].SubItems[2].Text, rows[0].SubItems[7].Text });
                    Assert.Equal("Error", rows[1].SubItems[2].Text);
                    // Critical entries are bold; errors are white on dark red; objects are underlined and get their viewer's icon.
                    Assert.True(rows[0].SubItems[7].Font.Bold);
                    Assert.Equal(Color.DarkRed.ToArgb(), rows[1].SubItems[7].BackColor.ToArgb());
                    Assert.Equal(Color.White.ToArgb(), rows[1].SubItems[7].ForeColor.ToArgb());
                    Assert.True(rows[2].SubItems[7].Font.Underline);
                    Assert.True(rows[2].ImageIndex >= 0);

                    // "Set time origin" on the error row: times become relative to it.
                    list.SelectedIndices.Clear();
                    list.SelectedIndices.Add(rows[1].Index);
                    list.ContextMenuStrip.Items["setTimeOriginToolStripMenuItem"].PerformClick();
                    rows = Rows(list, alpha, beta);
                    Assert.Equal("00:00:00.000", rows[1].SubItems[0].Text);
                    Assert.Matches(@"^-00:00:00\.\d\d\d$", rows[0].SubItems[0].Text);
                    Assert.NotEqual("-00:00:00.000", rows[0].SubItems[0].Text);
                }
            });
        }

        static IEnumerable<TreeNode> Nodes(TreeNodeCollection nodes)
        {
            return nodes.Cast<TreeNode>().SelectMany(node => new[] { node }.Concat(Nodes(node.Nodes)));
        }

        [Fact]
        public void DialogBarsCloseAndAcceptTheirDialogs()
        {
            Sta.Run(() =>
            {
                // As CommonInstallSettings.ShowPerformanceProfiles opens it: profile viewer with a Close bar,
                // listing what the application's profiler recorded.
                using (ApplicationServices.Get<ProfilerProvider>().Record("UiProfiledStep"))
                    Thread.Sleep(5);
                var viewer = new ProfileResultViewer();
                var profiling = new Dialog("Installation profiling", viewer, new DialogBarClose());
                profiling.Show();
                Pump(300);
                Assert.True(profiling.Visible);
                Assert.Equal("Installation profiling", profiling.Text);
                var tree = (TreeView)viewer.Controls.Find("resultsView", true).Single();
                Assert.Contains(Nodes(tree.Nodes), node => node.Text.StartsWith("UiProfiledStep"));
                ((Button)profiling.CancelButton).PerformClick();
                Pump(100);
                Assert.True(profiling.IsDisposed);

                // OK on the OK/Cancel bar ends the modal editor with OK.
                var settings = new LogViewControlSettings();
                using (var editor = new PropertyEditorDialog { ItemToEdit = settings })
                {
                    editor.Shown += (s, e) => editor.BeginInvoke(new Action(() => ((Button)editor.AcceptButton).PerformClick()));
                    Assert.Equal(DialogResult.OK, editor.ShowDialog());
                    Assert.Same(settings, editor.ItemToEdit);
                }
            });
        }

        [Fact]
        public void GraphCtrlSkipsNullCellsAndScansAgainAfterARowItCouldNotRead()
        {
            Sta.Run(() =>
            {
                var table = new DataTable();
                table.Columns.Add("Line");
                table.Columns.Add("Hour", typeof(int));
                table.Columns.Add("Pages", typeof(double));
                table.Columns.Add("Text");
                table.Rows.Add("A", 1, 5.0, "n/a");
                table.Rows.Add("A", 2, DBNull.Value, "3");
                table.Rows.Add("A", 3, 9.0, "4");
                using (var form = new Form())
                using (var bitmap = new Bitmap(300, 200))
                using (var graphics = Graphics.FromImage(bitmap))
                {
                    var graph = new WelleTec.Tools.UI.GraphCtrl { Dock = DockStyle.Fill };
                    form.Controls.Add(graph);
                    form.Show();
                    graph.Table = table;
                    graph.XAxisDataColumn = "Hour";
                    graph.YAxisGroupingColumn = "Line";
                    graph.YAxisDataColumns = new ArrayList { "Pages" };
                    graph.DrawAllYGroupings = true;
                    graph.RefreshData();
                    Assert.Equal(new object[] { "A" }, graph.YAxisGroups.ToArray());
                    Assert.Equal(9.0, graph.MinMax.dMax);
                    graph.DrawData(graph, graphics);

                    // "n/a" is no number: the scan fails, and the next refresh scans again
                    graph.YAxisDataColumns = new ArrayList { "Text" };
                    Assert.Throws<FormatException>(() => graph.RefreshData());
                    table.Rows[0]["Text"] = "2";
                    graph.RefreshData();
                    Assert.Equal(4.0, graph.MinMax.dMax);
                }
            });
        }
    }
}
