/*
 * A small fixed-size dialog that collects one backend EID. OK and Cancel close it through their
 * DialogResult values. Only the OK click stores the trimmed text in BackendEid, which the caller
 * can read once ShowDialog returns OK.
 */
using System;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.LoadBalancer.Backends
{
    /// <summary>
    /// Asks for the EID of the backend to start.
    /// </summary>
    internal class StartNewBackendDialog : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly TextBox eidTextBox;

        public StartNewBackendDialog()
        {
            log.Trace();
            Text = "Start backend";
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new System.Drawing.Size(320, 90);

            var eidLabel = new Label { Text = "Backend EID:", Left = 12, Top = 15, Width = 90 };
            eidTextBox = new TextBox { Left = 105, Top = 12, Width = 200 };
            var okButton = new Button { Text = "OK", Left = 149, Top = 52, Width = 75, DialogResult = DialogResult.OK };
            var cancelButton = new Button { Text = "Cancel", Left = 230, Top = 52, Width = 75, DialogResult = DialogResult.Cancel };
            // The Click handler runs before the modal dialog returns, so BackendEid is already set
            // when the caller sees OK.
            okButton.Click += OnOkClick;
            Controls.AddRange(new Control[] { eidLabel, eidTextBox, okButton, cancelButton });
            // Enter acts as OK and Escape as Cancel. Enter goes through the same Click, so it also
            // sets BackendEid.
            AcceptButton = okButton;
            CancelButton = cancelButton;
        }

        /// <summary>
        /// Stays null unless OK is clicked. It may be empty if the box held only spaces.
        /// </summary>
        public string BackendEid { get; private set; }

        private void OnOkClick(object sender, EventArgs e)
        {
            log.Trace();
            BackendEid = eidTextBox.Text.Trim();
        }
    }
}
