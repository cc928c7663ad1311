/*
 * Hosts a multiline, monospaced TextBox that fills the control and does not wrap lines, and
 * exposes its text and its modified flag so that an owner can load text, let the user edit it, and
 * then tell whether it changed.
 */
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CommonControls
{
    /// <summary>
    /// An editor for one text file of the server.
    /// </summary>
    internal class TextViewControl : UserControl
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private readonly TextBox textBox;

        public TextViewControl()
        {
            // AcceptsReturn and AcceptsTab keep Enter and Tab in the text, instead of letting the
            // form use them for its default button or to move focus.
            textBox = new TextBox
            {
                Dock = DockStyle.Fill,
                Multiline = true,
                ScrollBars = ScrollBars.Both,
                WordWrap = false,
                AcceptsReturn = true,
                AcceptsTab = true,
                Font = new Font(FontFamily.GenericMonospace, 9F)
            };
            Controls.Add(textBox);
        }

        public string TextContent
        {
            get { return textBox.Text; }
            set { textBox.Text = value; }
        }

        /// <summary>
        /// The user edited the text since it was loaded or saved.
        /// </summary>
        public bool Modified
        {
            get { return textBox.Modified; }
            // The owner clears this itself after loading or saving, so that later edits show up as
            // a change.
            set { textBox.Modified = value; }
        }

        public void Clear()
        {
            log.Trace();
            textBox.Clear();
        }
    }
}
