/*
 * Flags for Item, Children and Contents; All is 0x07 and None is zero.
 */
using System;

namespace Fax.Localization
{
    [Flags]
    public enum TreeLocalizerItemMode
    {
        None = 0x00,
        Item = 0x01,
        Children = 0x02,
        Contents = 0x04,

        All = Item | Children | Contents
    }
}
