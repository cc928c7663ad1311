// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Base of the console's nodes. In this stand-in all members live on ScopeNode.
    /// </summary>
    public abstract class Node
    {
        internal Node()
        {
        }
    }

    /// <summary>
    /// What changed on a node; passed to the console window.
    /// </summary>
    internal enum NodeChange
    {
        Text,
        Children,
        Actions,
        Views
    }

    internal delegate void NodeChangedHandler(ScopeNode node, NodeChange change);

    /// <summary>
    /// A node of the console's scope tree.
    /// </summary>
    public class ScopeNode : Node
    {
        private string displayName;
        private int imageIndex;
        private int selectedImageIndex;
        private StandardVerbs enabledStandardVerbs;

        public ScopeNode()
            : this(false)
        {
        }

        public ScopeNode(bool hideExpandIcon)
        {
            HideExpandIcon = hideExpandIcon;
            ActionsPaneItems = new ActionsPaneItemCollection(this);
            ViewDescriptions = new ViewDescriptionCollection();
            ViewDescriptions.Changed = () => Notify(NodeChange.Views);
            SubItemDisplayNames = new SubItemDisplayNameCollection(this);
            Children = new ScopeNodeCollection(this);
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; Notify(NodeChange.Text); }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; Notify(NodeChange.Text); }
        }

        public int SelectedImageIndex
        {
            get { return selectedImageIndex; }
            set { selectedImageIndex = value; Notify(NodeChange.Text); }
        }

        public string HelpTopic { get; set; }

        public object Tag { get; set; }

        public StandardVerbs EnabledStandardVerbs
        {
            get { return enabledStandardVerbs; }
            set { enabledStandardVerbs = value; Notify(NodeChange.Actions); }
        }

        public ActionsPaneItemCollection ActionsPaneItems { get; private set; }

        public ViewDescriptionCollection ViewDescriptions { get; private set; }

        public SubItemDisplayNameCollection SubItemDisplayNames { get; private set; }

        public ScopeNodeCollection Children { get; private set; }

        public ScopeNode Parent { get; internal set; }

        public SnapInBase SnapIn { get; private set; }

        internal bool HideExpandIcon { get; private set; }

        /// <summary>True once OnExpand has been called; the console then shows the real children.</summary>
        internal bool ExpandCalled { get; private set; }

        protected virtual void OnExpand(AsyncStatus status)
        {
        }

        protected virtual void OnRefresh(AsyncStatus status)
        {
        }

        protected virtual void OnAction(Action action, AsyncStatus status)
        {
        }

        /// <summary>Calls OnExpand the first time only.</summary>
        internal void DoExpand(AsyncStatus status)
        {
            if (ExpandCalled)
            {
                return;
            }

            ExpandCalled = true;
            OnExpand(status);
        }

        internal void DoRefresh(AsyncStatus status)
        {
            OnRefresh(status);
        }

        internal void DoAction(Action action, AsyncStatus status)
        {
            OnAction(action, status);
        }

        internal void SetSnapIn(SnapInBase snapIn)
        {
            SnapIn = snapIn;
            foreach (ScopeNode child in Children)
            {
                child.SetSnapIn(snapIn);
            }
        }

        internal void Notify(NodeChange change)
        {
            if (SnapIn != null)
            {
                SnapIn.RaiseNodeChanged(this, change);
            }
        }
    }

    /// <summary>
    /// The children of a scope node. Adding a node sets its Parent and SnapIn.
    /// </summary>
    public class ScopeNodeCollection : IEnumerable
    {
        private readonly List<ScopeNode> items = new List<ScopeNode>();
        private readonly ScopeNode owner;

        internal ScopeNodeCollection(ScopeNode owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ScopeNode this[int index]
        {
            get { return items[index]; }
        }

        public void Add(ScopeNode node)
        {
            Insert(items.Count, node);
        }

        public void AddRange(ScopeNode[] nodes)
        {
            if (nodes == null)
            {
                throw new ArgumentNullException("nodes");
            }

            foreach (ScopeNode node in nodes)
            {
                Attach(node);
                items.Add(node);
            }

            owner.Notify(NodeChange.Children);
        }

        public void Insert(int index, ScopeNode node)
        {
            Attach(node);
            items.Insert(index, node);
            owner.Notify(NodeChange.Children);
        }

        public void Remove(ScopeNode node)
        {
            int index = items.IndexOf(node);
            if (index >= 0)
            {
                RemoveAt(index);
            }
        }

        public void RemoveAt(int index)
        {
            ScopeNode node = items[index];
            items.RemoveAt(index);
            Detach(node);
            owner.Notify(NodeChange.Children);
        }

        public void Clear()
        {
            foreach (ScopeNode node in items)
            {
                Detach(node);
            }

            items.Clear();
            owner.Notify(NodeChange.Children);
        }

        public int IndexOf(ScopeNode node)
        {
            return items.IndexOf(node);
        }

        public bool Contains(ScopeNode node)
        {
            return items.Contains(node);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        private void Attach(ScopeNode node)
        {
            if (node == null)
            {
                throw new ArgumentNullException("node");
            }

            if (node.Parent != null || node == owner)
            {
                throw new InvalidOperationException("The scope node already belongs to a scope tree.");
            }

            node.Parent = owner;
            node.SetSnapIn(owner.SnapIn);
        }

        private static void Detach(ScopeNode node)
        {
            node.Parent = null;
            node.SetSnapIn(null);
        }
    }

    /// <summary>
    /// The texts a node shows in the columns after the first one of a list view.
    /// </summary>
    public class SubItemDisplayNameCollection : IEnumerable
    {
        private readonly List<string> items = new List<string>();
        private readonly ScopeNode owner;

        internal SubItemDisplayNameCollection(ScopeNode owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public string this[int index]
        {
            get
            {
                return items[index];
            }

            set
            {
                items[index] = value;
                owner.Notify(NodeChange.Text);
            }
        }

        public void Add(string displayName)
        {
            items.Add(displayName);
            owner.Notify(NodeChange.Text);
        }

        public void AddRange(string[] displayNames)
        {
            if (displayNames == null)
            {
                throw new ArgumentNullException("displayNames");
            }

            items.AddRange(displayNames);
            owner.Notify(NodeChange.Text);
        }

        public void Clear()
        {
            items.Clear();
            owner.Notify(NodeChange.Text);
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
