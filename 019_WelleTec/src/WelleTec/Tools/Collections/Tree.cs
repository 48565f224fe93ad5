/*
 * Tracks one active node inside a tree of TreeNode objects and passes node add and remove
 * notifications on as events. TreeContainer uses the abstract Contains to check that a node
 * belongs to the tree before activating it. It tells ITrackee nodes when they gain or lose
 * activation, and it clears the active node when that node, or a node above it, is being removed.
 * SingleRootTree and MultiRootTree answer Contains and Find by delegating to one root node or to a
 * TreeNodeList of roots, and they register themselves as container of their nodes through
 * SetContainerRecursive.
 */
using System;

using WelleTec.Tools.Collections;

namespace WelleTec.Tools.Collections {
    public abstract class TreeContainer : Notifier<TreeNode>, INotifyee<TreeNode> {
        private TreeNode active;
        public TreeNode Active {
            get {
                return active;
            }
            // Assigning the node that is already active does nothing. The old node is deactivated
            // before the field changes and the new one is activated after, and ActiveChanged is
            // raised last so handlers see the finished switch. Null is accepted and only
            // deactivates.
            set {
                if(active != value) {
                    if(value != null && !this.Contains(value, true))
                        throw new ArgumentException("Cannot activate a node that is not contained in the tree.");
                    ITrackee oldActive = active as ITrackee;
                    if(oldActive != null)
                        oldActive.OnDeactivate();
                    active = value;
                    ITrackee newActive = active as ITrackee;
                    if(newActive != null)
                        newActive.OnActivate();
                    OnActiveChanged(EventArgs.Empty);
                }
            }
        }

        public event EventHandler ActiveChanged;
        protected void OnActiveChanged(EventArgs e) {
            if(ActiveChanged != null)
                ActiveChanged(this, e);
        }

        public abstract bool Contains(TreeNode node, bool searchChildren);
        public abstract TreeNode Find(Predicate<TreeNode> match, bool searchChildren);

        void INotifyee<TreeNode>.FireAdding(NotifierEventArgs<TreeNode> e) {
            OnAdding(e);
        }

        void INotifyee<TreeNode>.FireAdded(NotifierEventArgs<TreeNode> e) {
            OnAdded(e);
        }

        void INotifyee<TreeNode>.FireRemoving(NotifierCancelableEventArgs<TreeNode> e) {
            // Active is cleared before OnRemoving runs, so removal handlers never see an active
            // node that is about to leave the tree; the true argument also catches an active node
            // nested several levels below the removed one.
            if(e.Item == Active || e.Item.Contains(Active, true))
                Active = null;
            OnRemoving(e);
        }

        void INotifyee<TreeNode>.FireRemoved(NotifierEventArgs<TreeNode> e) {
            OnRemoved(e);
        }
    }
    public class SingleRootTree : TreeContainer {
        private TreeNode root;
        public TreeNode Root {
            get {
                return root;
            }
            set {
                // The old root's whole subtree is detached before the new root is attached, so
                // nodes that are replaced no longer point at this tree as their container.
                if(root != null)
                    root.SetContainerRecursive(null);
                root = value;
                if(root != null)
                    root.SetContainerRecursive(this);
            }
        }

        public override bool Contains(TreeNode node, bool searchChildren) {
            // The comparison node == root counts the root itself, in addition to whatever
            // root.Contains reports for the nodes beneath it.
            return root.Contains(node, searchChildren) || node == root;
        }

        public override TreeNode Find(Predicate<TreeNode> match, bool searchChildren) {
            return root.Find(match, searchChildren);
        }
    }

    public class MultiRootTree : TreeContainer {
        private TreeNodeList roots = new TreeNodeList();

        public MultiRootTree() {
            // A root added to the list takes this tree as its container.
            roots.Added += (sender, e) => e.Item.SetContainerRecursive(this);
        }

        public TreeNodeList Roots {
            get {
                return roots;
            }
        }

        public override bool Contains(TreeNode node, bool searchChildren) {
            return roots.Contains(node, searchChildren);
        }

        public override TreeNode Find(Predicate<TreeNode> match, bool searchChildren) {
            return roots.Find(match, searchChildren);
        }
    }

}
