/*
 * Text helpers: building multi-line and separated texts, reading fields of gpg status lines
 * ("[GNUPG:] KEYWORD arg1 arg2 ..."; field 0 is "[GNUPG:]"), masking e-mail addresses for logs,
 * hashes of backups. FensatecString is the same class under its second name.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;

namespace Belviren.Tools
{
    public class GupString
    {
        public const string cNewLine = "\r\n";

        /// <summary>Prefix of gpg's status lines, the technical part of a result text.</summary>
        public const string cStatusLinePrefix = "[GNUPG:]";

        private static readonly Regex sEmail = new Regex(@"^[^@\s<>,;""]+@[^@\s<>,;""]+\.[^@\s<>,;"".]+$", RegexOptions.Compiled);

        /// <summary>Appends line on a new line of text; an empty line is added only with allowEmpty.</summary>
        public static void AddLine(ref string text, string line, bool allowEmpty = false)
        {
            if (string.IsNullOrEmpty(line) && !allowEmpty)
            {
                return;
            }
            text = string.IsNullOrEmpty(text) ? line ?? string.Empty : text + cNewLine + line;
        }

        /// <summary>Appends value to text, separated by separator when text is not empty.</summary>
        public static void AddCsv(ref string text, string value, string separator)
        {
            text = string.IsNullOrEmpty(text) ? value : text + separator + value;
        }

        /// <summary>The text with the additional information as a paragraph of its own.</summary>
        public static string AddAdditionalUserInfo(string text, string additionalInfo)
        {
            if (string.IsNullOrEmpty(additionalInfo))
            {
                return text ?? string.Empty;
            }
            return string.IsNullOrEmpty(text) ? additionalInfo : text.TrimEnd() + cNewLine + cNewLine + additionalInfo;
        }

        public static List<string> GetLines(string text, StringSplitOptions options = StringSplitOptions.None)
        {
            return (text ?? string.Empty).Split(new[] { "\r\n", "\n", "\r" }, options).ToList();
        }

        /// <summary>The line of text that holds the character at position (without its line break).</summary>
        public static string GetLine(string text, int position)
        {
            if (string.IsNullOrEmpty(text) || position < 0 || position >= text.Length)
            {
                return string.Empty;
            }
            int start = text.LastIndexOf('\n', position) + 1;
            int end = text.IndexOf('\n', position);
            if (end < 0)
            {
                end = text.Length;
            }
            return text.Substring(start, end - start).TrimEnd('\r');
        }

        /// <summary>The fields of a line split at separators (trimmed when trim is set).</summary>
        public static string[] GetLineInfoObjects(string line, char[] separators, bool trim, StringSplitOptions options = StringSplitOptions.None)
        {
            string[] fields = (line ?? string.Empty).Split(separators, options);
            if (trim)
            {
                fields = fields.Select(f => f.Trim()).Where(f => options != StringSplitOptions.RemoveEmptyEntries || f.Length > 0).ToArray();
            }
            return fields;
        }

        /// <summary>count fields of the line from field index on, joined by the first separator; empty when the line has fewer.</summary>
        public static string GetLineInfoSplited(string line, char[] separators, int index, int count)
        {
            string[] fields = GetLineInfoObjects(line, separators, true, StringSplitOptions.RemoveEmptyEntries);
            if (index >= fields.Length)
            {
                return string.Empty;
            }
            return string.Join(separators[0].ToString(), fields.Skip(index).Take(count));
        }

        /// <summary>The fields at the given indices of the line, joined by the first separator; missing ones are left out.</summary>
        public static string GetLineInfoSplited(string line, char[] separators, int[] indices)
        {
            string[] fields = GetLineInfoObjects(line, separators, true, StringSplitOptions.RemoveEmptyEntries);
            return string.Join(separators[0].ToString(), indices.Where(i => i >= 0 && i < fields.Length).Select(i => fields[i]));
        }

        /// <summary>The text without gpg's status lines.</summary>
        public static string RemoveTechnicalInfoFromMoreInfo(string text)
        {
            var lines = GetLines(text).Where(l => !l.TrimStart().StartsWith(cStatusLinePrefix, StringComparison.Ordinal));
            return string.Join(cNewLine, lines).TrimEnd();
        }

        /// <summary>The first maxLines non-empty lines of the text.</summary>
        public static string ReduceLineNumbers(string text, int maxLines)
        {
            return string.Join(cNewLine, GetLines(text, StringSplitOptions.RemoveEmptyEntries).Take(maxLines));
        }

        /// <summary>The text with separator after every blockSize characters ("ABCDEFGH", 4, " " gives "ABCD EFGH").</summary>
        public static string SplitToBlocks(string text, int blockSize, string separator)
        {
            if (string.IsNullOrEmpty(text) || blockSize <= 0)
            {
                return text;
            }
            var sb = new StringBuilder();
            for (int i = 0; i < text.Length; i += blockSize)
            {
                if (i > 0)
                {
                    sb.Append(separator);
                }
                sb.Append(text, i, Math.Min(blockSize, text.Length - i));
            }
            return sb.ToString();
        }

        /// <summary>Position of the ASCII text in data from start on, or -1.</summary>
        public static int FindStringInArray(byte[] data, int start, string text)
        {
            if (data == null || string.IsNullOrEmpty(text))
            {
                return -1;
            }
            byte[] pattern = Encoding.ASCII.GetBytes(text);
            for (int i = Math.Max(0, start); i <= data.Length - pattern.Length; i++)
            {
                int j = 0;
                while (j < pattern.Length && data[i + j] == pattern[j])
                {
                    j++;
                }
                if (j == pattern.Length)
                {
                    return i;
                }
            }
            return -1;
        }

        public static bool IsValidEmail(string address)
        {
            return !string.IsNullOrEmpty(address) && sEmail.IsMatch(address.Trim());
        }

        /// <summary>Keeps the first visibleChars characters and masks the rest ("john@x.org", 3, '*' gives "joh*******").</summary>
        public static string CryptString(string text, int visibleChars = 3, char mask = '*')
        {
            if (string.IsNullOrEmpty(text) || text.Length <= visibleChars)
            {
                return text;
            }
            return text.Substring(0, visibleChars) + new string(mask, text.Length - visibleChars);
        }

        /// <summary>MD5 (hex, upper case) over name, size and last write time of a file.</summary>
        public static string GetMD5FileHashAttributes(string fileName)
        {
            var info = new FileInfo(fileName);
            return info.Exists ? Md5(AttributesOf(info, info.DirectoryName)) : string.Empty;
        }

        /// <summary>MD5 (hex, upper case) over names, sizes and last write times of all files below a folder.</summary>
        public static string GetMD5DirHashAttributes(string path)
        {
            var dir = new DirectoryInfo(path);
            if (!dir.Exists)
            {
                return string.Empty;
            }
            var sb = new StringBuilder();
            foreach (FileInfo info in dir.GetFiles("*", SearchOption.AllDirectories).OrderBy(f => f.FullName, StringComparer.Ordinal))
            {
                sb.Append(AttributesOf(info, dir.FullName));
            }
            return Md5(sb.ToString());
        }

        private static string AttributesOf(FileInfo info, string root)
        {
            return info.FullName.Substring(root.Length) + "|" + info.Length + "|" + info.LastWriteTimeUtc.Ticks + "\n";
        }

        private static string Md5(string text)
        {
            using (MD5 md5 = MD5.Create())
            {
                return BitConverter.ToString(md5.ComputeHash(Encoding.UTF8.GetBytes(text))).Replace("-", string.Empty);
            }
        }
    }

    public class FensatecString : GupString
    {
    }
}
