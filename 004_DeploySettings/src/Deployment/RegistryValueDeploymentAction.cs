/*
 * Copies one named registry value, under a key relative to the product base key, from the source
 * host to a target host. DoSourceAction reads the value into the data field and rewrites a string
 * of localhost or "." to the source host name. DoTargetAction writes that stored value to the same
 * key on the target, so the source action must run first.
 */
using System.IO;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace DeploySettings.Deployment
{
    internal class RegistryValueDeploymentAction : DeploymentAction
    {
        private readonly string keySubPath;
        private readonly string valueName;
        private readonly bool absolutizeRelativity;

        public RegistryValueDeploymentAction(string keySubPath, string valueName, bool absolutizeRelativity = true)
        {
            this.keySubPath = keySubPath;
            this.valueName = valueName;
            this.absolutizeRelativity = absolutizeRelativity;
        }
        #region Fields

        /// <summary>
        /// Holds the value read from the source between the two actions; it is null before
        /// DoSourceAction runs, or when the value is absent, since null is passed as the default.
        /// </summary>
        private object data;

        #endregion

        #region Public Properties

        public override string DisplayName
        {
            get { return valueName; }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Writing {0}.", DisplayName); }
        }

        #endregion

        #region Properties

        /// <summary>
        /// An empty keySubPath, as the root connection string actions use, addresses the base key
        /// itself.
        /// </summary>
        private string GetFullKey(string sourceHost)
        {
            return Path.Combine(ProductInfo.GetBaseRegKey(sourceHost), keySubPath);
        }

        #endregion

        #region Public Methods and Operators

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
                            {
                                string sourceFullKeyPath = GetFullKey(sourceHost);
                                data = RegistryUtil.GetValue(sourceFullKeyPath, valueName, null);
                                if (absolutizeRelativity && data is string)
                                {
                                    data = AbsolutizeRelativity(data.ToString(), sourceHost);
                                }

                                GoSlowly();
                            });
        }

        public override Task DoTargetAction(string targetHost)
        {

            return Task.Run(() =>
                            {
                                string targetFullKeyPath = GetFullKey(targetHost);
                                RegistryUtil.SetValue(targetFullKeyPath, valueName, data);
                                GoSlowly();
                            });
        }

        #endregion
    }
}
