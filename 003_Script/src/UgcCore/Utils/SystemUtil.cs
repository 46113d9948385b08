using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace UgcCore.Utils
{
    /// <summary>
    /// File helpers: directory copy and MD5 digests as 32 lower-case hex characters, the form the
    /// audio keys and cached file names use.
    /// </summary>
    public static class SystemUtil
    {
        /// <summary>
        /// Copies every file and subfolder of sourceDir into targetDir, creating it when missing
        /// and overwriting files of the same name.
        /// </summary>
        public static void CopyDirectory(string sourceDir, string targetDir)
        {
            Directory.CreateDirectory(targetDir);
            foreach (string file in Directory.GetFiles(sourceDir))
            {
                File.Copy(file, Path.Combine(targetDir, Path.GetFileName(file)), true);
            }

            foreach (string dir in Directory.GetDirectories(sourceDir))
            {
                CopyDirectory(dir, Path.Combine(targetDir, Path.GetFileName(dir)));
            }
        }

        public static string GetMD5(byte[] data)
        {
            using (MD5 md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(data));
            }
        }

        /// <summary>
        /// Also callable as path.GetMD5HashFromFile().
        /// </summary>
        public static string GetMD5HashFromFile(this string fileName)
        {
            using (FileStream file = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            using (MD5 md5 = MD5.Create())
            {
                return ToHex(md5.ComputeHash(file));
            }
        }

        private static string ToHex(byte[] hash)
        {
            StringBuilder sb = new StringBuilder(hash.Length * 2);
            foreach (byte b in hash)
            {
                sb.Append(b.ToString("x2"));
            }

            return sb.ToString();
        }
    }
}
