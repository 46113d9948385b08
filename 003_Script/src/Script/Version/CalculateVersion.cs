/*
 * Holds the client version, parsed from ClientVersion.Version, and a resource version read as an
 * integer from a file named "version" under the data root. ParseVersion() fills both and must run
 * before they are read. SaveToLocalVersion overwrites that file with a raw string.
 */
using System.IO;
using Script.Manager.Config;
using UnityEngine;

namespace Script.Version
{

    public class GameVersion
    {
        public static VersionData LocalVersion = new VersionData();
        public static int ResVersion = 0;

        public const string VersionFileName = "version";


        public static bool HasVersionFile()
        {
            return File.Exists(GetVersionFilePath());
        }

        public static void ParseVersion()
        {
            LocalVersion = ParseVersion(ClientVersion.Version);
            if (File.Exists(GetVersionFilePath()))
            {
                try
                {
                    string versionStr = File.ReadAllText(GetVersionFilePath());
                    // An empty file reads as 0; text that is not an integer also gives 0 and
                    // deletes the file, so the next run treats it as missing.
                    ResVersion = string.IsNullOrEmpty(versionStr) ? 0 : int.Parse(versionStr);
                }
                catch (System.Exception e)
                {
                    ResVersion = 0;
                    File.Delete(GetVersionFilePath());
                }

            }
            else
                ResVersion = 0;
        }

        private static string GetVersionFilePath()
        {
            return Path.Combine(GameConfigData.GetDataRootPath(), VersionFileName);
        }

        public static VersionData ParseVersion(string versionData)
        {
            try
            {
                string[] arVer = versionData.Split('.');
                VersionData data = new VersionData();
                // Fewer than two parts returns zeros; two parts reach arVer[2], throw, and the
                // catch also returns zeros. Only three or more parts fill the fields: "1.4.2"
                // gives 1, 4, 2, and extra parts are ignored. A null string also ends in zeros.
                if (arVer.Length < 2)
                    return data;
                data.GameVersion = int.Parse(arVer[0]);
                data.FeatureVersion = int.Parse(arVer[1]);
                data.InnverVersion = int.Parse(arVer[2]);
                return data;
            }
            catch (System.Exception e)
            {
                return new VersionData();
            }
        }

        public static void SaveToLocalVersion(string versionData)
        {
            // The next ParseVersion reads this as an integer, so anything else gets deleted then.
            File.WriteAllText(GetVersionFilePath(), versionData);
        }

    }

    public class VersionData
    {
        public int GameVersion;
        public int FeatureVersion;
        public int InnverVersion;

        public override string ToString()
        {
            // Formats as "1.4.2".
            return string.Format("{0}.{1}.{2}", GameVersion, FeatureVersion, InnverVersion);
        }
    }

}
