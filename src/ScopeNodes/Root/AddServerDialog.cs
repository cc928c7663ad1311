/*
 * Lays out its fields in code, one label and one control per row, and fills them from a
 * ServerData. An empty name means a new server and unlocks name, host, port and secure; otherwise
 * only the user name and password can be edited. OK checks the entries and closes the dialog only
 * when they are valid, after which the caller reads ToServerData.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root
{
    /// <summary>
    /// Asks for a new server's name, host, port, secure flag and credentials; given a server, it
    /// asks again for that server's credentials only.
    /// </summary>
    internal class AddServerDialog : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private TextBox textName;
        private TextBox textHost;
        private TextBox textPort;
        private CheckBox checkSecure;
        private TextBox textUser;
        private TextBox textPassword;

        public AddServerDialog() : this(new ServerData())
        {
            // Runs after the chained constructor, so this title replaces the credentials title set
            // there.
            Text = "Add Server";
        }

        public AddServerDialog(ServerData serverData)
        {
            log.Trace();
            InitializeComponent();
            Text = "Credentials for " + serverData.Name;
            textName.Text = serverData.Name;
            textHost.Text = serverData.Hostname;
            textPort.Text = serverData.Port;
            checkSecure.Checked = serverData.Secure;
            textUser.Text = serverData.Username;
            // The password box is never filled from serverData, so it always starts empty.
            textName.Enabled = textHost.Enabled = textPort.Enabled = checkSecure.Enabled = serverData.Name.Length == 0;
        }

        /// <summary>
        /// A new server with what the user entered.
        /// </summary>
        public ServerData ToServerData()
        {
            // Name, host and port are trimmed, but the user name and password are kept exactly as
            // typed.
            return new ServerData
            {
                Name = textName.Text.Trim(),
                Hostname = textHost.Text.Trim(),
                Port = textPort.Text.Trim(),
                Secure = checkSecure.Checked,
                Username = textUser.Text,
                Password = textPassword.Text
            };
        }

        private void OnButtonOkClick(object sender, EventArgs e)
        {
            log.Trace();
            var serverData = ToServerData();
            int port;
            // The port must parse as an integer from 1 to 65535, e.g. "0", "70000" or "80a" are
            // refused; surrounding spaces were already trimmed by ToServerData.
            if (serverData.Name.Length == 0 || serverData.Hostname.Length == 0 || !int.TryParse(serverData.Port, out port) || port < 1 || port > 65535)
            {
                MessageBox.Show(this, "Enter a name, a host and a port from 1 to 65535.", Text, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return;
            }
            // Setting DialogResult closes the modal dialog; after a failed check the dialog stays
            // open with the entries kept.
            DialogResult = DialogResult.OK;
        }

        private T Add<T>(T control, string label, int row) where T : Control
        {
            Controls.Add(new Label { Text = label, Location = new Point(12, 15 + row * 28), AutoSize = true });
            // Rows are 28 pixels apart and each label sits 3 pixels below its control's top, e.g.
            // row 2 puts the label at y 71 and the control at y 68.
            control.Location = new Point(100, 12 + row * 28);
            control.Width = 200;
            Controls.Add(control);
            return control;
        }

        private void InitializeComponent()
        {
            SuspendLayout();
            textName = Add(new TextBox(), "Name:", 0);
            textHost = Add(new TextBox(), "Host:", 1);
            textPort = Add(new TextBox(), "Port:", 2);
            checkSecure = Add(new CheckBox { Text = "https" }, "Secure:", 3);
            textUser = Add(new TextBox(), "User name:", 4);
            textPassword = Add(new TextBox { UseSystemPasswordChar = true }, "Password:", 5);

            var buttonOk = new Button { Text = "OK", Location = new Point(144, 184), Size = new Size(75, 23) };
            buttonOk.Click += OnButtonOkClick;
            var buttonCancel = new Button { Text = "Cancel", Location = new Point(225, 184), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.Add(buttonOk);
            Controls.Add(buttonCancel);
            AcceptButton = buttonOk;
            CancelButton = buttonCancel;

            ClientSize = new Size(314, 219);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            ResumeLayout(false);
        }
    }
}
