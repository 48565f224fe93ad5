/*
 * Bit flags naming where a drop line can sit relative to a node.
 */
using System;

namespace Fax.WinForms.DragDrop
{
    [Flags]
    public enum DropLinePosition
    {
        None = 0,
        OnNode = 1,
        AboveNode = 2,
        BelowNode = 4,
        /// <summary>
        /// Combines all three positions, so its value is 7.
        /// </summary>
        All = OnNode | AboveNode | BelowNode,
    }
}
