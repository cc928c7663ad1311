/*
 * Fills the node's ListView with one row per recording (file name, size, created, last modified)
 * each time a list arrives. It keeps the node's SelectedRecording equal to the selected row's file
 * name. Showing the view asks the node for the list, and the answer comes back through
 * RecordingsReceived, which is attached on initialize and removed on shutdown.
 */
using System;
using System.Globalization;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Microsoft.ManagementConsole;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Log;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.TipRecordings
{
    /// <summary>
    /// Lists the TIP recordings; the selected one is the one the node's actions act on.
    /// </summary>
    internal sealed class TipRecordingsView : FormView
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TipRecordingsScopeNode parentScopeNode;
        private ListView listView;

        protected override void OnInitialize(AsyncStatus status)
        {
            log.Trace();
            base.OnInitialize(status);

            listView = Control as ListView;
            listView.View = System.Windows.Forms.View.Details;
            listView.FullRowSelect = true;
            // With HideSelection off, the chosen row stays highlighted while focus is in the
            // actions pane. With MultiSelect off, SelectedItems holds at most one item.
            listView.HideSelection = false;
            listView.MultiSelect = false;
            listView.Columns.Add("File name", 260);
            listView.Columns.Add("Size", 90, HorizontalAlignment.Right);
            listView.Columns.Add("Created", 150);
            listView.Columns.Add("Last modified", 150);
            listView.SelectedIndexChanged += OnSelectedIndexChanged;

            parentScopeNode = ScopeNode as TipRecordingsScopeNode;
            parentScopeNode.RecordingsReceived += OnRecordingsReceived;
        }

        protected override void OnShutdown(SyncStatus status)
        {
            log.Trace();
            parentScopeNode.RecordingsReceived -= OnRecordingsReceived;
            base.OnShutdown(status);
        }

        protected override void OnShow()
        {
            log.Trace();
            parentScopeNode.Refresh();
        }

        private void OnRecordingsReceived(object sender, LogTipRecordingsListGetEventArgs e)
        {
            log.Trace();

            // Clearing the list clears the selection; the recording selected before stays selected.
            string selected = parentScopeNode.SelectedRecording;
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var recording in e.ResponseData)
            {
                // Size is formatted with N0 in the user's culture, e.g. 1234567 shows as 1,234,567
                // in English; the dates are shown as the text received.
                var item = new ListViewItem(new[] { recording.filename, recording.size.ToString("N0", CultureInfo.CurrentCulture), recording.created, recording.last_modified });
                listView.Items.Add(item).Selected = recording.filename == selected;
            }
            listView.EndUpdate();
            // Sets the node's value from the rebuilt list: if the earlier file is no longer
            // listed, no row is selected and SelectedRecording becomes null.
            UpdateSelection();
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            log.Trace();
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            // An item's Text is its first column, the file name.
            parentScopeNode.SelectedRecording = listView.SelectedItems.Count == 0 ? null : listView.SelectedItems[0].Text;
        }
    }
}
