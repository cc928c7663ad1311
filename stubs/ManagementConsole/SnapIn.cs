// Stand-in for MMC 3.0's Microsoft.ManagementConsole, written for running the snap-in on this machine.

using System;
using System.Collections.Generic;
using System.Drawing;

namespace Microsoft.ManagementConsole
{
    /// <summary>
    /// Base of a snap-in: holds the scope tree's root, the images and the custom data hooks.
    /// </summary>
    public abstract class SnapInBase
    {
        private ScopeNode rootNode;
        private bool isModified;

        internal SnapInBase()
        {
            SmallImages = new SnapInImageList();
            LargeImages = new SnapInImageList();
        }

        internal event NodeChangedHandler NodeChanged;

        internal event EventHandler RootNodeChanged;

        internal event EventHandler ModifiedChanged;

        public ScopeNode RootNode
        {
            get
            {
                return rootNode;
            }

            set
            {
                if (rootNode == value)
                {
                    return;
                }

                if (rootNode != null)
                {
                    rootNode.SetSnapIn(null);
                }

                rootNode = value;
                if (rootNode != null)
                {
                    rootNode.Parent = null;
                    rootNode.SetSnapIn(this);
                }

                EventHandler handler = RootNodeChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public bool IsModified
        {
            get
            {
                return isModified;
            }

            set
            {
                if (isModified == value)
                {
                    return;
                }

                isModified = value;
                EventHandler handler = ModifiedChanged;
                if (handler != null)
                {
                    handler(this, EventArgs.Empty);
                }
            }
        }

        public SnapInImageList SmallImages { get; private set; }

        public SnapInImageList LargeImages { get; private set; }

        protected virtual void OnInitialize()
        {
        }

        protected virtual void OnLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
        }

        protected virtual byte[] OnSaveCustomData(SyncStatus status)
        {
            return null;
        }

        protected virtual void OnShutdown(AsyncStatus status)
        {
        }

        internal void DoInitialize()
        {
            OnInitialize();
        }

        internal void DoLoadCustomData(AsyncStatus status, byte[] persistenceData)
        {
            OnLoadCustomData(status, persistenceData);
        }

        internal byte[] DoSaveCustomData(SyncStatus status)
        {
            return OnSaveCustomData(status);
        }

        internal void DoShutdown(AsyncStatus status)
        {
            OnShutdown(status);
        }

        internal void RaiseNodeChanged(ScopeNode node, NodeChange change)
        {
            NodeChangedHandler handler = NodeChanged;
            if (handler != null)
            {
                handler(node, change);
            }
        }
    }

    /// <summary>
    /// Base class of a snap-in.
    /// </summary>
    public abstract class SnapIn : SnapInBase
    {
        protected SnapIn()
        {
        }
    }

    /// <summary>
    /// Images the console shows for nodes and actions, selected by ImageIndex.
    /// </summary>
    public class SnapInImageList
    {
        private readonly List<Image> images = new List<Image>();

        internal SnapInImageList()
        {
            TransparentColor = Color.Transparent;
        }

        public Color TransparentColor { get; set; }

        public int Count
        {
            get { return images.Count; }
        }

        internal IList<Image> Images
        {
            get { return images; }
        }

        public void Add(Image image)
        {
            if (image == null)
            {
                throw new ArgumentNullException("image");
            }

            images.Add(image);
        }

        public void AddRange(Image[] images)
        {
            if (images == null)
            {
                throw new ArgumentNullException("images");
            }

            foreach (Image image in images)
            {
                Add(image);
            }
        }
    }

    /// <summary>
    /// Marks a snap-in class and gives its registration data.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class SnapInSettingsAttribute : Attribute
    {
        public SnapInSettingsAttribute(string guid)
        {
            Guid = guid;
        }

        public string Guid { get; private set; }

        public string DisplayName { get; set; }

        public string Description { get; set; }

        public string Vendor { get; set; }

        public bool UseCustomHelp { get; set; }
    }
}
