/*
 * Message kinds; MultiAddressProperty matches their ordinals to a combobox index.
 */
namespace Outlook2010Tools
{
    public enum MessageTypes
    {
        Faxnumber,
        Emailaddress,
        Smsnumber
    }
}
