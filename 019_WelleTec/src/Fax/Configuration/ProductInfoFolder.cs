/*
 * Selects which of the four ProductInfo paths GetFolder returns.
 */
namespace Fax.Configuration
{
  public enum ProductInfoFolder
  {
    Data,
    Bin,
    Install,
    Settings
  }
}
