/*
 * Collects every SettingsValue field of a concrete settings class by reflection at construction
 * and moves them as one collection to and from an ISettingsStorageProvider. Change tracking rests
 * on a counter value in the USN group: SetModified raises it, and Load and Save copy it into
 * lastStoredChangeUsn, so IsModified means changes since the last load or save. Comparisons read a
 * second copy of the stored data and match values by name. Per-value change notifications flow up
 * into this class's ValueChanging and ValueChanged events, and Load and Save end by raising Loaded
 * and Saved.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Reflection;
using System.Xml.Serialization;

using Fax.Reflection;

using WelleTec.Tools.Types;

#endregion


namespace WelleTec.Tools.Settings
{
	/// <summary>
	/// Base class for a set of setting values that are loaded from and saved to a storage provider.
	/// </summary>
	[Serializable]
	public abstract class Settings
	{
		private const string usnGroupName = "USN";

		private int lastStoredChangeUsn;

		[Clone(CloneAction.Skip)]
		private SettingsValueCollection settingsValues;

		[Clone(CloneAction.ShallowCopy)]
		private ISettingsStorageProvider storageProvider;

		public abstract ISettingsStorageProvider GetDefaultStorageProvider();

		[SettingGroup(usnGroupName)]
		private SettingsUsnValue changeUsn = new SettingsUsnValue();

		#region Constructors

		public Settings()
		{
			// C# runs the subclass's field initializers before this base constructor, so setting
			// fields created by initializers are already non-null here; a setting assigned only in
			// a subclass constructor body would still be null when CacheSettings reads it.
			CacheSettings();
		}

		#endregion

		#region Change Tracking

		public int ChangeUsn
		{
			get
			{
				return changeUsn.Value;
			}
		}

		public int LastStoredChangeUsn
		{
			get
			{
				return lastStoredChangeUsn;
			}
		}

		public bool IsModified
		{
			get
			{
				return changeUsn.Value != lastStoredChangeUsn;
			}
		}

		public void SetModified()
		{
			changeUsn.Value++;
		}

		public int GetStoredChangeUsn()
		{
			// A bare instance whose only setting is its own counter, so loading the USN group
			// reads just the stored counter without touching this object's values.
			Settings storedSettings = new SettingsBasic();
			// The provider is taken from this object, so SettingsBasic's throwing default provider
			// is never asked for.
			StorageProvider.Load(storedSettings, storedSettings.GetSettings(usnGroupName));
			return storedSettings.ChangeUsn;
		}

		#endregion

		#region Saving

		public void Save(SettingsValueCollection values, ISettingsStorageProvider provider)
		{
			// lastStoredChangeUsn and the per-value saved events come after the provider call, so
			// if the provider's Save throws, nothing is marked as saved.
			provider.Save(this, values);
			lastStoredChangeUsn = changeUsn.Value;
			foreach (SettingsValue settingsValue in values)
			{
				settingsValue.FireOnValueSaved();
			}
			FireOnSaved(provider);
		}

		public void Save(ISettingsStorageProvider provider)
		{
			Save(GetSettings(null), provider);
		}

		public void Save(SettingsValueCollection values)
		{
			Save(values, StorageProvider);
		}

		public void Save()
		{
			Save(StorageProvider);
		}

		#endregion

		#region Comparing

		public bool Refresh()
		{
			// Example: a live counter of 5 with 7 in storage gives 2, so the values are reloaded
			// and true is returned; 5 against 3 gives -2 and nothing is loaded.
			bool isStale = CompareStoredUsn() > 0;
			if (isStale)
			{
				Load();
			}
			return isStale;
		}

		public int CompareStoredUsn()
		{
			return GetStoredChangeUsn() - ChangeUsn;
		}

		public SettingsValueCollection GetChangedValues(SettingsValueCollection values)
		{
			// Requires the concrete type to have a public parameterless constructor; the fresh
			// instance supplies a collection to receive the stored values.
			Settings storedSettings = (Settings)Activator.CreateInstance(GetType());
			SettingsValueCollection storedValues = storedSettings.GetSettings(null);
			StorageProvider.Load(this, storedValues);
			SettingsValueCollection changedValues = new SettingsValueCollection();
			foreach (SettingsValue settingsValue in values)
			{
				// Values are matched by Name and compared with object.Equals, so two equal
				// reference-type values whose type does not override Equals count as changed.
				if (!object.Equals(settingsValue.GetGeneralValue(), storedValues[settingsValue.Name].GetGeneralValue()))
				{
					changedValues.Add(settingsValue);
				}
			}
			return changedValues;
		}

		public SettingsValueCollection GetChangedValues()
		{
			return GetChangedValues(GetSettings(usnGroupName, true));
		}

		public bool MatchesStoredValues(SettingsValueCollection values)
		{
			return GetChangedValues(values).Count == 0;
		}

		public bool MatchesStoredValues()
		{
			return MatchesStoredValues(GetSettings(usnGroupName, true));
		}

		public bool CompareTo(Settings settings)
		{
			return CompareTo(settings.GetSettings(null));
		}

		/// <summary>
		/// Returns true when any given value differs from the same-named value of this object and
		/// false when all match; only names present in the argument are checked.
		/// </summary>
		public bool CompareTo(SettingsValueCollection values)
		{
			SettingsValueCollection ownValues = GetSettings(null);
			foreach (SettingsValue settingsValue in values)
			{
				if (!object.Equals(settingsValue.GetGeneralValue(), ownValues[settingsValue.Name].GetGeneralValue()))
				{
					return true;
				}
			}
			return false;
		}

		#endregion

		#region Loading

		public void ResetValues()
		{
			foreach (SettingsValue settingsValue in settingsValues)
			{
				settingsValue.ResetValue();
			}
		}

		public void Load(SettingsValueCollection values, ISettingsStorageProvider provider, bool setUnspecifiedValuesToDefault)
		{
			if (setUnspecifiedValuesToDefault)
			{
				// Resetting first means any value the provider does not set ends at its default
				// rather than keeping its current value.
				ResetValues();
			}
			provider.Load(this, values);
			// Taking the counter just loaded as the baseline makes IsModified false right after a
			// load.
			lastStoredChangeUsn = changeUsn.Value;
			FireOnLoaded(provider);
		}

		public void Load(SettingsValueCollection values, bool setUnspecifiedValuesToDefault)
		{
			Load(values, StorageProvider, setUnspecifiedValuesToDefault);
		}

		public void Load()
		{
			Load(GetSettings(null), true);
		}

		public void ProcessCommandLineArgs(string[] args)
		{
			// No reset here, so values not set from the arguments keep what they held before.
			Load(GetSettings(null), new SettingsCommandLineStorageProvider(args), false);
		}

		#endregion

		#region Setting Lookup

		private void CacheSettings()
		{
			if (settingsValues == null)
			{
				settingsValues = new SettingsValueCollection();
				List<FieldInfo> fields = Reflections.GetFieldInfoByType(GetType(), typeof(SettingsValue), true);
				foreach (FieldInfo field in fields)
				{
					SettingsValue settingsValue = (SettingsValue)field.GetValue(this);
					settingsValue.CacheReflectedData(this, field);
					settingsValues.Add(settingsValue);
				}
			}
		}

		public SettingsValueCollection GetSettings(string groupName)
		{
			return GetSettings(groupName, false);
		}

		public SettingsValueCollection GetSettings(string groupName, bool not)
		{
			// A null group name returns the cached collection instance itself, not a filtered
			// copy.
			if (groupName != null)
			{
				return settingsValues.Filter(groupName, not);
			}
			return settingsValues;
		}

		#endregion

		#region Events

		internal bool FireOnValueChanging(SettingsValue settingsValue, object newValue)
		{
			ValueChangingArgs args = new ValueChangingArgs(settingsValue, newValue);
			OnValueChanging(args);
			// The virtual hook runs first and can cancel; once it has, event subscribers are not
			// called at all. Only the returned flag reaches the caller, so a NewValue changed here
			// is not applied.
			if (!args.Cancel && ValueChanging != null)
			{
				ValueChanging(this, args);
			}
			return !args.Cancel;
		}

		public virtual void OnValueChanging(ValueChangingArgs valueChangingArgs)
		{
		}

		public event ValueChangingHandler ValueChanging;

		internal void FireOnValueChanged(SettingsValue settingsValue, object oldValue)
		{
			ValueChangedArgs args = new ValueChangedArgs(settingsValue, oldValue);
			OnValueChanged(args);
			if (ValueChanged != null)
			{
				ValueChanged(this, args);
			}
		}

		public virtual void OnValueChanged(ValueChangedArgs valueChangedArgs)
		{
		}

		public event ValueChangedHandler ValueChanged;

		internal void FireOnLoaded(ISettingsStorageProvider provider)
		{
			LoadedArgs args = new LoadedArgs(provider);
			OnLoaded(args);
			if (Loaded != null)
			{
				Loaded(this, args);
			}
		}

		public virtual void OnLoaded(LoadedArgs args)
		{
		}

		public event LoadedHandler Loaded;

		internal void FireOnSaved(ISettingsStorageProvider provider)
		{
			SavedArgs args = new SavedArgs(provider);
			OnSaved(args);
			if (Saved != null)
			{
				Saved(this, args);
			}
		}

		public virtual void OnSaved(SavedArgs args)
		{
		}

		public event SavedHandler Saved;

		#endregion

		[XmlIgnore]
		public ISettingsStorageProvider StorageProvider
		{
			get
			{
				// An assigned provider wins; otherwise the subclass default is fetched anew on
				// every access.
				if (storageProvider == null)
				{
					return GetDefaultStorageProvider();
				}
				return storageProvider;
			}
			set
			{
				storageProvider = value;
			}
		}

		#region Nested Types

		/// <summary>
		/// Minimal concrete subclass used by GetStoredChangeUsn; it must be given a provider
		/// explicitly, since its default throws.
		/// </summary>
		private class SettingsBasic : Settings
		{
			public override ISettingsStorageProvider GetDefaultStorageProvider()
			{
				throw new InvalidOperationException("This settings object has no default storage provider.");
			}

			public SettingsBasic()
			{
			}
		}

		public class ValueChangingArgs
		{
			public SettingsValue SettingsValue;
			public object NewValue;
			public bool Cancel;

			public ValueChangingArgs(SettingsValue settingsValue, object newValue)
			{
				this.SettingsValue = settingsValue;
				Cancel = false;
				NewValue = newValue;
			}
		}

		public class ValueChangedArgs
		{
			public SettingsValue SettingsValue;
			public readonly object OldValue;

			public ValueChangedArgs(SettingsValue settingsValue, object oldValue)
			{
				this.SettingsValue = settingsValue;
				OldValue = oldValue;
			}
		}

		public class LoadedArgs
		{
			public ISettingsStorageProvider Provider;

			public LoadedArgs(ISettingsStorageProvider provider)
			{
				Provider = provider;
			}
		}

		public class SavedArgs
		{
			public ISettingsStorageProvider Provider;

			public SavedArgs(ISettingsStorageProvider provider)
			{
				Provider = provider;
			}
		}

		public delegate void LoadedHandler(Settings settings, LoadedArgs args);
		public delegate void SavedHandler(Settings settings, SavedArgs args);
		public delegate void ValueChangedHandler(Settings settings, ValueChangedArgs valueChangedArgs);
		public delegate void ValueChangingHandler(Settings settings, ValueChangingArgs valueChangingArgs);

		#endregion
	} // end class
}
