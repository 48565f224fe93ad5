/*
 * Holds a GUID-identified token with an expiration time, an owner id and a User navigation
 * property.
 */
using System;

namespace GrapplerService
{
    public class AuthToken
    {
        public long ID { get; set; }
        public System.Guid TokenGUID { get; set; }
        public System.DateTime ExpirationTime { get; set; }
        public int OwnerId { get; set; }
        public virtual User User { get; set; }
    }
}
