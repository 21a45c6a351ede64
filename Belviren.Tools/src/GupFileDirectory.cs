/*
 * File and folder helpers: the add-in's temporary folder and file names, safe file names,
 * deleting (optionally wiping) files and folders, writability checks and zip archives.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
    public static class GupFileDirectory
    {
        /// <summary>Name of the add-in's folder inside the user's temporary folder.</summary>
        public const string cTempFilePathName = "BelvirenTemp";

        /// <summary>Longest complete file name the file system APIs accept.</summary>
        public const int cMaxPath = 260;

        public static readonly string PathSign = Path.DirectorySeparatorChar.ToString();

        public static string GetAppDataPath()
        {
            return System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
        }

        /// <summary>The add-in's temporary folder, or a new unique folder inside it; created when missing.</summary>
        public static string GetGpg4oTempPath(bool useUniqueSubDir = false)
        {
            string path = Path.Combine(Path.GetTempPath(), cTempFilePathName);
            if (useUniqueSubDir)
            {
                path = Path.Combine(path, cTempFilePathName + "_" + Guid.NewGuid().ToString("N"));
            }
            MakeDir(path);
            return path;
        }

        /// <summary>A new, not yet existing file name in the add-in's temporary folder.</summary>
        public static string GetGpgp4oTempFilename()
        {
            return Path.Combine(GetGpg4oTempPath(), Guid.NewGuid().ToString("N") + ".tmp");
        }

        public static bool MakeDir(string path)
        {
            try
            {
                Directory.CreateDirectory(path);
                return true;
            }
            catch (Exception ex)
            {
                GupLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>Deletes the folder with everything in it; failures are logged when logErrors is set.</summary>
        public static bool DeleteDirectory(string path, bool logErrors = true)
        {
            try
            {
                if (!string.IsNullOrEmpty(path) && Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
                return true;
            }
            catch (Exception ex)
            {
                if (logErrors)
                {
                    GupLogger.LogException(ex);
                }
                return false;
            }
        }

        /// <summary>
        /// Deletes the file; with wipe its content is overwritten with zeros first (temporary files
        /// may hold decrypted data). Failures are logged, or thrown when throwException is set.
        /// </summary>
        public static bool DeleteFile(string fileName, bool wipe, bool throwException = false)
        {
            try
            {
                if (string.IsNullOrEmpty(fileName) || !File.Exists(fileName))
                {
                    return true;
                }
                File.SetAttributes(fileName, FileAttributes.Normal);
                if (wipe)
                {
                    using (var stream = new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
                    {
                        var zeros = new byte[64 * 1024];
                        for (long left = stream.Length; left > 0; left -= zeros.Length)
                        {
                            stream.Write(zeros, 0, (int)Math.Min(left, zeros.Length));
                        }
                        stream.Flush(true);
                    }
                }
                File.Delete(fileName);
                return true;
            }
            catch (Exception ex)
            {
                if (throwException)
                {
                    throw;
                }
                GupLogger.LogException(ex);
                return false;
            }
        }

        /// <summary>Replaces the characters a file name (or, with isPath, a path) may not hold by replaceChar.</summary>
        public static string NormalizeFileOrPathName(string name, char replaceChar = '_', bool isPath = false)
        {
            if (string.IsNullOrEmpty(name))
            {
                return name;
            }
            char[] invalid = isPath ? Path.GetInvalidPathChars() : Path.GetInvalidFileNameChars().Concat(new[] { '\\', '/', ':', '*', '?', '"', '<', '>', '|' }).ToArray();
            var sb = new StringBuilder(name.Length);
            foreach (char c in name)
            {
                sb.Append(invalid.Contains(c) || char.IsControl(c) ? replaceChar : c);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Makes the file part of a complete file name safe: characters a file name may not hold
        /// become replaceChar, '#' becomes replaceHash.
        /// </summary>
        public static string NormalizeCompleteFileName(string completeFileName, char replaceChar = '_', char replaceHash = '_')
        {
            if (string.IsNullOrEmpty(completeFileName))
            {
                return completeFileName;
            }
            string fileName = Path.GetFileName(completeFileName);
            string dir = completeFileName.Substring(0, completeFileName.Length - fileName.Length);
            return dir + NormalizeFileOrPathName(fileName, replaceChar, false).Replace('#', replaceHash);
        }

        public static string CombineCompleteFileName(string path, string fileName, bool normalize)
        {
            return Path.Combine(path, normalize ? NormalizeFileOrPathName(fileName, '_', false) : fileName);
        }

        /// <summary>How many characters the complete file name is too long (0 or less: it fits).</summary>
        public static int FilePathIsXTooLong(string completeFileName)
        {
            return (completeFileName ?? string.Empty).Length - cMaxPath;
        }

        /// <summary>The short (8.3) form of a path; file systems without short names keep the full path.</summary>
        public static string GetShortPathname(string path)
        {
            return Path.GetFullPath(path);
        }

        /// <summary>"name.ext" becomes the first free "name (n).ext".</summary>
        public static string IncrementFileName(string completeFileName)
        {
            string dir = Path.GetDirectoryName(completeFileName) ?? string.Empty;
            string name = Path.GetFileNameWithoutExtension(completeFileName);
            string ext = Path.GetExtension(completeFileName);
            string result = completeFileName;
            for (int i = 1; File.Exists(result); i++)
            {
                result = Path.Combine(dir, string.Format("{0} ({1}){2}", name, i, ext));
            }
            return result;
        }

        /// <summary>The text of a file, in the given encoding or, without one, as its byte order mark says (else UTF-8).</summary>
        public static string GetContent(string fileName, Encoding encoding)
        {
            return encoding == null ? File.ReadAllText(fileName) : File.ReadAllText(fileName, encoding);
        }

        public static bool IsFileWriteable(string fileName)
        {
            try
            {
                if (!File.Exists(fileName))
                {
                    return IsDirectoryWriteable(Path.GetDirectoryName(Path.GetFullPath(fileName)));
                }
                using (new FileStream(fileName, FileMode.Open, FileAccess.Write, FileShare.None))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        public static bool IsDirectoryWriteable(string path)
        {
            try
            {
                string probe = Path.Combine(path, Guid.NewGuid().ToString("N") + ".tmp");
                using (File.Create(probe, 1, FileOptions.DeleteOnClose))
                {
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>Packs the folder's files into a zip archive (replacing an existing one when overwrite is set).</summary>
        public static void CreateZip(string zipFileName, string sourceDir, bool overwrite = true, bool includeBaseDirectory = false)
        {
            if (overwrite && File.Exists(zipFileName))
            {
                File.Delete(zipFileName);
            }
            ZipFile.CreateFromDirectory(sourceDir, zipFileName, CompressionLevel.Optimal, includeBaseDirectory);
        }

        /// <summary>Unpacks the archive into the folder, replacing files of the same name.</summary>
        public static void UnpackZip(string zipFileName, string targetDir)
        {
            string root = Path.GetFullPath(targetDir);
            using (ZipArchive archive = ZipFile.OpenRead(zipFileName))
            {
                foreach (ZipArchiveEntry entry in archive.Entries)
                {
                    string target = Path.GetFullPath(Path.Combine(root, entry.FullName.Replace('\\', '/')));
                    if (entry.FullName.EndsWith("/") || entry.FullName.EndsWith("\\"))
                    {
                        Directory.CreateDirectory(target);
                        continue;
                    }
                    Directory.CreateDirectory(Path.GetDirectoryName(target));
                    entry.ExtractToFile(target, true);
                }
            }
        }
    }
}
