/*
 * Holds the outcome lines of server access checks and keeps a running count of error lines, so a
 * collection can report failure without scanning its items.
 */
using System.Collections.ObjectModel;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Configuration;

namespace WelleTec.Tools.Validation
{
    public class ServerAccessMessage
    {
        public ServerAccessMessage( string message, bool error )
        {
            this.message = message;
            this.error = error;
        }

        public string Message
        {
            get { return this.message; }
        }

        public bool Error
        {
            get { return this.error; }
        }

        public override string ToString()
        {
            // Error lines get an "ERROR:" prefix with no space between the prefix and the text.
            return string.Format( "{0}{1}", error ? "ERROR:" : string.Empty, message );
        }

        // Fields
        private readonly string message;
        private readonly bool error;
    }

    public class ServerAccessMessageCollection : Collection<ServerAccessMessage>
    {
        /// <summary>
        /// Add and Insert both pass through here, and Remove and RemoveAt pass through RemoveItem,
        /// which keeps errorCount in step for those calls.
        /// </summary>
        protected override void InsertItem( int index, ServerAccessMessage item )
        {
            if ( item.Error )
            {
                errorCount++;
            }

            base.InsertItem( index, item );
        }


        protected override void RemoveItem( int index )
        {
            if ( this[index].Error )
            {
                errorCount--;
            }

            base.RemoveItem( index );
        }

        public bool ContainsErrors
        {
            get { return ( errorCount > 0 ); }
        }

        // Fields
        private int errorCount = 0;
    }
}
