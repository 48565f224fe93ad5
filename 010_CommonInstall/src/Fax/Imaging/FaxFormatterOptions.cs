/*
 * Options that ApplyOptions acts on only when the chosen work has a scale of 1.0; StretchToFill
 * then scales the source to fill the target's content area.
 */
using System;

namespace Fax.Imaging
{
    [Serializable]
    public class FaxFormatterOptions
    {
        public FaxFormatterOptions()
        {
            StretchToFill = false;
            HorizontalAlignment = HorizontalAlignment.Left;
            VerticalAlignment = VerticalAlignment.Top;
        }

        public bool StretchToFill { get; set; }

        public HorizontalAlignment HorizontalAlignment { get; set; }

        public VerticalAlignment VerticalAlignment { get; set; }
    }
}
