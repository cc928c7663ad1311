// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// The stand-in's console window: scope tree on the left, actions strip and result view on the right.
    /// </summary>
    internal sealed class MainForm : Form
    {
        internal const string ProductTitle = "Management Console (stand-in)";
        private const string FileFilter = "Console files (*.msc)|*.msc|All files (*.*)|*.*";

        private readonly TreeView treeView;
        private readonly FlowLayoutPanel actionsPanel;
        private readonly Panel viewPanel;
        private readonly ToolStripStatusLabel statusLabel;
        private readonly ToolTip toolTip;

        private readonly Dictionary<ScopeNode, TreeNode> treeNodes = new Dictionary<ScopeNode, TreeNode>();
        private readonly Dictionary<ScopeNode, View> views = new Dictionary<ScopeNode, View>();
        private readonly Dictionary<ScopeNode, int> viewChoices = new Dictionary<ScopeNode, int>();
        private readonly Dictionary<View, ListView> listViews = new Dictionary<View, ListView>();

        private SnapInBase snapIn;
        private Type snapInType;
        private string fileName;
        private ScopeNode currentNode;
        private View currentView;
        private ImageList smallImageList;
        private bool actionsRebuildPending;

        public MainForm()
        {
            Size = new Size(1000, 650);
            StartPosition = FormStartPosition.CenterScreen;
            toolTip = new ToolTip();

            MenuStrip menu = new MenuStrip();
            ToolStripMenuItem fileMenu = new ToolStripMenuItem("&File");
            fileMenu.DropDownItems.Add(MenuItem("&New", Keys.Control | Keys.N, OnNew));
            fileMenu.DropDownItems.Add(MenuItem("&Open...", Keys.Control | Keys.O, OnOpen));
            fileMenu.DropDownItems.Add(MenuItem("&Save", Keys.Control | Keys.S, OnSave));
            fileMenu.DropDownItems.Add(MenuItem("Save &As...", Keys.None, OnSaveAs));
            fileMenu.DropDownItems.Add(new ToolStripSeparator());
            fileMenu.DropDownItems.Add(MenuItem("E&xit", Keys.None, OnExit));
            menu.Items.Add(fileMenu);
            MainMenuStrip = menu;

            StatusStrip status = new StatusStrip();
            statusLabel = new ToolStripStatusLabel();
            status.Items.Add(statusLabel);

            treeView = new TreeView();
            treeView.Dock = DockStyle.Fill;
            treeView.HideSelection = false;
            treeView.BeforeExpand += OnBeforeExpand;
            treeView.AfterSelect += OnAfterSelect;

            viewPanel = new Panel();
            viewPanel.Dock = DockStyle.Fill;

            // Actions appear as a wrapping row of buttons above the result view here, unlike MMC,
            // which lists them in a separate actions pane at the right of the window.
            actionsPanel = new FlowLayoutPanel();
            actionsPanel.Dock = DockStyle.Top;
            actionsPanel.AutoSize = true;
            actionsPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            actionsPanel.WrapContents = true;
            actionsPanel.Padding = new Padding(2);

            SplitContainer split = new SplitContainer();
            split.Dock = DockStyle.Fill;
            split.Panel1.Controls.Add(treeView);
            split.Panel2.Controls.Add(viewPanel);
            split.Panel2.Controls.Add(actionsPanel);

            Controls.Add(split);
            Controls.Add(status);
            Controls.Add(menu);
            split.SplitterDistance = 260;

            SnapInHost.StatusText = ShowStatus;
            UpdateTitle();
        }

        /// <summary>Shows an error the way the console reports it, and logs it to standard error.</summary>
        internal static void ShowError(IWin32Window owner, string title, Exception ex)
        {
            if (ex is TargetInvocationException && ex.InnerException != null)
            {
                ex = ex.InnerException;
            }

            Console.Error.WriteLine(title + ": " + ex);
            MessageBox.Show(owner, ex.Message + Environment.NewLine + Environment.NewLine + "(" + ex.GetType().FullName + ")",
                title, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>Creates and initializes a snap-in, loads its custom data and shows it. False if it could not be created.</summary>
        internal bool LoadSnapIn(Type type, byte[] customData, string consoleFile)
        {
            snapInType = type;
            SnapInBase created = null;
            if (!Guard(() => created = SnapInHost.Create(type)))
            {
                return false;
            }

            if (customData != null)
            {
                Guard(() => SnapInHost.LoadCustomData(created, customData));
            }

            Attach(created, consoleFile);
            return true;
        }

        /// <summary>Opens a console file: its snap-in, with the saved custom data.</summary>
        internal bool OpenConsoleFile(string path)
        {
            byte[] data = null;
            Type type = null;
            bool read = GuardHost(() =>
            {
                string assemblyPath;
                string typeName;
                data = SnapInHost.ReadConsoleFile(path, out assemblyPath, out typeName);
                type = SnapInHost.LoadSnapInType(assemblyPath, typeName);
            });

            return read && LoadSnapIn(type, data, Path.GetFullPath(path));
        }

        protected override void OnFormClosing(FormClosingEventArgs e)
        {
            base.OnFormClosing(e);
            if (e.Cancel)
            {
                return;
            }

            if (!ConfirmSave())
            {
                e.Cancel = true;
                return;
            }

            ShutdownSnapIn();
        }

        private static ToolStripMenuItem MenuItem(string text, Keys keys, EventHandler handler)
        {
            ToolStripMenuItem item = new ToolStripMenuItem(text, null, handler);
            if (keys != Keys.None)
            {
                item.ShortcutKeys = keys;
            }

            return item;
        }

        private bool Guard(System.Action action)
        {
            return Run(action, "Snap-in error");
        }

        private bool GuardHost(System.Action action)
        {
            return Run(action, "Management Console");
        }

        private bool Run(System.Action action, string title)
        {
            try
            {
                action();
                return true;
            }
            catch (Exception ex)
            {
                ShowError(this, title, ex);
                return false;
            }
        }

        private void Attach(SnapInBase newSnapIn, string consoleFile)
        {
            ShutdownSnapIn();
            snapIn = newSnapIn;
            fileName = consoleFile;
            snapIn.NodeChanged += OnNodeChanged;
            snapIn.RootNodeChanged += OnRootNodeChanged;
            snapIn.ModifiedChanged += OnModifiedChanged;
            statusLabel.Text = string.Empty;
            BuildTree();
            UpdateTitle();
        }

        private void ShutdownSnapIn()
        {
            if (snapIn == null)
            {
                return;
            }

            ClearView();
            foreach (View view in views.Values)
            {
                View shutdownView = view;
                Guard(() => shutdownView.DoShutdown(SnapInHost.NewSyncStatus()));
                FormView formView = view as FormView;
                if (formView != null && formView.Control != null)
                {
                    formView.Control.Dispose();
                }
            }

            foreach (ListView listView in listViews.Values)
            {
                listView.Dispose();
            }

            views.Clear();
            listViews.Clear();

            SnapInBase old = snapIn;
            snapIn = null;
            old.NodeChanged -= OnNodeChanged;
            old.RootNodeChanged -= OnRootNodeChanged;
            old.ModifiedChanged -= OnModifiedChanged;
            Guard(() => old.DoShutdown(SnapInHost.NewAsyncStatus()));

            treeView.Nodes.Clear();
            treeNodes.Clear();
            UpdateTitle();
        }

        private void UpdateTitle()
        {
            string name = fileName != null ? Path.GetFileName(fileName) : "Console1";
            string modified = snapIn != null && snapIn.IsModified ? "*" : string.Empty;
            Text = modified + name + " - " + ProductTitle;
        }

        private void ShowStatus(string text)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new System.Action<string>(ShowStatus), text);
                return;
            }

            statusLabel.Text = text;
        }

        // ----- scope tree -----

        private void BuildTree()
        {
            ClearView();
            treeView.BeginUpdate();
            treeView.Nodes.Clear();
            treeNodes.Clear();
            BuildImageList();

            TreeNode rootTreeNode = null;
            if (snapIn != null && snapIn.RootNode != null)
            {
                rootTreeNode = CreateTreeNode(snapIn.RootNode);
                treeView.Nodes.Add(rootTreeNode);
            }

            treeView.EndUpdate();
            if (rootTreeNode != null)
            {
                treeView.SelectedNode = rootTreeNode;
                rootTreeNode.Expand();
            }
        }

        private void BuildImageList()
        {
            ImageList old = smallImageList;
            smallImageList = null;
            if (snapIn != null && snapIn.SmallImages.Count > 0)
            {
                smallImageList = new ImageList();
                smallImageList.ColorDepth = ColorDepth.Depth32Bit;
                smallImageList.ImageSize = new Size(16, 16);
                smallImageList.TransparentColor = snapIn.SmallImages.TransparentColor;
                foreach (Image image in snapIn.SmallImages.Images)
                {
                    smallImageList.Images.Add(image);
                }
            }

            treeView.ImageList = smallImageList;
            if (old != null)
            {
                old.Dispose();
            }
        }

        private static bool NeedsExpandIcon(ScopeNode node)
        {
            return node.Children.Count > 0 || !node.HideExpandIcon;
        }

        private TreeNode CreateTreeNode(ScopeNode node)
        {
            TreeNode treeNode = new TreeNode();
            treeNode.Tag = node;
            treeNodes[node] = treeNode;
            UpdateTreeNodeText(treeNode, node);
            if (node.ExpandCalled)
            {
                foreach (ScopeNode child in node.Children)
                {
                    treeNode.Nodes.Add(CreateTreeNode(child));
                }
            }
            else if (NeedsExpandIcon(node))
            {
                treeNode.Nodes.Add(new TreeNode());
            }

            return treeNode;
        }

        private void ForgetTreeNode(TreeNode treeNode)
        {
            ScopeNode node = treeNode.Tag as ScopeNode;
            if (node != null)
            {
                treeNodes.Remove(node);
            }

            foreach (TreeNode child in treeNode.Nodes)
            {
                ForgetTreeNode(child);
            }
        }

        private void UpdateTreeNodeText(TreeNode treeNode, ScopeNode node)
        {
            treeNode.Text = node.DisplayName ?? string.Empty;
            if (smallImageList != null)
            {
                treeNode.ImageIndex = ImageIndexFor(node.ImageIndex);
                treeNode.SelectedImageIndex = ImageIndexFor(node.SelectedImageIndex);
            }
        }

        private int ImageIndexFor(int index)
        {
            return smallImageList != null && index >= 0 && index < smallImageList.Images.Count ? index : 0;
        }

        /// <summary>Makes the tree node's children match the scope node's children.</summary>
        private void SyncChildren(ScopeNode node)
        {
            TreeNode treeNode;
            if (!treeNodes.TryGetValue(node, out treeNode))
            {
                return;
            }

            treeView.BeginUpdate();
            try
            {
                if (!node.ExpandCalled)
                {
                    bool hasPlaceholder = treeNode.Nodes.Count > 0;
                    if (NeedsExpandIcon(node) && !hasPlaceholder)
                    {
                        treeNode.Nodes.Add(new TreeNode());
                    }
                    else if (!NeedsExpandIcon(node) && hasPlaceholder)
                    {
                        treeNode.Nodes.Clear();
                    }

                    return;
                }

                for (int i = treeNode.Nodes.Count - 1; i >= 0; i--)
                {
                    ScopeNode child = treeNode.Nodes[i].Tag as ScopeNode;
                    if (child == null || !node.Children.Contains(child))
                    {
                        ForgetTreeNode(treeNode.Nodes[i]);
                        treeNode.Nodes.RemoveAt(i);
                    }
                }

                for (int i = 0; i < node.Children.Count; i++)
                {
                    ScopeNode child = node.Children[i];
                    TreeNode childTreeNode;
                    if (treeNodes.TryGetValue(child, out childTreeNode) && childTreeNode.Parent == treeNode)
                    {
                        if (childTreeNode.Index != i)
                        {
                            childTreeNode.Remove();
                            treeNode.Nodes.Insert(i, childTreeNode);
                        }
                    }
                    else
                    {
                        if (childTreeNode != null)
                        {
                            ForgetTreeNode(childTreeNode);
                            childTreeNode.Remove();
                        }

                        treeNode.Nodes.Insert(i, CreateTreeNode(child));
                    }
                }
            }
            finally
            {
                treeView.EndUpdate();
            }
        }

        /// <summary>Calls OnExpand the first time a node is expanded or selected, then shows its children.</summary>
        private void EnsureExpanded(ScopeNode node)
        {
            if (node.ExpandCalled)
            {
                return;
            }

            Guard(() => SnapInHost.Expand(node));
            SyncChildren(node);
        }

        private void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            ScopeNode node = e.Node.Tag as ScopeNode;
            if (node != null)
            {
                EnsureExpanded(node);
            }
        }

        private void OnAfterSelect(object sender, TreeViewEventArgs e)
        {
            ShowNode(e.Node != null ? e.Node.Tag as ScopeNode : null);
        }

        private void SelectScopeNode(ScopeNode node)
        {
            TreeNode treeNode;
            if (node == null || !treeNodes.TryGetValue(node, out treeNode))
            {
                return;
            }

            if (treeNode.Parent != null)
            {
                treeNode.Parent.Expand();
            }

            treeView.SelectedNode = treeNode;
        }

        // ----- notifications from the snap-in -----

        private void OnNodeChanged(ScopeNode node, NodeChange change)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new NodeChangedHandler(OnNodeChanged), node, change);
                return;
            }

            if (snapIn == null || node.SnapIn != snapIn)
            {
                return;
            }

            TreeNode treeNode;
            switch (change)
            {
                case NodeChange.Text:
                    if (treeNodes.TryGetValue(node, out treeNode))
                    {
                        UpdateTreeNodeText(treeNode, node);
                    }

                    if (node.Parent != null && node.Parent == currentNode)
                    {
                        RefreshListRows();
                    }

                    break;

                case NodeChange.Children:
                    SyncChildren(node);
                    if (currentNode != null && !treeNodes.ContainsKey(currentNode))
                    {
                        // The selected node was removed from the tree.
                        TreeNode selected = treeView.SelectedNode;
                        ShowNode(selected != null ? selected.Tag as ScopeNode : null);
                    }
                    else if (node == currentNode)
                    {
                        RefreshListRows();
                    }

                    break;

                case NodeChange.Actions:
                    if (node == currentNode)
                    {
                        ScheduleActionsRebuild();
                    }

                    break;

                case NodeChange.Views:
                    // A node that gets its views late is shown again with them.
                    views.Remove(node);
                    if (node == currentNode)
                    {
                        ClearView();
                        ShowNode(node);
                    }

                    break;
            }
        }

        private void OnRootNodeChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnRootNodeChanged), sender, e);
                return;
            }

            if (sender == snapIn)
            {
                BuildTree();
            }
        }

        private void OnModifiedChanged(object sender, EventArgs e)
        {
            if (InvokeRequired)
            {
                BeginInvoke(new EventHandler(OnModifiedChanged), sender, e);
                return;
            }

            UpdateTitle();
        }

        // ----- result pane -----

        private void ShowNode(ScopeNode node)
        {
            if (node == currentNode)
            {
                return;
            }

            ClearView();
            currentNode = node;
            if (node == null)
            {
                return;
            }

            EnsureExpanded(node);
            BuildActions();

            View view;
            if (!views.TryGetValue(node, out view))
            {
                int choice;
                if (!viewChoices.TryGetValue(node, out choice))
                {
                    choice = -1;
                }

                Guard(() => view = SnapInHost.CreateView(node, choice));
                if (view == null)
                {
                    return;
                }

                views[node] = view;
            }

            if (currentNode != node)
            {
                return;
            }

            currentView = view;
            Control control = GetViewControl(view);
            if (control != null)
            {
                control.Dock = DockStyle.Fill;
                viewPanel.Controls.Add(control);
            }

            Guard(() => view.DoShow());
        }

        private void ClearView()
        {
            if (currentView != null)
            {
                View view = currentView;
                currentView = null;
                Guard(() => view.DoHide());
            }

            viewPanel.Controls.Clear();
            currentNode = null;
            ClearActions();
        }

        private Control GetViewControl(View view)
        {
            FormView formView = view as FormView;
            if (formView != null)
            {
                return formView.Control;
            }

            MmcListView mmcListView = view as MmcListView;
            if (mmcListView == null)
            {
                return null;
            }

            ListView listView;
            if (!listViews.TryGetValue(view, out listView))
            {
                MmcListViewDescription description = view.Description as MmcListViewDescription;
                MmcListViewOptions options = description != null ? description.Options : MmcListViewOptions.Default;
                listView = new ListView();
                // The list is always in details mode with the small images, whereas MMC also lets
                // the user switch its list to other modes, such as large icons taken from the
                // snap-in's LargeImages.
                listView.View = System.Windows.Forms.View.Details;
                listView.FullRowSelect = true;
                listView.HideSelection = false;
                listView.MultiSelect = (options & MmcListViewOptions.SingleSelect) == 0;
                ListView activated = listView;
                listView.ItemActivate += (sender, e) =>
                {
                    if (activated.SelectedItems.Count > 0)
                    {
                        SelectScopeNode(activated.SelectedItems[0].Tag as ScopeNode);
                    }
                };
                listViews[view] = listView;
            }

            listView.SmallImageList = smallImageList;
            FillListRows(listView, mmcListView);
            return listView;
        }

        private static void SyncColumns(ListView listView, MmcListView mmcListView)
        {
            listView.Columns.Clear();
            for (int i = 0; i < mmcListView.Columns.Count; i++)
            {
                MmcListViewColumn column = mmcListView.Columns[i];
                listView.Columns.Add(column.Title ?? string.Empty, column.Width > 0 ? column.Width : 120);
            }
        }

        private void RefreshListRows()
        {
            MmcListView mmcListView = currentView as MmcListView;
            ListView listView;
            if (mmcListView != null && listViews.TryGetValue(mmcListView, out listView))
            {
                FillListRows(listView, mmcListView);
            }
        }

        private void FillListRows(ListView listView, MmcListView mmcListView)
        {
            MmcListViewDescription description = mmcListView.Description as MmcListViewDescription;
            bool exclude = description != null && (description.Options & MmcListViewOptions.ExcludeScopeNodes) != 0;

            List<ScopeNode> selected = new List<ScopeNode>();
            foreach (ListViewItem item in listView.SelectedItems)
            {
                selected.Add(item.Tag as ScopeNode);
            }

            listView.BeginUpdate();
            // A view may set its columns when its data arrives.
            SyncColumns(listView, mmcListView);
            listView.Items.Clear();
            if (!exclude && mmcListView.ScopeNode != null)
            {
                foreach (ScopeNode child in mmcListView.ScopeNode.Children)
                {
                    ListViewItem item = new ListViewItem(child.DisplayName ?? string.Empty);
                    item.Tag = child;
                    if (smallImageList != null)
                    {
                        item.ImageIndex = ImageIndexFor(child.ImageIndex);
                    }

                    foreach (string text in child.SubItemDisplayNames)
                    {
                        item.SubItems.Add(text ?? string.Empty);
                    }

                    listView.Items.Add(item);
                    item.Selected = selected.Contains(child);
                }
            }

            listView.EndUpdate();
        }

        // ----- actions strip -----

        private void ScheduleActionsRebuild()
        {
            if (!IsHandleCreated)
            {
                BuildActions();
                return;
            }

            if (actionsRebuildPending)
            {
                return;
            }

            actionsRebuildPending = true;
            BeginInvoke(new MethodInvoker(() =>
            {
                actionsRebuildPending = false;
                BuildActions();
            }));
        }

        private void ClearActions()
        {
            List<Control> old = new List<Control>();
            foreach (Control control in actionsPanel.Controls)
            {
                old.Add(control);
            }

            actionsPanel.Controls.Clear();
            foreach (Control control in old)
            {
                toolTip.SetToolTip(control, null);
                control.Dispose();
            }
        }

        private void BuildActions()
        {
            actionsPanel.SuspendLayout();
            ClearActions();
            ScopeNode node = currentNode;
            if (node != null)
            {
                foreach (ActionsPaneItem item in node.ActionsPaneItems)
                {
                    // Only Action items become buttons; any other kind of actions pane item, such
                    // as the groups and separators MMC shows, is skipped without a trace.
                    Action action = item as Action;
                    if (action == null)
                    {
                        continue;
                    }

                    Button button = AddActionButton(action.DisplayName, () => SnapInHost.InvokeAction(node, action));
                    button.Enabled = action.Enabled;
                    if (!string.IsNullOrEmpty(action.Description))
                    {
                        toolTip.SetToolTip(button, action.Description);
                    }
                }

                if ((node.EnabledStandardVerbs & StandardVerbs.Refresh) != 0)
                {
                    AddActionButton("Refresh", () => SnapInHost.Refresh(node));
                }

                // A node with several views lets the user pick one, as MMC's View menu does.
                for (int i = 0; node.ViewDescriptions.Count > 1 && i < node.ViewDescriptions.Count; i++)
                {
                    int choice = i;
                    AddActionButton("View: " + node.ViewDescriptions[i].DisplayName, () =>
                    {
                        viewChoices[node] = choice;
                        views.Remove(node);
                        ClearView();
                        ShowNode(node);
                    });
                }
            }

            actionsPanel.ResumeLayout();
        }

        private Button AddActionButton(string text, System.Action onClick)
        {
            Button button = new Button();
            button.Text = text ?? string.Empty;
            button.AutoSize = true;
            button.Click += (sender, e) => Guard(onClick);
            actionsPanel.Controls.Add(button);
            return button;
        }

        // ----- File menu -----

        private bool ConfirmSave()
        {
            if (snapIn == null || !snapIn.IsModified)
            {
                return true;
            }

            string name = fileName != null ? Path.GetFileName(fileName) : "Console1";
            DialogResult answer = MessageBox.Show(this, "Save console settings to " + name + "?", ProductTitle,
                MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            if (answer == DialogResult.Yes)
            {
                return SaveConsole();
            }

            return answer == DialogResult.No;
        }

        private bool SaveConsole()
        {
            return fileName != null ? WriteFile(fileName) : SaveConsoleAs();
        }

        private bool SaveConsoleAs()
        {
            if (snapIn == null)
            {
                return false;
            }

            using (SaveFileDialog dialog = new SaveFileDialog())
            {
                dialog.Filter = FileFilter;
                dialog.DefaultExt = "msc";
                dialog.FileName = fileName != null ? Path.GetFileName(fileName) : "Console1.msc";
                if (dialog.ShowDialog(this) != DialogResult.OK)
                {
                    return false;
                }

                return WriteFile(dialog.FileName);
            }
        }

        private bool WriteFile(string path)
        {
            if (snapIn == null)
            {
                return false;
            }

            SnapInBase saved = snapIn;
            byte[] data = null;
            if (!Guard(() => data = SnapInHost.SaveCustomData(saved)))
            {
                return false;
            }

            if (!GuardHost(() => SnapInHost.WriteConsoleFile(path, saved, data)))
            {
                return false;
            }

            fileName = Path.GetFullPath(path);
            UpdateTitle();
            ShowStatus("Saved " + fileName);
            return true;
        }

        private void OnNew(object sender, EventArgs e)
        {
            if (snapInType == null)
            {
                MessageBox.Show(this, "No snap-in is loaded.", ProductTitle, MessageBoxButtons.OK, MessageBoxIcon.Information);
                return;
            }

            if (ConfirmSave())
            {
                LoadSnapIn(snapInType, null, null);
            }
        }

        private void OnOpen(object sender, EventArgs e)
        {
            if (!ConfirmSave())
            {
                return;
            }

            using (OpenFileDialog dialog = new OpenFileDialog())
            {
                dialog.Filter = FileFilter;
                if (dialog.ShowDialog(this) == DialogResult.OK)
                {
                    OpenConsoleFile(dialog.FileName);
                }
            }
        }

        private void OnSave(object sender, EventArgs e)
        {
            SaveConsole();
        }

        private void OnSaveAs(object sender, EventArgs e)
        {
            SaveConsoleAs();
        }

        private void OnExit(object sender, EventArgs e)
        {
            Close();
        }
    }
}
