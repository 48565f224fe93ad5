using System;
using System.Collections.Generic;

namespace WelleTec.Tools.Collections
{
    /// <summary>
    /// An extensible tree node. Notifies ancestors and descendents when 
    /// an object is added or removed.
    /// </summary>
    public abstract class TreeNode : Notifiee<TreeNode>
    {
        #region Members

        /// <summary>
        /// The parent node, null when at the root.
        /// </summary>
        private TreeNode parent;

        /// <summary>
        /// The child tree nodees.
        /// </summary>
        private TreeNodeList children;

        /// <summary>
        /// The container this node belongs to.
        /// </summary>
        private TreeContainer container;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instanc of the <see cref="TreeNode"/> class.
        /// </summary>
        protected TreeNode()
        {
            children = new TreeNodeList(this);
        }

        #endregion

        #region Properties

        /// <summary>
        /// The parent <see cref="TreeNode"/>, <c>null</c> is defined as the
        /// root node.
        /// </summary>
        public TreeNode Parent
        {
            // Moves this node by going through the children lists, which raise events and set the
            // parent field; assigning directly would bypass them.
            set
            {
                // Do nothing if they're equal.
                if (parent != value)
                {
                    // If we already had a parent remove this from its existing collection...
                    if (parent != null)
                        parent.Children.Remove(this);

                    // If we have a new parent, add ourself to its collection...
                    if (value != null)
                        value.Children.Add(this);
                }
            }
            get { return parent; }
        }

        /// <summary>
        /// Root <see cref="TreeNode"/>, traverses <see cref="Parent"/> members up the tree and 
        /// returns the top most <see cref="TreeNode"/>.
        /// </summary>
        public TreeNode Root
        {
            get
            {
                TreeNode root = this;

                // Go up the line until we hit null..
                while (root.Parent != null)
                    root = root.Parent;

                return root;
            }
        }

        /// <summary>
        /// The container the tree node resides in (each tree node can act as a container for
        /// child nodes).
        /// </summary>
        public TreeContainer Container
        {
            get { return container; }
        }

        /// <summary>
        /// The collection of <see cref="TreeNode"/> objects
        /// contained by the node.
        /// </summary>
        public TreeNodeList Children
        {
            get { return children; }
        }

        #endregion

        #region Events

        public event NotifierEventHandler<TreeNode> AddingChild
        {
            add { children.Adding += value; }
            remove { children.Adding -= value; }
        }

        public event NotifierEventHandler<TreeNode> AddedChild
        {
            add { children.Added += value; }
            remove { children.Added -= value; }
        }

        public event NotifierCancelableEventHandler<TreeNode> RemovingChild
        {
            add { children.Removing += value; }
            remove { children.Removing -= value; }
        }

        public event NotifierEventHandler<TreeNode> RemovedChild
        {
            add { children.Removed += value; }
            remove { children.Removed -= value; }
        }

        #endregion

        #region Operations

        public TreeNode Find(Predicate<TreeNode> match, bool searchChildren)
        {
            TreeNode found = children.Find(match);

            if (found == null)
                if (searchChildren)
                    foreach (TreeNode child in children)
                    {
                        found = child.Find(match, searchChildren);
                        if (found != null)
                            break;
                    }

            return found;
        }

        public bool Contains(TreeNode node, bool searchChildren)
        {
            return Find(n => n == node, searchChildren) != null;
        }
        
        /// <summary>
        /// Called only by TreeNodeList so the parent field matches list membership; it does not
        /// touch any children list.
        /// </summary>
        protected internal void InternalSetParent(TreeNode newParent)
        {
            parent = newParent;
            // The node and its descendants take the new parent's container.
            SetContainerRecursive(newParent != null ? newParent.Container : null);
        }

        internal void SetContainerRecursive(TreeContainer value)
        {
            container = value;
            foreach (TreeNode child in children)
                child.SetContainerRecursive(value);
        }
        #endregion
    }
    /// <summary>
    /// An extensible tree node which turn has a definable value of a certain
    /// type and notifies ancestors and descendents when an object is added or 
    /// removed.
    /// </summary>
    public abstract class TreeNode<T> : TreeNode
    {
        #region Members

        private T value;

        #endregion

        #region Constructors

        protected TreeNode()
        {

        }

        #endregion

        #region Properties

        /// <summary>
        /// Value that the tree node contains.
        /// </summary>
        public T Value
        {
            set { this.value = value; }
            get { return this.value; }
        }

        #endregion
    }
}
