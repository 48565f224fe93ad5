/*
 * Flag bits for feature actions. Each member is a distinct power of two, so actions combine with
 * OR; None is 0.
 */
namespace CommonInstall.Features
{
    using System;


    [Flags]
    public enum FeatureActions
    {
        None = 0x00,

        Prepare = 0x01,
        Install = 0x02,
        Configure = 0x04,
        Deconfigure = 0x08,
        Uninstall = 0x10,
        Unprepare = 0x20
    }
}
