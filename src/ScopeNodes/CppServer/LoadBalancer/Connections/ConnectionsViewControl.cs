/*
 * Shows the balancer's connections and stops one of them. The hosting view passes list answers
 * into OnBalancerConnectionsGetReceived, which rebuilds the rows and keeps each connection id in
 * its item's Tag. The Stop button is enabled only while a row is selected, and a click sends the
 * selected id back through View. The host must set View for the button to act.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Welravo.JalreTec.ManagementConsole.RestApi.CppServer.Balancer;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Connections
{
    /// <summary>
    /// Lists the balancer's connections; Stop connection stops the selected one through the view.
    /// </summary>
    internal class ConnectionsViewControl : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ListView listView;
        private readonly Button stopButton;

        public ConnectionsViewControl()
        {
            log.Trace();
            listView = new ListView
            {
                Dock = DockStyle.Fill,
                View = System.Windows.Forms.View.Details,
                FullRowSelect = true,
                MultiSelect = false
            };
            listView.Columns.Add("ID", 60);
            listView.Columns.Add("Remote address", 160);
            listView.Columns.Add("Type", 80);
            listView.Columns.Add("Bytes received", 110);
            listView.Columns.Add("Bytes sent", 110);
            listView.SelectedIndexChanged += OnSelectedIndexChanged;

            // The button starts disabled because nothing is selected before the first list
            // arrives.
            stopButton = new Button { Text = "Stop connection", Width = 120, Enabled = false };
            stopButton.Click += OnStopClick;
            // The button sits in a top panel. The Fill list is added first and the panel after it,
            // so the panel takes the top edge and the list the rest.
            var buttonPanel = new Panel { Dock = DockStyle.Top, Height = 32, Padding = new Padding(4) };
            stopButton.Dock = DockStyle.Left;
            buttonPanel.Controls.Add(stopButton);

            Controls.Add(listView);
            Controls.Add(buttonPanel);
        }

        /// <summary>
        /// Set by the hosting view. While it is null, the Stop button does nothing.
        /// </summary>
        public ConnectionsView View { get; set; }

        public void OnBalancerConnectionsGetReceived(object sender, BalancerConnectionsGetEventArgs e)
        {
            log.Trace();
            // A failed request (logged by the request) has no data: the list stays as it was.
            if (e.ResponseData == null || e.ResponseData.connections == null)
            {
                log.Error("BalancerConnectionsGet: no connections");
                return;
            }

            // Clearing the items drops the selection, so the button state is recomputed after the
            // refill.
            listView.BeginUpdate();
            listView.Items.Clear();
            foreach (var connection in e.ResponseData.connections)
            {
                var item = new ListViewItem(new[]
                {
                    connection.id.ToString(),
                    connection.remote_address,
                    connection.type,
                    connection.bytes_received.ToString(),
                    connection.bytes_sent.ToString()
                });
                // OnStopClick reads this Tag to get the id it sends, so it does not have to parse
                // the first column.
                item.Tag = connection.id;
                listView.Items.Add(item);
            }
            listView.EndUpdate();
            // After a rebuild no row is selected, so this normally disables the button until the
            // user picks a row.
            stopButton.Enabled = listView.SelectedItems.Count > 0;
        }

        private void OnSelectedIndexChanged(object sender, EventArgs e)
        {
            log.Trace();
            stopButton.Enabled = listView.SelectedItems.Count > 0;
        }

        private void OnStopClick(object sender, EventArgs e)
        {
            log.Trace();
            // MultiSelect is off, so SelectedItems[0] is the one selected row.
            if (View != null && listView.SelectedItems.Count > 0)
            {
                View.BalancerConnectionsStopPostRequest((long)listView.SelectedItems[0].Tag);
            }
        }
    }
}
