/*
 * Shows the monitor loggers in a two-column list and lets the user set the level of the selected
 * one. Three answers come in through the ILevelsViewControl handlers: the logger list rebuilds the
 * rows, the level names are kept in levelValues, and a failed put brings up an error box. Both the
 * list and the names feed UpdateLevelChoices, which also runs on each selection change, so the
 * combo box follows whichever arrived last. Set sends the chosen name back through View.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Welravo.JalreTec.ManagementConsole.RestApi;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Levels
{
    /// <summary>
    /// Lists the monitor loggers with their levels; the level of the selected logger can be set
    /// from the server's level names. The root logger cannot inherit: it offers "default" instead.
    /// </summary>
    internal class LevelsViewControl : UserControl, ILevelsViewControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ListView listView;
        private readonly ComboBox comboBoxLevel;
        private readonly Button buttonSet;
        /// <summary>
        /// Starts empty, not null, so UpdateLevelChoices can run before the level names arrive;
        /// until then the root offers only "default" and other loggers offer nothing.
        /// </summary>
        private LogLevelValuesGet.ServerLogLevel[] levelValues = new LogLevelValuesGet.ServerLogLevel[0];

        public LevelsViewControl()
        {
            listView = new ListView
            {
                Dock = DockStyle.Fill,
                View = System.Windows.Forms.View.Details,
                FullRowSelect = true,
                MultiSelect = false,
                HideSelection = false,
                HeaderStyle = ColumnHeaderStyle.Nonclickable
            };
            listView.Columns.Add("Logger", 220);
            listView.Columns.Add("Level", 120);
            listView.SelectedIndexChanged += OnSelectedIndexChanged;

            var label = new Label { Text = "Level:", AutoSize = true, Left = 6, Top = 10 };
            comboBoxLevel = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = 50, Top = 6, Width = 120, Enabled = false };
            buttonSet = new Button { Text = "Set", Left = 176, Top = 5, Width = 75, Enabled = false };
            buttonSet.Click += OnSetClick;
            var panel = new Panel { Dock = DockStyle.Bottom, Height = 34 };
            panel.Controls.AddRange(new Control[] { label, comboBoxLevel, buttonSet });

            // The list is added before the bottom panel, so WinForms docks the panel first and the
            // Fill list takes the space above it.
            Controls.Add(listView);
            Controls.Add(panel);
        }

        public LevelsView View { get; set; }

        public void OnLogMonitorLevelGetReceived(object sender, LogMonitorLevelGetEventArgs e)
        {
            log.Trace();
            if (!e.IsOk || e.ResponseData == null)
            {
                log.ErrorFormat("LogMonitorLevelGet failed: {0}", e.ExceptionOccured ? e.HttpException.Message : "no data");
                return;
            }
            // The selection is saved by logger name before the rows are rebuilt. A logger with
            // that name in the new list is selected again; if it is gone, nothing is selected.
            string selected = SelectedLogger;
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var logger in e.ResponseData)
            {
                var item = listView.Items.Add(logger.name);
                item.SubItems.Add(logger.level);
                item.Selected = logger.name == selected;
            }
            listView.EndUpdate();
            // Runs after EndUpdate so the level choices follow the restored selection and the new
            // level text in the second column.
            UpdateLevelChoices();
        }

        public void OnLogMonitorLevelPutReceived(object sender, RestApiEventArgs e)
        {
            log.Trace();
            if (!e.IsOk)
            {
                string message = "Failed to set the level";
                if (e.ExceptionOccured)
                {
                    // The server's error body is preferred over the exception's message when there
                    // is one. On success nothing is shown, because the node fetches the list
                    // again.
                    message += ": " + (e.ExceptionBody ?? e.HttpException.Message);
                }
                MessageBox.Show(message, "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
            }
        }

        public void OnLogLevelValuesGetReceived(object sender, LogLevelValuesGetEventArgs e)
        {
            log.Trace();
            levelValues = e.ResponseData;
            UpdateLevelChoices();
        }

        private string SelectedLogger
        {
            get { return listView.SelectedItems.Count == 0 ? null : listView.SelectedItems[0].Text; }
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            log.Trace();
            UpdateLevelChoices();
        }

        /// <summary>
        /// Offers the level names for the selected logger and preselects its level.
        /// </summary>
        private void UpdateLevelChoices()
        {
            log.Trace();
            comboBoxLevel.Items.Clear();
            string name = SelectedLogger;
            // With no logger selected, the choices are emptied and both the box and the Set button
            // are disabled.
            comboBoxLevel.Enabled = buttonSet.Enabled = name != null;
            if (name == null)
            {
                return;
            }
            // For example, with the names INFO and INHERIT, the root gets "default" and INFO, and
            // any other logger gets INFO and INHERIT.
            bool isRoot = name == "root";
            if (isRoot)
            {
                comboBoxLevel.Items.Add("default");
            }
            foreach (var level in levelValues)
            {
                if (!isRoot || level.name != "INHERIT")
                {
                    comboBoxLevel.Items.Add(level.name);
                }
            }
            // The level text in the selected row's Level column picks the matching entry among the
            // names just added.
            comboBoxLevel.SelectedItem = listView.SelectedItems[0].SubItems[1].Text;
        }

        private void OnSetClick(object sender, EventArgs e)
        {
            log.Trace();
            string level = comboBoxLevel.SelectedItem as string;
            // Nothing is sent until a view is attached, a logger is selected and a level is
            // chosen.
            if (View != null && SelectedLogger != null && level != null)
            {
                View.LogMonitorLevelPutRequest(SelectedLogger, level);
            }
        }
    }
}
