/*
 * Base type for one step of a settings deployment: each action supplies its display texts, and
 * DoSourceAction gathers what it needs from the source host before DoTargetAction applies it to a
 * target host.
 */
using System;
using System.Threading.Tasks;

namespace DeploySettings.Deployment
{
    public abstract class DeploymentAction
    {
        #region Properties

        public abstract string DisplayName { get; }

        public abstract string SourceActionDescription { get; }

        public abstract string TargetActionDescription { get; }

        #endregion

        #region Public Methods and Operators

        public abstract Task DoSourceAction(string sourceHost);

        public abstract Task DoTargetAction(string targetHost);

        #endregion

        #region Methods

        protected static void GoSlowly()
        {
        }
        /// <summary>
        /// Replaces a whole value of "localhost" (any case) or "." with the source host name;
        /// "localhost\SQL" is returned unchanged.
        /// </summary>
        protected string AbsolutizeRelativity(string text, string sourceHost)
        {
            return String.Compare(text, "localhost", StringComparison.OrdinalIgnoreCase) == 0 || text == "." ? sourceHost : text;
        }
        #endregion
    }
}
