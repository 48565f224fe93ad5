/*
 * Carries the messages from a failed server access check inside an exception, with a localized
 * default text when no primary message is given.
 */
using System;
using System.Collections.Generic;

using WelleTec.Tools.Localization;
using WelleTec.Tools.Registry;
using WelleTec.Tools.Configuration;

namespace WelleTec.Tools.Validation
{
    public class ServerAccessException : Exception
    {
        /// <summary>
        /// Static field initializers run before this body, so loc is ready when the default message
        /// is loaded.
        /// </summary>
        static ServerAccessException()
        {
            defaultMessage = loc.Get( "DefaultMessage", "Unable to access WelleTec server." );
        }

        /// <summary>
        /// Copies the sequence into its own collection so Messages.ContainsErrors reflects it; a
        /// null sequence throws.
        /// </summary>
        public ServerAccessException(string primaryMessage, IEnumerable<ServerAccessMessage> messages) : base(primaryMessage)
        {
            foreach(ServerAccessMessage msg in messages)
            {
                this.messages.Add(msg);
            }
        }

        public ServerAccessException(IEnumerable<ServerAccessMessage> messages) : this(defaultMessage, messages)
        {
        }

        public ServerAccessMessageCollection Messages
        {
            get { return this.messages; }
        }

        private readonly ServerAccessMessageCollection messages = new ServerAccessMessageCollection();

        // Localization
        private static readonly string defaultMessage;
        
        private static readonly Localizer loc = new Localizer();
    }
}
