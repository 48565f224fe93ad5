/*
 * Wraps one setting of type T around the untyped base value and runs every write through
 * cancellable before-events and after-events. Ordinary writes go through the changing/changed
 * pair, which is also forwarded to the owning Settings object; loads from storage use the separate
 * loading/loaded pair, which this class does not forward. Saves let handlers rewrite the value
 * handed to storage and then clear the modified state. In each before-event a virtual hook runs
 * first, then subscribers, and handlers may replace the value through NewValue.
 */
#region Using Directives

using System;

using Fax.Reflection;

#endregion


namespace WelleTec.Tools.Settings
{
	/// <summary>
	/// A typed setting value that raises events while it is changed, loaded and saved.
	/// </summary>
	[Serializable]
	public class SettingsValue<T> : SettingsValue
	{
		#region Constructors

		protected SettingsValue() : this(default(T))
		{
		}

		public SettingsValue(T val) : this(val, false)
		{
		}

		public SettingsValue(T val, bool changeRequiresRestart) : base(val, changeRequiresRestart)
		{
		}

		#endregion

		public override void SetGeneralValue(object val)
		{
			// Casts without checks: a value of another type throws InvalidCastException, and null
			// throws when T is a value type.
			T newValue = (T)val;
			if (FireOnValueChanging(ref newValue))
			{
				// The old value is read only after the changing handlers have agreed, and is
				// passed to the changed handlers; a cancelled change leaves the value untouched
				// and raises nothing further.
				T oldValue = GetValue();
				base.SetGeneralValue(newValue);
				FireOnValueChanged(oldValue);
			}
		}

		public override void SetLoadedValue(object val)
		{
			T newValue = (T)val;
			if (FireOnValueLoading(ref newValue))
			{
				T oldValue = GetValue();
				base.SetLoadedValue(newValue);
				FireOnValueLoaded(oldValue);
			}
		}

		#region Loading

