/*
 * Carries the single TaskCheckbox that was added or removed, as the payload of
 * TaskCheckboxCollection's ItemAdded and ItemRemoved events.
 */
namespace TaskWizard.Controls
{
    using System;
    using System.Runtime.InteropServices;

    [ComVisible(false)]
    public class FeatureCheckboxCollectionEventArgs : EventArgs
    {
        private TaskCheckbox item;

        public FeatureCheckboxCollectionEventArgs(TaskCheckbox item)
        {
            this.Item = item;
        }

        [ComVisible(false)]
        public TaskCheckbox Item
        {
            [ComVisible(false)]
            get { return this.item; }
            [ComVisible(false)]
            set { this.item = value; }
        }
    }
}
