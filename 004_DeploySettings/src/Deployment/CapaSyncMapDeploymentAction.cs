/*
 * Copies CapaSync mapping stylesheets from a source host to a target host. DoSourceAction reads
 * every subkey under the source's CapaSync\Mappings registry key into MapFiles, taking the
 * subkey's last path segment as the map name and its XsltFile value as the stylesheet path.
 * DoTargetAction must run afterwards. For each map it copies the file into the target's
 * CapaSync\config folder under a name not already taken, then points the target's matching
 * XsltFile registry value at the new copy. CurrentMap holds the map being copied, so
 * TargetActionDescription can name it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using WelleTec.Tools.Configuration;
using WelleTec.Tools.Registry;

namespace DeploySettings.Deployment
{
    public class CapaSyncMapDeploymentAction : DeploymentAction
    {
        public CapaSyncMapDeploymentAction()
        {
            // Starts with an empty map so TargetActionDescription can be read before any copy
            // begins; Path.GetFileName of the null XsltFile returns null.
            CurrentMap = new MapFile();
        }

        public MapFile CurrentMap { get; set; }
        public override string DisplayName
        {
            get { return "Locating and copying map files."; }
        }

        public List<MapFile> MapFiles { get; set; }

        public override string SourceActionDescription
        {
            get { return "Locating and map files."; }
        }

        public override string TargetActionDescription
        {
            get { return string.Format("Copying map file {0} to target", Path.GetFileName(CurrentMap.XsltFile)); }
        }

        public override Task DoSourceAction(string sourceHost)
        {
            return Task.Run(() =>
            {
                // Rebuilt on each call, so a repeated source pass replaces the list rather than
                // appending to it.
                MapFiles = new List<MapFile>();
                var fullKey = GetFullKey(sourceHost);
                foreach (var sourceMapName in RegistryUtil.GetSubPaths(fullKey, true)) {
                    MapFiles.Add(new MapFile {MapName = Path.GetFileName(sourceMapName), XsltFile = RegistryUtil.GetValue(sourceMapName, "XsltFile", "")});
                }
            });
        }

        public override Task DoTargetAction(string targetHost)
        {
            return Task.Run(() =>
            {
                var fullPath = GetFullPath(targetHost);
                foreach (var map in MapFiles)
                {
                    CurrentMap = map;
                    var fileFullPath = Path.Combine(fullPath, Path.GetFileName(map.XsltFile));
                    //  Make sure that file doesn't exist.
                    const string expression = " \\(([0-9])\\)";
                    var fileName = Path.GetFileNameWithoutExtension(fileFullPath);
                    // Strips a one-digit copy suffix such as " (2)" from the base name so
                    // numbering restarts from the plain name. For example, "Map (2).xslt" becomes
                    // "Map"; if "Map (2).xslt" already exists in the target folder, the loop tries
                    // "Map (2).xslt" and then "Map (3).xslt". A two-digit suffix such as " (12)"
                    // is not matched.
                    fileName = Regex.Replace(fileName, expression, match => "");
                    var i = 1;
                    while (File.Exists(fileFullPath)) {
                        i++;
                        var subName = string.Format("{0} ({1}){2}", fileName, i, Path.GetExtension(fileFullPath));
                        fileFullPath = Path.Combine(Path.GetDirectoryName(fileFullPath), subName);
                    }

                    // The copy reads from the path exactly as recorded in the source registry, and
                    // the target registry value is written only after the copy succeeds.
                    File.Copy(map.XsltFile, fileFullPath);
                    RegistryUtil.SetValue(Path.Combine(GetFullKey(targetHost), map.MapName), "XsltFile", fileFullPath);
                }
            });
        }

        private string GetFullPath(string host)
        {
            return Path.Combine(ProductInfo.GetBaseFolder(host), "CapaSync\\config");
        }

        protected string GetFullKey(string sourceHost)
        {
            return Path.Combine(ProductInfo.GetBaseRegKey(sourceHost), "CapaSync\\Mappings");
        }
    }

    public class MapFile
    {
        public string XsltFile { get; set; }
        public string MapName { get; set; }
    }
}
