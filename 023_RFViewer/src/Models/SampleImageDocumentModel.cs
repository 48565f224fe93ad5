/*
 * Declares no members, so every behaviour comes from ImageDocumentModel.
 */
namespace RFViewer.Models
{
    public class SampleImageDocumentModel : ImageDocumentModel
    {
    }
}
