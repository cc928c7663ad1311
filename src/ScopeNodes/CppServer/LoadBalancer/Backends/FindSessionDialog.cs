/*
 * Filters a fixed snapshot of session rows as the user types. The caller supplies the column
 * titles and rows. Every text change trims the input and rebuilds the ListView from Find, and the
 * dialog opens showing all rows. Find is static and depends only on its arguments, so the
 * filtering can be used without the form.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    /// <summary>
    /// Shows the sessions of all backends and keeps the rows that hold the text the user types.
    /// </summary>
    internal class FindSessionDialog : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// A plain container filled by the caller. Either array may be null, which the dialog
        /// treats as empty, and rows are not checked against the column count.
        /// </summary>
        public class SessionTable
        {
            public string[] columns;
            public string[][] rows;
        }

        private readonly SessionTable sessionTable;
        private readonly TextBox findTextBox;
        private readonly ListView listView;

        public FindSessionDialog(ServerData serverData, SessionTable sessionTable)
        {
            log.Trace();
            this.sessionTable = sessionTable;
            Text = "Find session - " + serverData.Name;
            StartPosition = FormStartPosition.CenterParent;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(720, 360);

            findTextBox = new TextBox { Dock = DockStyle.Top };
            findTextBox.TextChanged += OnFindTextChanged;
            listView = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
            // A null columns array gives a list with no columns instead of an exception.
            foreach (string column in sessionTable.columns ?? new string[0])
            {
                listView.Columns.Add(column, 85);
            }
            // Docked controls added later are laid out first. The Label therefore sits above the
            // text box, the Close button at the bottom, and the Fill list takes what remains.
            Controls.Add(listView);
            Controls.Add(findTextBox);
            Controls.Add(new Label { Text = "Show the sessions that hold:", Dock = DockStyle.Top, Height = 20 });
            var closeButton = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.Cancel };
            Controls.Add(closeButton);
            CancelButton = closeButton;
            ActiveControl = findTextBox;

            // An empty text matches every row, so the dialog opens with all sessions listed.
            ShowRows(string.Empty);
        }

        /// <summary>
        /// The rows with a cell that holds the text, ignoring case; all rows when the text is empty.
        /// </summary>
        internal static IEnumerable<string[]> Find(string[][] rows, string text)
        {
            log.Trace();
            // For example, the text "abc" keeps the row ["1", "xABCy"] because case is ignored.
            // Null cells never match, and a null rows array gives no rows.
            return (rows ?? new string[0][]).Where(row => text.Length == 0
                || row.Any(cell => cell != null && cell.IndexOf(text, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private void OnFindTextChanged(object sender, EventArgs e)
        {
            log.Trace();
            // Trimming means text made only of spaces shows all rows.
            ShowRows(findTextBox.Text.Trim());
        }

        private void ShowRows(string text)
        {
            log.Trace();
            // Redrawing is held while the list is emptied and refilled.
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (string[] row in Find(sessionTable.rows, text))
            {
                listView.Items.Add(new ListViewItem(row));
            }
            listView.EndUpdate();
        }
    }
}
