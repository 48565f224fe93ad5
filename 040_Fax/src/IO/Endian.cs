using System;

namespace Fax.IO
{
    /// <summary>
    /// Enum used to supply the byte order for converting to and from Internet network byte order.
    /// </summary>
    public enum Endian
    {
        /// <summary>Little Endian (Intel byte order)</summary>
        Little,
        /// <summary>Big Endian (Network byte order)</summary>
        Big
    }
}
