using Fax.Diagnostics;
using Fax.Localization;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Fax.XamlTools
{
    /// <summary>
    /// Picker model for the language list, which always starts with English selected.
    /// </summary>
    public class LanguageDescriptorPickerModel : ModelBase
    {
        public ObservableCollection<LanguageDescriptor> AvailableItems { get; private set; }

        private LanguageDescriptor selectedItem;
        public event EventHandler SelectedItemChanged;

        public LanguageDescriptorPickerModel() : base()
        {
            // All models must at least have the English variant
            AvailableItems = new ObservableCollection<LanguageDescriptor>()
            {
                new LanguageDescriptor()
                {
                    CultureName = "en-US",
                    IsUserSelectable = true,
                    NativeName = "English"
                }
            };
            // The selection refers to the English descriptor object created just above, found by
            // its culture name.
            selectedItem = AvailableItems.Single(descriptor => descriptor.CultureName == "en-US");
        }

        public LanguageDescriptorPickerModel(IEnumerable<LanguageDescriptor> availableLanguages)
            : this()
        {
            // Replaces the English default list, so English stays available only if the given
            // languages include it.
            SetLanguages(availableLanguages);
            selectedItem = AvailableItems.FirstOrDefault(descriptor => descriptor.CultureName == "en-US") ?? AvailableItems.FirstOrDefault();
        }

        private void InvokeSelectedItemChanged()
        {
            EventHandler handler = SelectedItemChanged;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets or sets the selected list item
        /// </summary>
        public LanguageDescriptor SelectedItem
        {
            get
            {
                return selectedItem;
            }
            set
            {
                // Compares references, so an equal but distinct descriptor still counts as a
                // change and raises both notifications.
                if (!object.ReferenceEquals(selectedItem, value))
                {
                    selectedItem = value;
                    DoPropertyChanged("SelectedItem");
                    InvokeSelectedItemChanged();
                }
            }
        }

        /// <summary>
        /// Sets all available languages in the picker
        /// </summary>
        /// <param name="languages">Languages to set</param>
        public void SetLanguages(IEnumerable<LanguageDescriptor> languages)
        {
            // The selected item is kept even when it is no longer in the new list, so it can point
            // to a descriptor that was removed.
            AvailableItems.Clear();
            foreach (var descriptor in languages)
            {
                // This also affects the control bindings   
                AvailableItems.Add(descriptor);
            }
        }

        /// <summary>
        /// Selects a language by any form of a culture identifier, e.g. "en", "en-US" or a language's native name. Also accepts "system"
        /// to pick the system's culture.
        /// </summary>
        public void Select(string cultureName)
        {
            // Whatever FindBestMatch returns, including null, becomes the selection.
            SelectedItem = LanguageDescriptor.FindBestMatch(AvailableItems, cultureName);
        }
    }
}
