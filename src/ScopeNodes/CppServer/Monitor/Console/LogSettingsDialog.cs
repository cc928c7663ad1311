/*
 * A modal dialog that edits the per-level log colors and the log4net layout pattern stored in a
 * ServerData object. The constructor loads the current colors and pattern into the controls and
 * links each color swatch to its RGB label through the swatch's Tag. Clicking a swatch or editing
 * the pattern changes only the controls, and the pattern is previewed live against a fixed sample
 * event. Values are copied back into ServerData only when OK is pressed, so Cancel leaves it
 * untouched.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using log4net.Core;
using log4net.Layout;
using log4net.Util;
using Newtonsoft.Json;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Monitor.Console
{
	internal class LogSettingsDialog : System.Windows.Forms.Form
	{
        private static readonly ILog log = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        private System.ComponentModel.IContainer components;
        private GroupBox groupBoxPattern;
        private Label labelExample;
        private TextBox textBoxPattern;
        private Label labelPattern;
        private GroupBox groupBoxColors;
        private Label labelExampleValue;
        private Button buttonCancel;
        private Button buttonOk;
        private SplitContainer splitContainerColors;
        private ColorDialog colorDialog;
        private Label labelTrace;
        private Label labelDebug;
        private Label labelInfo;
        private Label labelWarn;
        private Label labelError;
        private Label labelFatal;
        private Label labelTraceColor;
        private Label labelDebugColor;
        private Label labelInfoColor;
        private Label labelWarnColor;
        private Label labelErrorColor;
        private Label labelFatalColor;
        private Label labelTraceNums;
        private Label labelDebugNums;
        private Label labelInfoNums;
        private Label labelWarnNums;
        private Label labelErrorNums;
        private Label labelFatalNums;

        /// <summary>
        /// Shared with the caller, which sees the edited values afterwards; it is written only in
        /// buttonOk_Click.
        /// </summary>
        private ServerData serverData;

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LogSettingsDialog));
			this.groupBoxPattern = new System.Windows.Forms.GroupBox();
			this.labelExampleValue = new System.Windows.Forms.Label();
			this.labelExample = new System.Windows.Forms.Label();
			this.textBoxPattern = new System.Windows.Forms.TextBox();
			this.labelPattern = new System.Windows.Forms.Label();
			this.groupBoxColors = new System.Windows.Forms.GroupBox();
			this.splitContainerColors = new System.Windows.Forms.SplitContainer();
			this.labelTrace = new System.Windows.Forms.Label();
			this.labelDebug = new System.Windows.Forms.Label();
			this.labelInfo = new System.Windows.Forms.Label();
			this.labelWarn = new System.Windows.Forms.Label();
			this.labelError = new System.Windows.Forms.Label();
			this.labelFatal = new System.Windows.Forms.Label();
			this.labelTraceNums = new System.Windows.Forms.Label();
			this.labelDebugNums = new System.Windows.Forms.Label();
			this.labelInfoNums = new System.Windows.Forms.Label();
			this.labelWarnNums = new System.Windows.Forms.Label();
			this.labelErrorNums = new System.Windows.Forms.Label();
			this.labelFatalNums = new System.Windows.Forms.Label();
			this.labelTraceColor = new System.Windows.Forms.Label();
			this.labelDebugColor = new System.Windows.Forms.Label();
			this.labelInfoColor = new System.Windows.Forms.Label();
			this.labelWarnColor = new System.Windows.Forms.Label();
			this.labelErrorColor = new System.Windows.Forms.Label();
			this.labelFatalColor = new System.Windows.Forms.Label();
			this.buttonCancel = new System.Windows.Forms.Button();
			this.buttonOk = new System.Windows.Forms.Button();
			this.colorDialog = new System.Windows.Forms.ColorDialog();
			this.groupBoxPattern.SuspendLayout();
			this.groupBoxColors.SuspendLayout();
			this.splitContainerColors.Panel1.SuspendLayout();
			this.splitContainerColors.Panel2.SuspendLayout();
			this.splitContainerColors.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxPattern
			// 
			this.groupBoxPattern.Controls.Add(this.labelExampleValue);
			this.groupBoxPattern.Controls.Add(this.labelExample);
			this.groupBoxPattern.Controls.Add(this.textBoxPattern);
			this.groupBoxPattern.Controls.Add(this.labelPattern);
			this.groupBoxPattern.Location = new System.Drawing.Point(12, 184);
			this.groupBoxPattern.Name = "groupBoxPattern";
			this.groupBoxPattern.Size = new System.Drawing.Size(514, 96);
			this.groupBoxPattern.TabIndex = 0;
			this.groupBoxPattern.TabStop = false;
			// 
			// labelExampleValue
			// 
			this.labelExampleValue.Location = new System.Drawing.Point(62, 36);
			this.labelExampleValue.Name = "labelExampleValue";
			this.labelExampleValue.Size = new System.Drawing.Size(446, 57);
			this.labelExampleValue.TabIndex = 3;
			this.labelExampleValue.Text = "<Example>";
			// 
			// labelExample
			// 
			this.labelExample.AutoSize = true;
			this.labelExample.Location = new System.Drawing.Point(6, 36);
			this.labelExample.Name = "labelExample";
			this.labelExample.Size = new System.Drawing.Size(50, 13);
			this.labelExample.TabIndex = 2;
			this.labelExample.Text = "Example:";
			// 
			// textBoxPattern
			// 
			this.textBoxPattern.Location = new System.Drawing.Point(65, 13);
			this.textBoxPattern.Name = "textBoxPattern";
			this.textBoxPattern.Size = new System.Drawing.Size(443, 20);
			this.textBoxPattern.TabIndex = 1;
			this.textBoxPattern.TextChanged += new System.EventHandler(this.textBoxPattern_TextChanged);
			// 
			// labelPattern
			// 
			this.labelPattern.AutoSize = true;
			this.labelPattern.Location = new System.Drawing.Point(6, 16);
			this.labelPattern.Name = "labelPattern";
			this.labelPattern.Size = new System.Drawing.Size(44, 13);
			this.labelPattern.TabIndex = 0;
			this.labelPattern.Text = "Pattern:";
			// 
			// groupBoxColors
			// 
			this.groupBoxColors.Controls.Add(this.splitContainerColors);
			this.groupBoxColors.Location = new System.Drawing.Point(12, 12);
			this.groupBoxColors.Name = "groupBoxColors";
			this.groupBoxColors.Size = new System.Drawing.Size(517, 169);
			this.groupBoxColors.TabIndex = 1;
			this.groupBoxColors.TabStop = false;
			this.groupBoxColors.Text = "Colors";
			// 
			// splitContainerColors
			// 
			this.splitContainerColors.Dock = System.Windows.Forms.DockStyle.Fill;
			this.splitContainerColors.Location = new System.Drawing.Point(3, 16);
			this.splitContainerColors.Name = "splitContainerColors";
			// 
			// splitContainerColors.Panel1
			// 
			this.splitContainerColors.Panel1.Controls.Add(this.labelTrace);
			this.splitContainerColors.Panel1.Controls.Add(this.labelDebug);
			this.splitContainerColors.Panel1.Controls.Add(this.labelInfo);
			this.splitContainerColors.Panel1.Controls.Add(this.labelWarn);
			this.splitContainerColors.Panel1.Controls.Add(this.labelError);
			this.splitContainerColors.Panel1.Controls.Add(this.labelFatal);
			// 
			// splitContainerColors.Panel2
			// 
			this.splitContainerColors.Panel2.Controls.Add(this.labelTraceNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelDebugNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelInfoNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelWarnNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelErrorNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelFatalNums);
			this.splitContainerColors.Panel2.Controls.Add(this.labelTraceColor);
			this.splitContainerColors.Panel2.Controls.Add(this.labelDebugColor);
			this.splitContainerColors.Panel2.Controls.Add(this.labelInfoColor);
			this.splitContainerColors.Panel2.Controls.Add(this.labelWarnColor);
			this.splitContainerColors.Panel2.Controls.Add(this.labelErrorColor);
			this.splitContainerColors.Panel2.Controls.Add(this.labelFatalColor);
			this.splitContainerColors.Size = new System.Drawing.Size(511, 150);
			this.splitContainerColors.SplitterDistance = 56;
			this.splitContainerColors.TabIndex = 0;
			// 
			// labelTrace
			// 
			this.labelTrace.AutoSize = true;
			this.labelTrace.Location = new System.Drawing.Point(3, 130);
			this.labelTrace.Name = "labelTrace";
			this.labelTrace.Size = new System.Drawing.Size(46, 13);
			this.labelTrace.TabIndex = 10;
			this.labelTrace.Text = "TRACE:";
			// 
			// labelDebug
			// 
			this.labelDebug.AutoSize = true;
			this.labelDebug.Location = new System.Drawing.Point(3, 104);
			this.labelDebug.Name = "labelDebug";
			this.labelDebug.Size = new System.Drawing.Size(48, 13);
			this.labelDebug.TabIndex = 8;
			this.labelDebug.Text = "DEBUG:";
			// 
			// labelInfo
			// 
			this.labelInfo.AutoSize = true;
			this.labelInfo.Location = new System.Drawing.Point(3, 78);
			this.labelInfo.Name = "labelInfo";
			this.labelInfo.Size = new System.Drawing.Size(35, 13);
			this.labelInfo.TabIndex = 6;
			this.labelInfo.Text = "INFO:";
			// 
			// labelWarn
			// 
			this.labelWarn.AutoSize = true;
			this.labelWarn.Location = new System.Drawing.Point(4, 52);
			this.labelWarn.Name = "labelWarn";
			this.labelWarn.Size = new System.Drawing.Size(44, 13);
			this.labelWarn.TabIndex = 4;
			this.labelWarn.Text = "WARN:";
			// 
			// labelError
			// 
			this.labelError.AutoSize = true;
			this.labelError.Location = new System.Drawing.Point(3, 26);
			this.labelError.Name = "labelError";
			this.labelError.Size = new System.Drawing.Size(49, 13);
			this.labelError.TabIndex = 2;
			this.labelError.Text = "ERROR:";
			// 
			// labelFatal
			// 
			this.labelFatal.AutoSize = true;
			this.labelFatal.Location = new System.Drawing.Point(3, 0);
			this.labelFatal.Name = "labelFatal";
			this.labelFatal.Size = new System.Drawing.Size(43, 13);
			this.labelFatal.TabIndex = 0;
			this.labelFatal.Text = "FATAL:";
			// 
			// labelTraceNums
			// 
			this.labelTraceNums.AutoSize = true;
			this.labelTraceNums.Location = new System.Drawing.Point(26, 130);
			this.labelTraceNums.Name = "labelTraceNums";
			this.labelTraceNums.Size = new System.Drawing.Size(49, 13);
			this.labelTraceNums.TabIndex = 11;
			this.labelTraceNums.Text = "( 0, 0, 0 )";
			// 
			// labelDebugNums
			// 
			this.labelDebugNums.AutoSize = true;
			this.labelDebugNums.Location = new System.Drawing.Point(26, 104);
			this.labelDebugNums.Name = "labelDebugNums";
			this.labelDebugNums.Size = new System.Drawing.Size(49, 13);
			this.labelDebugNums.TabIndex = 10;
			this.labelDebugNums.Text = "( 0, 0, 0 )";
			// 
			// labelInfoNums
			// 
			this.labelInfoNums.AutoSize = true;
			this.labelInfoNums.Location = new System.Drawing.Point(26, 78);
			this.labelInfoNums.Name = "labelInfoNums";
			this.labelInfoNums.Size = new System.Drawing.Size(49, 13);
			this.labelInfoNums.TabIndex = 9;
			this.labelInfoNums.Text = "( 0, 0, 0 )";
			// 
			// labelWarnNums
			// 
			this.labelWarnNums.AutoSize = true;
			this.labelWarnNums.Location = new System.Drawing.Point(26, 52);
			this.labelWarnNums.Name = "labelWarnNums";
			this.labelWarnNums.Size = new System.Drawing.Size(49, 13);
			this.labelWarnNums.TabIndex = 8;
			this.labelWarnNums.Text = "( 0, 0, 0 )";
			// 
			// labelErrorNums
			// 
			this.labelErrorNums.AutoSize = true;
			this.labelErrorNums.Location = new System.Drawing.Point(26, 27);
			this.labelErrorNums.Name = "labelErrorNums";
			this.labelErrorNums.Size = new System.Drawing.Size(49, 13);
			this.labelErrorNums.TabIndex = 7;
			this.labelErrorNums.Text = "( 0, 0, 0 )";
			// 
			// labelFatalNums
			// 
			this.labelFatalNums.AutoSize = true;
			this.labelFatalNums.Location = new System.Drawing.Point(26, 1);
			this.labelFatalNums.Name = "labelFatalNums";
			this.labelFatalNums.Size = new System.Drawing.Size(49, 13);
			this.labelFatalNums.TabIndex = 6;
			this.labelFatalNums.Text = "( 0, 0, 0 )";
			// 
			// labelTraceColor
			// 
			this.labelTraceColor.BackColor = System.Drawing.Color.Black;
			this.labelTraceColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelTraceColor.Location = new System.Drawing.Point(3, 130);
			this.labelTraceColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelTraceColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelTraceColor.Name = "labelTraceColor";
			this.labelTraceColor.Size = new System.Drawing.Size(17, 17);
			this.labelTraceColor.TabIndex = 5;
			this.labelTraceColor.Tag = "labelTraceNums";
			this.labelTraceColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// labelDebugColor
			// 
			this.labelDebugColor.BackColor = System.Drawing.Color.Lime;
			this.labelDebugColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelDebugColor.Location = new System.Drawing.Point(3, 104);
			this.labelDebugColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelDebugColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelDebugColor.Name = "labelDebugColor";
			this.labelDebugColor.Size = new System.Drawing.Size(17, 17);
			this.labelDebugColor.TabIndex = 4;
			this.labelDebugColor.Tag = "labelDebugNums";
			this.labelDebugColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// labelInfoColor
			// 
			this.labelInfoColor.BackColor = System.Drawing.Color.Blue;
			this.labelInfoColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelInfoColor.Location = new System.Drawing.Point(3, 78);
			this.labelInfoColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelInfoColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelInfoColor.Name = "labelInfoColor";
			this.labelInfoColor.Size = new System.Drawing.Size(17, 17);
			this.labelInfoColor.TabIndex = 3;
			this.labelInfoColor.Tag = "labelInfoNums";
			this.labelInfoColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// labelWarnColor
			// 
			this.labelWarnColor.BackColor = System.Drawing.Color.Purple;
			this.labelWarnColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelWarnColor.Location = new System.Drawing.Point(3, 52);
			this.labelWarnColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelWarnColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelWarnColor.Name = "labelWarnColor";
			this.labelWarnColor.Size = new System.Drawing.Size(17, 17);
			this.labelWarnColor.TabIndex = 2;
			this.labelWarnColor.Tag = "labelWarnNums";
			this.labelWarnColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// labelErrorColor
			// 
			this.labelErrorColor.BackColor = System.Drawing.Color.Red;
			this.labelErrorColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelErrorColor.Location = new System.Drawing.Point(3, 26);
			this.labelErrorColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelErrorColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelErrorColor.Name = "labelErrorColor";
			this.labelErrorColor.Size = new System.Drawing.Size(17, 17);
			this.labelErrorColor.TabIndex = 1;
			this.labelErrorColor.Tag = "labelErrorNums";
			this.labelErrorColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// labelFatalColor
			// 
			this.labelFatalColor.BackColor = System.Drawing.Color.Red;
			this.labelFatalColor.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.labelFatalColor.Location = new System.Drawing.Point(3, 0);
			this.labelFatalColor.MaximumSize = new System.Drawing.Size(17, 17);
			this.labelFatalColor.MinimumSize = new System.Drawing.Size(17, 17);
			this.labelFatalColor.Name = "labelFatalColor";
			this.labelFatalColor.Size = new System.Drawing.Size(17, 17);
			this.labelFatalColor.TabIndex = 0;
			this.labelFatalColor.Tag = "labelFatalNums";
			this.labelFatalColor.Click += new System.EventHandler(this.labelColor_Click);
			// 
			// buttonCancel
			// 
			this.buttonCancel.Location = new System.Drawing.Point(451, 286);
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Size = new System.Drawing.Size(75, 23);
			this.buttonCancel.TabIndex = 3;
			this.buttonCancel.Text = "Cancel";
			this.buttonCancel.UseVisualStyleBackColor = true;
			this.buttonCancel.Click += new System.EventHandler(this.buttonCancel_Click);
			// 
			// buttonOk
			// 
			this.buttonOk.Location = new System.Drawing.Point(370, 286);
			this.buttonOk.Name = "buttonOk";
			this.buttonOk.Size = new System.Drawing.Size(75, 23);
			this.buttonOk.TabIndex = 2;
			this.buttonOk.Text = "OK";
			this.buttonOk.UseVisualStyleBackColor = true;
			this.buttonOk.Click += new System.EventHandler(this.buttonOk_Click);
			// 
			// colorDialog
			// 
			this.colorDialog.SolidColorOnly = true;
			// 
			// LogSettingsDialog
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(541, 321);
			this.Controls.Add(this.buttonOk);
			this.Controls.Add(this.buttonCancel);
			this.Controls.Add(this.groupBoxColors);
			this.Controls.Add(this.groupBoxPattern);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "LogSettingsDialog";
			this.Text = "Log Settings";
			this.groupBoxPattern.ResumeLayout(false);
			this.groupBoxPattern.PerformLayout();
			this.groupBoxColors.ResumeLayout(false);
			this.splitContainerColors.Panel1.ResumeLayout(false);
			this.splitContainerColors.Panel1.PerformLayout();
			this.splitContainerColors.Panel2.ResumeLayout(false);
			this.splitContainerColors.Panel2.PerformLayout();
			this.splitContainerColors.ResumeLayout(false);
			this.ResumeLayout(false);

		}
        public LogSettingsDialog(ServerData serverData)
        {
            log.Trace();
            this.serverData = serverData;
            // This must run before the assignments below, because it creates the controls they
            // fill.
            InitializeComponent();
            // log colors
            labelFatalColor.BackColor = serverData.LogColors.Fatal;
            labelErrorColor.BackColor = serverData.LogColors.Error;
            labelWarnColor.BackColor = serverData.LogColors.Warn;
            labelInfoColor.BackColor = serverData.LogColors.Info;
            labelDebugColor.BackColor = serverData.LogColors.Debug;
            labelTraceColor.BackColor = serverData.LogColors.Trace;
            // RGB values next to the color
            labelFatalNums.Text = MakeRgbString( labelFatalColor.BackColor );
            labelErrorNums.Text = MakeRgbString( labelErrorColor.BackColor );
            labelWarnNums.Text = MakeRgbString( labelWarnColor.BackColor );
            labelInfoNums.Text = MakeRgbString( labelInfoColor.BackColor );
            labelDebugNums.Text = MakeRgbString( labelDebugColor.BackColor );
            labelTraceNums.Text = MakeRgbString( labelTraceColor.BackColor );
            // The designer sets each Tag to a string naming the RGB label. Here it is replaced
            // with the label object itself, because labelColor_Click reads Tag as a Label and
            // would get null from a string.
            labelFatalColor.Tag = labelFatalNums;
            labelErrorColor.Tag = labelErrorNums;
            labelWarnColor.Tag = labelWarnNums;
            labelInfoColor.Tag = labelInfoNums;
            labelDebugColor.Tag = labelDebugNums;
            labelTraceColor.Tag = labelTraceNums;
            // log pattern
            textBoxPattern.Text = serverData.LogPattern;
            // example with pattern
            labelExampleValue.Text = ApplyPattern(textBoxPattern.Text);
        }
        /// <summary>
        /// The alpha channel is ignored; for example, Color.Red gives "(255, 0, 0)".
        /// </summary>
        private string MakeRgbString(Color color)
        {
            return "(" + color.R.ToString() + ", " + color.G.ToString() + ", " + color.B.ToString() + ")";
        }

        /// <summary>
        /// This formats one fixed sample event at Debug level, so every pattern converter has
        /// something to show. The NDC and Session entries let property lookups in the pattern
        /// resolve, and the timestamp is the current time, so the preview changes from call to
        /// call.
        /// </summary>
        private string ApplyPattern(string pattern)
        {
            log.Trace();
            PatternLayout patternLayout = new PatternLayout( pattern );
            LoggingEventData eventData = new LoggingEventData();
            eventData.LoggerName = "jalretec.example";
            eventData.Level = Level.Debug;
            eventData.ThreadName = "thread-1";
            eventData.TimeStamp = DateTime.Now;
            eventData.Message = "Example messasge";
            eventData.Identity = "JalreTec GUI Engine";
            eventData.LocationInfo = new LocationInfo("GF_Foo", "GF_Foo::bar", "source.cpp", "42");
            eventData.Properties = new PropertiesDictionary();
            eventData.Properties["NDC"] = "ndc example";
            eventData.Properties["Session"] = "0";
            return patternLayout.Format( new LoggingEvent( eventData ) );
        }

        /// <summary>
        /// Only this handler writes back to serverData. Setting DialogResult closes the modal form
        /// and tells the caller the edits were accepted.
        /// </summary>
        private void buttonOk_Click(object sender, EventArgs e)
        {
            log.Trace();
            // save data
            serverData.LogColors.Fatal = labelFatalColor.BackColor;
            serverData.LogColors.Error = labelErrorColor.BackColor;
            serverData.LogColors.Warn = labelWarnColor.BackColor;
            serverData.LogColors.Info = labelInfoColor.BackColor;
            serverData.LogColors.Debug = labelDebugColor.BackColor;
            serverData.LogColors.Trace = labelTraceColor.BackColor;
            serverData.LogPattern = textBoxPattern.Text;
            // dialog result
            this.DialogResult = DialogResult.OK;
        }

        private void buttonCancel_Click(object sender, EventArgs e)
        {
            log.Trace();
            // Any swatch or pattern edits stay in the controls only and are dropped with the form.
            this.DialogResult = DialogResult.Cancel;
        }

        private void labelColor_Click(object sender, EventArgs e)
        {
            log.Trace();
            // One handler serves all six swatches. The dialog opens on the swatch's current color,
            // and if the user cancels, neither the swatch nor its RGB label changes.
            Label label = sender as Label;
            colorDialog.Color = label.BackColor;
            if( colorDialog.ShowDialog() == DialogResult.OK )
            {
                Label labelRgb = label.Tag as Label;
                label.BackColor = colorDialog.Color;
                labelRgb.Text = MakeRgbString( label.BackColor );
            }
        }

        private void textBoxPattern_TextChanged(object sender, EventArgs e)
        {
            // This runs on every keystroke, so a new PatternLayout is built and the sample event
            // is re-formatted for each change.
            labelExampleValue.Text = ApplyPattern( textBoxPattern.Text );
        }
    }
}
