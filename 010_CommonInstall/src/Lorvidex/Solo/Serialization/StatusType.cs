/*
 * Serializable activation status, Activated (0) or Deactivated (1), hidden from COM on the type
 * and on each member.
 */
namespace Lorvidex.Solo.Serialization
{
    using System;
    using System.Runtime.InteropServices;

    [Serializable]
    [ComVisible(false)]
    public enum StatusType
    {
        [ComVisible(false)]
        Activated,
        [ComVisible(false)]
        Deactivated
    }
}
