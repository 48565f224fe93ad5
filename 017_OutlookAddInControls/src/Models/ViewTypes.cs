namespace OutlookAddInControls.Models
{
    /// <summary>Which recipient list an address is added to.</summary>
    public enum AddressTypes { To, Cc, Bcc }

    /// <summary>How the fax viewer scales the page: as the user zoomed it, to the window width, to fit, or 1:1.</summary>
    public enum ZoomStatus { None, Zoomed, ZoomToWidth, ZoomBestFit, FullSize }

    /// <summary>The annotation the fax viewer draws on the next mouse drag.</summary>
    public enum DrawType { None, Line, Rect, FilledRect, Ellipse, FillEllipse, Text }
}
