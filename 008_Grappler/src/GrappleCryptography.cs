using WelleTec.Api.Common;

namespace Grappler
{
    /// <summary>
    /// Thin wrapper over the server's own text encryption so callers do not touch the WelleTec API
    /// directly.
    /// </summary>
    public static class GrappleCryptography
    {
        /// <summary>
        /// Output is produced by the fixed-length routine with the literal length 33; values passed
        /// to Decrypt should come from this method.
        /// </summary>
        public static string Encrypt( string text )
        {
            // The key is fetched on every call, so a key change on the server applies to the next
            // call.
            return RFApi32.strEncryptFixedLen( text, RFApi32.GetEncryptionKey(), 33 );
        }

        /// <summary>
        /// Uses the same key source as Encrypt, so text encrypted under a different key will not
        /// round-trip.
        /// </summary>
        public static string Decrypt( string text )
        {
            return RFApi32.strDecrypt( text, RFApi32.GetEncryptionKey() );
        }
    }
}
