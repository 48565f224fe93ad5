namespace Fax.IO
{
    /// <summary>
    /// This type expresses byte order of multi-byte numeric structures.
    /// </summary>
    public enum Endian { Little, Big }
}
