namespace Fax.XamlTools
{
    public abstract partial class ModelProperty<TModel, TBacking>
    {
        /// <summary>Stores the value through the backing property.</summary>
        private void SetValue(TModel value)
        {
            this.BackingValue = value;
        }
    }
}
