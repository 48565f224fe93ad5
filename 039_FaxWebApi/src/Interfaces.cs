/*
 * Declares small property contracts: settable allowed and enabled flags, a read-only string
 * identifier, a read-only download link, and a page's pixel size with horizontal and vertical
 * resolution and a scale.
 */
namespace Fax.WebApi
{
    public interface IAllowableSetting
    {
        bool IsAllowed { get; set; }
    }

    public interface IDownloadableResult
    {
        string DownloadUrl { get; }
    }

    public interface IEnablableSetting
    {
        bool IsEnabled { get; set; }
    }

    public interface IId
    {
        string Id { get; }
    }

    public interface IPage
    {
        int PixelWidth { get; set; }
        int PixelHeight { get; set; }
        double HorizontalResolution { get; set; }
        double VerticalResolution { get; set; }
        double Scale { get; set; }
    }
}
