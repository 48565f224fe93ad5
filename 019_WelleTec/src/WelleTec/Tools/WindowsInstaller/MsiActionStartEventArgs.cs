/*
 * Event data for an installer action-start message: a time, a name and a description, split out of
 * the raw text by ParseMessage.
 */
namespace Fax.WindowsInstaller
{
    public class MsiActionStartEventArgs : MsiEventArgs
    {
        #region Properties
        private readonly string time;
        private readonly string name;
        private readonly string description;

        #endregion
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="MsiActionStartEventArgs"/> class.
        /// </summary>
        /// <param name="time">The time.</param>
        /// <param name="name">The name.</param>
        /// <param name="description">The description.</param>
        public MsiActionStartEventArgs(string time, string name, string description)
        {
            this.time = time;
            this.name = name;
            this.description = description;
        }

        #endregion

        public string Time
        {
            get { return this.time; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string Description
        {
            get { return this.description; }
        }

        /// <summary>
        /// Returns null when the text does not fit "time: name. description". Example: "T1: Alpha.
        /// Copying files" gives colon 2 and name start 4. The ". " is at 9, so name is "Alpha", and
        /// the description starts at 11 with "Copying files".
        /// </summary>
        public static MsiActionStartEventArgs ParseMessage(string message)
        {
            MsiActionStartEventArgs eventArgs = null;

            if (!string.IsNullOrEmpty(message))
            {
                //          v- : 
                //Time: Compon. Descrip. (Action 1 of x): Usually is the component name...
                int colon = message.IndexOf(": ");
                int compName = colon + 2;

                // A ": " at index 0, or none at all (-1), is rejected, so the time is never empty.
                if (colon > 0)
                {
                    string time = message.Substring(0, colon);

                    int period = message.IndexOf(". ", compName);
                    int description = period + 2;

                    // The period must come after the name start, which keeps the name non-empty.
                    if (period > compName)
                    {
                        string componentname = message.Substring(compName, period - compName);

                        // Text must follow ". "; a message ending right after it yields null.
                        if (message.Length > description)
                        {
                            string desc = message.Substring(description);
                            eventArgs = new MsiActionStartEventArgs(time, componentname, desc);
                        }
                    }
                }
            }

            return eventArgs;
        }
    }
}
