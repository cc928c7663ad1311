/*
 * Shows a dialog where the user can reorder or remove the server nodes under a root scope node.
 * OnShown fills the list view from the root node's ServerScopeNode children. Each item keeps its
 * ServerData in Tag and gets an icon by server type. The Move Up, Move Down and Remove buttons
 * change the list items in place. OK copies the Tags into ResultList in the order shown and sets
 * DialogResult, so callers should read ResultList only after an OK result.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using log4net;
using Welravo.JalreTec.ManagementConsole.ScopeNodes.CppServer.Server;

namespace Welravo.JalreTec.ManagementConsole.ScopeNodes.Root
{
    internal class EditServerListDialog : Form
    {
        /// <summary>
        /// Source of the list items; its non-server children are skipped when filling the list.
        /// </summary>
        private RootScopeNode rootNode;
        private List<ServerData> serverList;

        private IContainer components;
        private SplitContainer splitContainer;
        private ListView listViewServers;
        private Button buttonRemove;
        private Button buttonDown;
        private Button buttonUp;
        private ImageList imageEngineLogos;
        private Button buttonCancel;
        private Button buttonOk;

        private static readonly ILog log = LogManager.GetLogger
        (MethodBase.GetCurrentMethod().DeclaringType);

        public EditServerListDialog(RootScopeNode rootNode, List<ServerData> serverList)
        {
            log.Trace();

            InitializeComponent();

            this.rootNode = rootNode;
            this.serverList = serverList;
        }

        /// <summary>
        /// Set only by the OK handler, as a new list each time; Cancel leaves it unchanged.
        /// </summary>
        public List<ServerData> ResultList { get; set; }

        protected override void OnShown(EventArgs e)
        {
            log.Trace();

            listViewServers.Clear();
            foreach (var child in rootNode.Children)
            {
                var serverNode = child as ServerScopeNode;
                if (serverNode != null)
                {
                    var item = new ListViewItem();
                    item.Name = item.Text = serverNode.ServerData.Name;
                    item.Tag = serverNode.ServerData;
                    // Maps the server type to an index in imageEngineLogos; for example
                    // SERVER_GATEWAY becomes 2, the "integration" image. Any unlisted type falls
                    // back to 0, the terminal image.
                    switch (serverNode.ServerType.ImageId)
                    {
                        case (int)ImageType.SERVER_GUI: item.StateImageIndex = 1; break;
                        case (int)ImageType.SERVER_GATEWAY: item.StateImageIndex = 2; break;
                        case (int)ImageType.SERVER_MOBILE: item.StateImageIndex = 3; break;
                        case (int)ImageType.SERVER_WEBUI: item.StateImageIndex = 4; break;
                        default: item.StateImageIndex = 0; break;
                    }
                    listViewServers.Items.Add(item);
                }
            }
        }

        private void OnButtonOkClick(object sender, EventArgs e)
        {
            log.Trace();

            // The list view's item order is the user's chosen order, so the Tags are copied in
            // that sequence.
            ResultList = new List<ServerData>();

            foreach (ListViewItem item in listViewServers.Items)
            {
                ResultList.Add((ServerData) item.Tag);
            }

            DialogResult = DialogResult.OK;
        }

        private void OnButtonCancelClick(object sender, EventArgs e)
        {
            log.Trace();
            DialogResult = DialogResult.Cancel;
        }

        private void OnButtonRemoveClick(object sender, EventArgs e)
        {
            log.Trace();

            if (listViewServers.SelectedItems.Count < 1)
            {
                return;
            }

            // Removing an item shrinks SelectedItems, so the loop keeps taking index 0 rather than
            // enumerating the collection it changes.
            while (listViewServers.SelectedItems.Count > 0)
            {
                listViewServers.SelectedItems[0].Remove();
            }

            listViewServers.Focus();
        }

        private void OnButtonUpClick(object sender, EventArgs e)
        {
            log.Trace();

            if (listViewServers.SelectedItems.Count < 1)
            {
                return;
            }

            // Selected items are handled top-down, so a block moves up as a whole; for example
            // selected indices 2 and 3 become 1 and 2.
            foreach (ListViewItem selectedItem in listViewServers.SelectedItems)
            {
                var itemIndex = selectedItem.Index;
                // Once the topmost selected item is at index 0, nothing moves, which keeps the
                // selected items in their relative order.
                if (itemIndex < 1)
                {
                    break;
                }
                selectedItem.Remove();
                listViewServers.Items.Insert(itemIndex - 1, selectedItem);
            }

            listViewServers.Focus();
        }

        private void OnButtonDownClick(object sender, EventArgs e)
        {
            log.Trace();

            if (listViewServers.SelectedItems.Count < 1)
            {
                return;
            }

            // Walks the selection bottom-up, mirroring Move Up; for example with 7 items, selected
            // indices 4 and 5 become 5 and 6.
            for (var i = listViewServers.SelectedItems.Count; i > 0; i--)
            {
                var selectedItem = listViewServers.SelectedItems[i - 1];
                var itemIndex = selectedItem.Index;
                // Stops when an item already sits at the last index, Items.Count - 1.
                if (itemIndex >= listViewServers.Items.Count - 1)
                {
                    break;
                }
                selectedItem.Remove();
                listViewServers.Items.Insert(itemIndex + 1, selectedItem);
            }

            listViewServers.Focus();
        }

        protected override void Dispose(bool disposing)
        {
            // components owns imageEngineLogos, so disposing it releases the image list as well.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            components = new Container();
            var resources = new ComponentResourceManager(typeof(EditServerListDialog));
            splitContainer = new SplitContainer();
            listViewServers = new ListView();
            imageEngineLogos = new ImageList(components);
            buttonCancel = new Button();
            buttonOk = new Button();
            buttonRemove = new Button();
            buttonDown = new Button();
            buttonUp = new Button();
            splitContainer.Panel1.SuspendLayout();
            splitContainer.Panel2.SuspendLayout();
            splitContainer.SuspendLayout();
            SuspendLayout();

            splitContainer.Dock = DockStyle.Fill;
            splitContainer.FixedPanel = FixedPanel.Panel2;
            splitContainer.IsSplitterFixed = true;
            splitContainer.Location = new Point(0, 0);
            splitContainer.Name = "splitContainer";
            splitContainer.Panel1.Controls.Add(listViewServers);
            splitContainer.Panel2.Controls.Add(buttonCancel);
            splitContainer.Panel2.Controls.Add(buttonOk);
            splitContainer.Panel2.Controls.Add(buttonRemove);
            splitContainer.Panel2.Controls.Add(buttonDown);
            splitContainer.Panel2.Controls.Add(buttonUp);
            splitContainer.Size = new Size(280, 330);
            splitContainer.SplitterDistance = 192;
            splitContainer.TabIndex = 0;

            listViewServers.Alignment = ListViewAlignment.Left;
            listViewServers.Dock = DockStyle.Fill;
            listViewServers.Location = new Point(0, 0);
            listViewServers.Name = "listViewServers";
            listViewServers.Size = new Size(192, 330);
            listViewServers.StateImageList = imageEngineLogos;
            listViewServers.TabIndex = 0;
            listViewServers.UseCompatibleStateImageBehavior = false;
            listViewServers.View = View.List;

            imageEngineLogos.ImageStream = (ImageListStreamer) resources.GetObject("imageEngineLogos.ImageStream");
            imageEngineLogos.TransparentColor = Color.Transparent;
            imageEngineLogos.Images.SetKeyName(0, "terminal-16x16.png");
            imageEngineLogos.Images.SetKeyName(1, "gui-16x16.png");
            imageEngineLogos.Images.SetKeyName(2, "integration-16x16.png");
            imageEngineLogos.Images.SetKeyName(3, "mobile-16x16.png");
            imageEngineLogos.Images.SetKeyName(4, "webui-16x16.png");

            buttonCancel.Location = new Point(3, 32);
            buttonCancel.Name = "buttonCancel";
            buttonCancel.Size = new Size(75, 23);
            buttonCancel.TabIndex = 4;
            buttonCancel.Text = "Cancel";
            buttonCancel.UseVisualStyleBackColor = true;
            buttonCancel.Click += OnButtonCancelClick;

            buttonOk.Location = new Point(3, 3);
            buttonOk.Name = "buttonOk";
            buttonOk.Size = new Size(75, 23);
            buttonOk.TabIndex = 3;
            buttonOk.Text = "OK";
            buttonOk.UseVisualStyleBackColor = true;
            buttonOk.Click += OnButtonOkClick;

            buttonRemove.Location = new Point(3, 130);
            buttonRemove.Name = "buttonRemove";
            buttonRemove.Size = new Size(75, 23);
            buttonRemove.TabIndex = 2;
            buttonRemove.Text = "Remove";
            buttonRemove.UseVisualStyleBackColor = true;
            buttonRemove.Click += OnButtonRemoveClick;

            buttonDown.Location = new Point(3, 101);
            buttonDown.Name = "buttonDown";
            buttonDown.Size = new Size(75, 23);
            buttonDown.TabIndex = 1;
            buttonDown.Text = "Move Down";
            buttonDown.UseVisualStyleBackColor = true;
            buttonDown.Click += OnButtonDownClick;

            buttonUp.Location = new Point(3, 72);
            buttonUp.Name = "buttonUp";
            buttonUp.Size = new Size(75, 23);
            buttonUp.TabIndex = 0;
            buttonUp.Text = "Move Up";
            buttonUp.UseVisualStyleBackColor = true;
            buttonUp.Click += OnButtonUpClick;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = AutoScaleMode.Font;
            ClientSize = new Size(280, 330);
            Controls.Add(splitContainer);
            FormBorderStyle = FormBorderStyle.SizableToolWindow;
            Icon = (Icon) resources.GetObject("$this.Icon");
            MinimumSize = new Size(280, 330);
            Name = "EditServerListDialog";
            ShowInTaskbar = false;
            Text = "Edit Server List";
            TopMost = true;

            splitContainer.Panel1.ResumeLayout(false);
            splitContainer.Panel2.ResumeLayout(false);
            splitContainer.ResumeLayout(false);
            ResumeLayout(false);
        }
    }
}
