/*
 * Formats that IDocumentService.GetAs accepts, with Tiff as the zero default.
 */
namespace Fax.WebApi.Connector
{
    public enum DocumentFileFormat
    {
        Tiff,
        Pdf
    }
}
