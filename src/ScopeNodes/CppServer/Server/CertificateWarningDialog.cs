/*
 * Builds in code a modal dialog that names the server, its host and port and the certificate
 * subject. View Certificate opens the certificate's properties, and Accept or Cancel (also Escape)
 * closes the dialog with OK or Cancel for the caller to act on.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Welravo.JalreTec.ManagementConsole.RestApi;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server
{
    /// <summary>
    /// Warns that a server's certificate is not trusted: the user can view it, accept it (OK) or
    /// cancel.
    /// </summary>
    internal class CertificateWarningDialog : Form
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly ServerData serverData;

        public CertificateWarningDialog(ServerData serverData)
        {
            log.Trace();
            // InitializeComponent reads serverData for the label text, so the field must be set
            // first.
            this.serverData = serverData;
            InitializeComponent();
        }

        private void OnButtonViewClick(object sender, EventArgs e)
        {
            log.Trace();
            WindowsCertificateProperties.ShowProperties(serverData.Certificate);
        }

        private void InitializeComponent()
        {
            SuspendLayout();

            var label = new Label
            {
                Text = "The certificate of " + serverData.Name + " (" + serverData.Hostname + ":" + serverData.Port
                    + ") is not trusted:\n" + serverData.Certificate.Subject + "\n\nAccept it for this session?",
                Location = new Point(12, 12),
                Size = new Size(390, 70)
            };
            var buttonView = new Button { Text = "View Certificate", Location = new Point(12, 92), Size = new Size(110, 23) };
            buttonView.Click += OnButtonViewClick;
            var buttonAccept = new Button { Text = "Accept", Location = new Point(246, 92), Size = new Size(75, 23), DialogResult = DialogResult.OK };
            var buttonCancel = new Button { Text = "Cancel", Location = new Point(327, 92), Size = new Size(75, 23), DialogResult = DialogResult.Cancel };
            Controls.Add(label);
            Controls.Add(buttonView);
            Controls.Add(buttonAccept);
            Controls.Add(buttonCancel);
            CancelButton = buttonCancel;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(414, 127);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "CertificateWarningDialog";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Untrusted Certificate";

            ResumeLayout(false);
        }
    }
}
