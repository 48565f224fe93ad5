/*
 * Holds TaskCheckbox items and raises an event after each change made through Collection<T>'s
 * overridable hooks: ItemAdded on insertion, ItemRemoved on removal and ItemsCleared on clear.
 * Each event fires after the base change, so handlers see the updated contents. Replacing an item
 * by index goes through SetItem, which is not overridden, so a replacement raises no event.
 */
namespace TaskWizard.Controls
{
    using System;
    using System.Collections.ObjectModel;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class TaskCheckboxCollection : Collection<TaskCheckbox>
    {
        [ComVisible(false)]
        public void AddRange(TaskCheckbox[] items)
        {
            foreach (TaskCheckbox task in items)
            {
                this.Add(task);
            }
        }

        protected override void ClearItems()
        {
            // Clearing raises only ItemsCleared, not ItemRemoved for each item, so listeners that
            // track items must handle both events.
            base.ClearItems();
            this.OnItemsCleared(EventArgs.Empty);
        }

        [method: ComVisible(false)]
        public event EventHandler ItemsCleared;

        protected void OnItemsCleared(EventArgs e)
        {
            // With no subscribers the event field is null, so the handler is invoked only when one
            // is attached.
            if (this.ItemsCleared != null)
            {
                this.ItemsCleared(this, e);
            }
        }

        protected override void InsertItem(int index, TaskCheckbox item)
        {
            base.InsertItem(index, item);
            this.OnItemAdded(new FeatureCheckboxCollectionEventArgs(item));
        }

        [method: ComVisible(false)]
        public event EventHandler<FeatureCheckboxCollectionEventArgs> ItemAdded;

        protected void OnItemAdded(FeatureCheckboxCollectionEventArgs e)
        {
            if (this.ItemAdded != null)
            {
                this.ItemAdded(this, e);
            }
        }

        protected override void RemoveItem(int index)
        {
            // The item is read before removal because afterwards the index points at the next
            // element or is past the end.
            TaskCheckbox item = this[index];
            base.RemoveItem(index);
            this.OnItemRemoved(new FeatureCheckboxCollectionEventArgs(item));
        }

        [method: ComVisible(false)]
        public event EventHandler<FeatureCheckboxCollectionEventArgs> ItemRemoved;

        protected void OnItemRemoved(FeatureCheckboxCollectionEventArgs e)
        {
            if (this.ItemRemoved != null)
            {
                this.ItemRemoved(this, e);
            }
        }
    }
}
