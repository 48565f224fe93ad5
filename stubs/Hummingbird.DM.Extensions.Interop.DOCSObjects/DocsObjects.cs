// Stand-in for Hummingbird.DM.Extensions.Interop.DOCSObjects (the DM client's object model COM interop, vendor):
// the types that RFeDocsOMExtender's own DOCSObjects interfaces (021 src/Hummingbird) name but do not hold,
// only the members RFeDocsOMExtender calls. The DM client implements them; here an example plays its part.
namespace Hummingbird.DM.Extensions.Interop.DOCSObjects
{
    /// <summary>Error information base of the DM objects; RFeDocsOMExtender calls none of its members.</summary>
    public interface IOMErrInfo
    {
    }

    /// <summary>A profile's columns by name (IProfile.Columns).</summary>
    public interface Columns
    {
        Column this[object index] { get; }
    }

    public interface Column
    {
        object Value { get; set; }
    }

    /// <summary>The library's application (file type) list (ILibrary.AppInformation), indexed from 1.</summary>
    public interface Applications
    {
        int Count { get; }
        AppInformation this[object index] { get; }
    }

    public interface AppInformation
    {
        string ID { get; }
        string DefaultExtension { get; }
    }

    /// <summary>The library's forms (ILibrary.Forms); RFeDocsOMExtender calls none of its members.</summary>
    public interface DOCSForms
    {
    }

    /// <summary>Progress sink of IVersion.UploadFile; RFeDocsOMExtender passes none.</summary>
    public interface DocTransferNotify
    {
    }
}