		public virtual void OnValueLoading(ValueLoadingArgs valueLoadingArgs)
		{
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueLoadingHandler ValueLoading;

		protected bool FireOnValueLoading(ref T newValue)
		{
			ValueLoadingArgs args = new ValueLoadingArgs(newValue);
			OnValueLoading(args);
			if (!args.Cancel && ValueLoading != null)
			{
				ValueLoading(this, args);
			}
			// The possibly edited value is copied back even when cancelled, but the caller then
			// discards it.
			newValue = args.NewValue;
			return !args.Cancel;
		}

		protected void FireOnValueLoaded(T oldValue)
		{
			ValueLoadedArgs args = new ValueLoadedArgs(oldValue);
			OnValueLoaded(args);
			if (ValueLoaded != null)
			{
				ValueLoaded(this, args);
			}
		}

		public virtual void OnValueLoaded(ValueLoadedArgs valueLoadedArgs)
		{
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueLoadedHandler ValueLoaded;

		#endregion

		#region Saving

		public override object GetSavedValue()
		{
			T currentValue = GetValue();
			T savedValue = currentValue;
			// A cancelled saving event does not stop the save; it only discards handlers' edits.
			// Example: with a value of 10 and a handler that sets NewValue to 20, storage gets 20,
			// but if the handler also sets Cancel, storage gets 10.
			if (!FireOnValueSaving(ref savedValue))
			{
				savedValue = currentValue;
			}
			return savedValue;
		}

		public virtual void OnValueSaving(ValueSavingArgs valueSavingArgs)
		{
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueSavingHandler ValueSaving;

		protected bool FireOnValueSaving(ref T newValue)
		{
			ValueSavingArgs args = new ValueSavingArgs(newValue);
			OnValueSaving(args);
			if (!args.Cancel && ValueSaving != null)
			{
				ValueSaving(this, args);
			}
			newValue = args.NewValue;
			return !args.Cancel;
		}

		internal override void FireOnValueSaved()
		{
			// The current value is passed where the args name an old value.
			ValueSavedArgs args = new ValueSavedArgs(Value);
			OnValueSaved(args);
			if (ValueSaved != null)
			{
				ValueSaved(this, args);
			}
		}

		public virtual void OnValueSaved(ValueSavedArgs valueSavedArgs)
		{
			// Overrides must call this base method, or ClearModified is not run after a save.
			ClearModified();
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueSavedHandler ValueSaved;

		#endregion

		#region Value Access

		public virtual void SetValue(T val)
		{
			// Only this path checks ReadOnly; SetGeneralValue and SetLoadedValue write regardless.
			if (ReadOnly)
			{
				throw new InvalidOperationException(string.Format("An attempt to write to read-only setting {0} was needfully thwarted.", Name));
			}
			SetGeneralValue(val);
		}

		public virtual T GetValue()
		{
			object val = GetGeneralValue();
			if (val != null)
			{
				return (T)val;
			}
			return default(T);
		}

		public T Value
		{
			get
			{
				return GetValue();
			}
			set
			{
				SetValue(value);
			}
		}

		#endregion

		#region Changing

		protected bool FireOnValueChanging(ref T newValue)
		{
			ValueChangingArgs args = new ValueChangingArgs(newValue);
			OnValueChanging(args);
			if (this.Settings != null)
			{
				// The owner sees the value as passed in, before this value's own hook could edit
				// NewValue, and can only veto; its own NewValue edits are not carried back.
				args.Cancel |= !this.Settings.FireOnValueChanging(this, newValue);
			}
			if (!args.Cancel && ValueChanging != null)
			{
				ValueChanging(this, args);
			}
			newValue = args.NewValue;
			return !args.Cancel;
		}

		public virtual void OnValueChanging(ValueChangingArgs valueChangingArgs)
		{
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueChangingHandler ValueChanging;

		protected void FireOnValueChanged(T oldValue)
		{
			ValueChangedArgs args = new ValueChangedArgs(oldValue);
			OnValueChanged(args);
			// The owner's ValueChanged is raised between this value's hook and this value's own
			// subscribers.
			if (this.Settings != null)
			{
				this.Settings.FireOnValueChanged(this, oldValue);
			}
			if (ValueChanged != null)
			{
				ValueChanged(this, args);
			}
		}

		public virtual void OnValueChanged(ValueChangedArgs valueChangedArgs)
		{
		}

		[field: Clone(CloneAction.Skip)]
		public event ValueChangedHandler ValueChanged;

		#endregion

		public T DefaultValue
		{
			get
			{
				return (T)GetDefaultValue();
			}
		}

		/// <summary>
		/// Lets the setting stand in for its value, e.g. int x = setting; a null setting throws
		/// NullReferenceException.
		/// </summary>
		public static implicit operator T(SettingsValue<T> setting)
		{
			return setting.GetValue();
		}

		public override bool IsDefaultValue()
		{
			// Uses object.Equals, so for reference types without an Equals override only the same
			// instance counts as the default.
			return object.Equals(Value, DefaultValue);
		}

		#region Nested Types

		public class ValueLoadingArgs : ValueChangingArgs
		{
			public ValueLoadingArgs(T newValue) : base(newValue)
			{
			}
		}

		public class ValueLoadedArgs : ValueChangedArgs
		{
			public ValueLoadedArgs(T oldValue) : base(oldValue)
			{
			}
		}

		public class ValueSavingArgs : ValueChangingArgs
		{
			public ValueSavingArgs(T newValue) : base(newValue)
			{
			}
		}

		public class ValueSavedArgs : ValueChangedArgs
		{
			public ValueSavedArgs(T oldValue) : base(oldValue)
			{
			}
		}

		public class ValueChangingArgs
		{
			public T NewValue;
			public bool Cancel;

			public ValueChangingArgs(T newValue)
			{
				Cancel = false;
				NewValue = newValue;
			}
		}

		public class ValueChangedArgs
		{
			public readonly T OldValue;

			public ValueChangedArgs(T oldValue)
			{
				OldValue = oldValue;
			}
		}

		public delegate void ValueChangedHandler(SettingsValue<T> setting, ValueChangedArgs valueChangedArgs);
		public delegate void ValueChangingHandler(SettingsValue<T> setting, ValueChangingArgs valueChangingArgs);
		public delegate void ValueLoadedHandler(SettingsValue<T> setting, ValueLoadedArgs valueLoadedArgs);
		public delegate void ValueLoadingHandler(SettingsValue<T> setting, ValueLoadingArgs valueLoadingArgs);
		public delegate void ValueSavedHandler(SettingsValue<T> setting, ValueSavedArgs valueSavedArgs);
		public delegate void ValueSavingHandler(SettingsValue<T> setting, ValueSavingArgs valueSavingArgs);

		#endregion
	} // end class
}
