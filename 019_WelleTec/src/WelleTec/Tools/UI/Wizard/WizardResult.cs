/*
 * Wizard navigation result with explicit values: None 0, Back 1, Next 2.
 */
namespace WelleTec.Tools.UI.Wizard
{
	public enum WizardResult
	{
		None = 0,
		Back = 1,
		Next = 2
	}
}
