/*
 * Serializable license kinds from Evaluation (0) to Development (4). The type and every member are
 * ComVisible(false), so COM does not see them.
 */
namespace Lorvidex.Solo.Serialization
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [ComVisible(false)]
    public enum LicenseType
    {
        [ComVisible(false)]
        Evaluation,
        [ComVisible(false)]
        Demo,
        [ComVisible(false)]
        Production,
        [ComVisible(false)]
        Backup,
        [ComVisible(false)]
        Development
    }
}
