/*
 * Copies a registry key tree under the product base key from the source host to a target host.
 * DoSourceAction records the source host; DoTargetAction resolves the key on both hosts and calls
 * CopyKey, which recurses through the subkeys. Root values can be left out, and named values and
 * subkeys can be excluded. String values equal to localhost or "." are rewritten to the source
 * host name. Nothing is deleted on the target, so values and subkeys that exist only there remain.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace DeploySettings.Deployment
{
    internal class RegistryKeyDeploymentAction : DeploymentAction
    {
        private readonly string keySubPath;
        private readonly bool absolutizeRelativity;

        public RegistryKeyDeploymentAction(string keySubPath, bool absolutizeRelativity = true)
        {
            this.keySubPath = keySubPath;
            this.absolutizeRelativity = absolutizeRelativity;
            // Defaults are to copy root values and exclude nothing. The exclusion arrays must stay
            // non-null, because CopyKey calls All on them.
            IncludeRootValues = true;
            ExcludeKeys = new string[0];
            ExcludeValues = new string[0];
        }
        #region Properties

        public override string DisplayName
        {
            get { return Path.GetFileName(keySubPath); }
        }

        public override string SourceActionDescription
        {
            get { return string.Format("Reading {0}.", DisplayName); }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Writing {0}.", DisplayName); }
        }

        public bool IncludeRootValues { get; set; }
        public string[] ExcludeKeys { get; set; }
        public string[] ExcludeValues { get; set; }

        #endregion

        #region Properties

        protected string GetFullKey(string sourceHost)
        {
            return Path.Combine(ProductInfo.GetBaseRegKey(sourceHost), keySubPath);
        }

        #endregion

        #region Public Methods and Operators

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
                            {
                                SourceHost = sourceHost;
                                GoSlowly();
                            });
        }

        protected string SourceHost { get; private set; }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
                            {
                                string sourceFullKeyPath = GetFullKey(SourceHost);
                                string targetFullKeyPath = GetFullKey(targetHost);

                                CopyKey(sourceFullKeyPath, targetFullKeyPath, IncludeRootValues);

                                GoSlowly();
                            });
        }

        /// <summary>
        /// includeValues affects only the key passed in; every recursive call passes true, so
        /// subkeys always get their values.
        /// </summary>
        protected void CopyKey(string fullSourceKey, string fullTargetKey, bool includeValues)
        {
            if (includeValues)
            {
                // ExcludeValues is checked at every depth, ignoring case, not only at the root
                // key.
                foreach (string sourceValueName in RegistryUtil.GetValueNames(fullSourceKey)
                                                               .Where(valueName => ExcludeValues.All(exclusion => String.Compare(valueName, exclusion, StringComparison.OrdinalIgnoreCase) != 0)))
                {
                    object value = RegistryUtil.GetValue(fullSourceKey, sourceValueName, null);
                    if (absolutizeRelativity && value is string)
                    {
                        value = AbsolutizeRelativity(value.ToString(), SourceHost);
                    }
                    RegistryUtil.SetValue(fullTargetKey, sourceValueName, value);
                }
            }
            

            // Each subkey name is joined onto both paths, so the target tree mirrors the source
            // layout; ExcludeKeys is matched by name at each depth.
            foreach (string subKeyName in RegistryUtil.GetSubPaths(fullSourceKey, false)
                                                      .Where(keyName => ExcludeKeys.All(exclusion => String.Compare(keyName, exclusion, StringComparison.OrdinalIgnoreCase) != 0)))
            {
                string sourceFullKeyPath = Path.Combine(fullSourceKey, subKeyName);
                string targetFullKeyPath = Path.Combine(fullTargetKey, subKeyName);
                CopyKey(sourceFullKeyPath, targetFullKeyPath, true);
            }
        }

        #endregion
    }
}
