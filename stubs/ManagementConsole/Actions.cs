// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System.Collections;
using System.Collections.Generic;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// An item of a node's actions pane.
    /// </summary>
    public abstract class ActionsPaneItem
    {
        internal ActionsPaneItem()
        {
        }

        internal ActionsPaneItemCollection Owner { get; set; }

        internal void NotifyChanged()
        {
            if (Owner != null)
            {
                Owner.NotifyChanged();
            }
        }
    }

    /// <summary>
    /// An action the user can start from the actions pane; the console passes it to ScopeNode.OnAction.
    /// </summary>
    public class Action : ActionsPaneItem
    {
        private string displayName;
        private string description;
        private int imageIndex;
        private bool enabled = true;

        public Action()
        {
            imageIndex = -1;
        }

        public Action(string displayName, string description, int imageIndex, object tag)
        {
            this.displayName = displayName;
            this.description = description;
            this.imageIndex = imageIndex;
            Tag = tag;
        }

        public string DisplayName
        {
            get { return displayName; }
            set { displayName = value; NotifyChanged(); }
        }

        public string Description
        {
            get { return description; }
            set { description = value; NotifyChanged(); }
        }

        public int ImageIndex
        {
            get { return imageIndex; }
            set { imageIndex = value; NotifyChanged(); }
        }

        public object Tag { get; set; }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; NotifyChanged(); }
        }
    }

    /// <summary>
    /// The actions pane items of a node. Changes are passed on to the console.
    /// </summary>
    public class ActionsPaneItemCollection : IEnumerable
    {
        private readonly List<ActionsPaneItem> items = new List<ActionsPaneItem>();
        private readonly ScopeNode owner;

        internal ActionsPaneItemCollection(ScopeNode owner)
        {
            this.owner = owner;
        }

        public int Count
        {
            get { return items.Count; }
        }

        public ActionsPaneItem this[int index]
        {
            get { return items[index]; }
        }

        public void Add(ActionsPaneItem item)
        {
            if (item == null)
            {
                throw new System.ArgumentNullException("item");
            }

            items.Add(item);
            item.Owner = this;
            NotifyChanged();
        }

        public void AddRange(ActionsPaneItem[] items)
        {
            if (items == null)
            {
                throw new System.ArgumentNullException("items");
            }

            foreach (ActionsPaneItem item in items)
            {
                if (item == null)
                {
                    throw new System.ArgumentNullException("items");
                }

                this.items.Add(item);
                item.Owner = this;
            }

            NotifyChanged();
        }

        public void Remove(ActionsPaneItem item)
        {
            if (items.Remove(item))
            {
                if (item.Owner == this)
                {
                    item.Owner = null;
                }

                NotifyChanged();
            }
        }

        public void Clear()
        {
            foreach (ActionsPaneItem item in items)
            {
                if (item.Owner == this)
                {
                    item.Owner = null;
                }
            }

            items.Clear();
            NotifyChanged();
        }

        public IEnumerator GetEnumerator()
        {
            return items.GetEnumerator();
        }

        internal void NotifyChanged()
        {
            if (owner != null)
            {
                owner.Notify(NodeChange.Actions);
            }
        }
    }
}
