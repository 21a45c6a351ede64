/*
 * Turns ASCII-armored PGP text, possibly wrapped in HTML, into the fields of a PgpBlock. Parse
 * fixes the order of the steps: tags are stripped, then the BEGIN and END lines are cut out one
 * after the other by the same search, then the trailing checksum line is removed, and what remains
 * is split into armor headers and Base64 data. Each step narrows the same string by reference, so
 * later steps only see what earlier ones left.
 */
namespace PGPWhitespaceFixer
{
    using System;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Manages the parsing of a PGP signed, encrypted or signed-encrypted message.
    /// Each message consists of zero or more PGP blocks
    /// </summary>
    public class PgpParserComplicated
    {
        char[] m_charToTrim = { ' ', ' ', '\t', '\n', '\r' };
        /// <summary>
        /// These are the armor header names SetArmorHeaders searches for. The order of this list
        /// decides which name is taken first.
        /// </summary>
        string[] m_possibleHeaders = { "Version", "Comment", "MessageID", "Hash", "Charset" };

        /// <summary>
        /// Parses a PGP data block and sets the specified PgpBlock object to the extracted values.
        /// </summary>
        /// <param name="rawData">The actual armored PGP content</param>
        /// <returns>true, if the parser was able to parse all data successfully.</returns>
        public bool Parse(string rawData, PgpBlock pgpBlock)
        {
            rawData = RemoveHtml(rawData);

            // The first call cuts out the BEGIN line. Because that line is gone, the second call,
            // which again searches from the start, finds the END line next.
            pgpBlock.BlockHeader = GetAndRemoveBlockSpecifier(ref rawData);
            bool ok = !string.IsNullOrEmpty(pgpBlock.BlockHeader);

            if (ok)
            {
                pgpBlock.BlockFooter = GetAndRemoveBlockSpecifier(ref rawData);
                ok = !string.IsNullOrEmpty(pgpBlock.BlockFooter);
            }

            if (ok)
            {
                // This runs before the Base64 data is split off, so the checksum line is not
                // counted as Base64 data.
                pgpBlock.Base64CRC = FindAndRemoveBase64Crc(ref rawData);
                if (String.IsNullOrEmpty(pgpBlock.Base64CRC))
                {
                    ok = false;
                }
            }

            int indexOfBlockHeader = -1;

            if (ok)
            {
                var indexOfLastSpace = rawData.LastIndexOf(" ", StringComparison.Ordinal);
		// Trace: for "Version: GnuPG v2\r\n\r\nhQEM..." the last space lies in the header, so
		// index lands on the line break after it. The armor headers are then the text before
		// index, and the Base64 data starts with the line breaks. With no space at all, index is 0
		// and all the text becomes data. With a space but no later line break, index is -1 and the
		// else branch runs.
		var index = indexOfLastSpace < 0 ? 0 : rawData.IndexOf("\r\n", indexOfLastSpace);

                if (index >= 0)
                {
                    ok = false;
                    int base64DataLen = rawData.Length - index;
                    pgpBlock.Base64Data = rawData.Substring(index, base64DataLen);
                    // Base64Data and Base64CRC are both set before this call. If it returns false,
                    // Parse returns false with the block partly filled.
                    ok = pgpBlock.ParseBase64AndCRC();

                    if (ok)
                    {
                        indexOfBlockHeader = index;
                    }
                }
                else
                {
                    pgpBlock.Base64Data = rawData; // currently the rest of the data should be the Base64 data.
                    ok = pgpBlock.ParseBase64AndCRC();
                }
            }

            if (ok && indexOfBlockHeader >= 0)
            {
                var possibleArmoredHeaders = rawData.Substring(0, indexOfBlockHeader);
                SetArmorHeaders(possibleArmoredHeaders, pgpBlock);
            }

            return ok;
        }

        private void SetArmorHeaders(string possibleArmoredHeaders, PgpBlock pgpBlock)
        {
            while (possibleArmoredHeaders.Length > 0)
            {
                // find start-header
                int firstTagStart = -1;
                int secondTagEnd = -1;

                // The start is the first name in list order that occurs anywhere in the text, not
                // the earliest position. Any text before that position is dropped.
                for (int i = 0; firstTagStart < 0 && i < m_possibleHeaders.Length; i++)
                {
                    firstTagStart = possibleArmoredHeaders.IndexOf(m_possibleHeaders[i]);
                }

                if (firstTagStart < 0)
                {
                    break;
                }

                // find end, any end is enough
                for (int i = 0; secondTagEnd < 0 && i < m_possibleHeaders.Length; i++)
                {
                    secondTagEnd = possibleArmoredHeaders.IndexOf(m_possibleHeaders[i], firstTagStart + 1);
                }

                string singleArmoredHeader;
                // A header runs up to the next known name, and the last header runs to the end of
                // the text. Nothing is trimmed, so "Version: x\r\n" yields the value " x\r\n".
                if (secondTagEnd > 0)
                {
                    singleArmoredHeader = possibleArmoredHeaders.Substring(firstTagStart, secondTagEnd - firstTagStart);
                    possibleArmoredHeaders = possibleArmoredHeaders.Substring(secondTagEnd);
                }
                else
                {
                    singleArmoredHeader = possibleArmoredHeaders.Substring(firstTagStart);
                    possibleArmoredHeaders = string.Empty;
                }

                string name = string.Empty;
                string value = string.Empty;

                if (GetHeaderNameAndValue(singleArmoredHeader, ref name, ref value))
                {
                    pgpBlock.AddArmoredHeader(name, value);
                }
            }
        }

        /// <summary>
        /// Removes remaining HTML tags from PGP signed or encrypted message.
        /// </summary>
        private static string RemoveHtml(string htmlString)
        {
            var builder = new StringBuilder();
            int currentPosition = 0;

            for (int pos = 0; pos < htmlString.Length; pos++)
            {
                // Everything from '<' through the next '>' is skipped, so "a<br>b" gives "ab". An
                // unclosed '<' drops the rest of the string, because currentPosition then moves
                // past its length.
                if (htmlString[pos] == '<')
                {
                    builder.Append(htmlString, currentPosition, pos - currentPosition);

                    while (pos < htmlString.Length && htmlString[pos] != '>')
                    {
                        pos++;
                    }
                    currentPosition = pos + 1;
                }
            }

            if (currentPosition < htmlString.Length)
            {
                builder.Append(htmlString, currentPosition, htmlString.Length - currentPosition);
            }

            return builder.ToString();
        }

        /// <summary>
        /// Returns true, if the block type line is a PGP block, i.e. it begins and ends
        /// with "-----" and contains the PGP keyword.
        /// </summary>
        private static bool IsPgpBlockIndicator(string possibleType)
        {
            return possibleType != null &&
                   possibleType.Trim().StartsWith("-----") &&
                   possibleType.Trim().EndsWith("-----") &&
                   possibleType.Contains("PGP");
        }

        private static bool GetHeaderNameAndValue(string singleArmoredHeader, ref string name, ref string value)
        {
            int colon = singleArmoredHeader.IndexOf(':');
            // If there is no colon, or the colon is at position 0, there is no name, and the
            // header is not added.
            if (colon <= 0)
            {
                return false;
            }

            name = singleArmoredHeader.Substring(0, colon);
            value = singleArmoredHeader.Substring(colon + 1);

            return true;
        }

        private string FindAndRemoveBase64Crc(ref string content)
        {
            string crc = string.Empty;

            int indexOfEqual = content.LastIndexOf("\r\n=", StringComparison.Ordinal);
            // This check guarantees that the 5 characters read below exist. Example: in
            // "AAAA\r\n=abcd" the match is at 4, and 6 < 11 - 4, so the CRC is "=abcd" (including
            // its '=') and content becomes "AAAA". Any text after those 5 characters is dropped as
            // well.
            if (indexOfEqual < 0 || indexOfEqual + 2 >= (content.Length - 4))
            {
                return crc;
            }

            crc = content.Substring(indexOfEqual + 2, 5);
            content = content.Substring(0, indexOfEqual);

            return crc;
        }

        private string GetAndRemoveBlockSpecifier(ref string rawData)
        {
            int nextPos = 0;
            var blockType = string.Empty;

            // Tries pairs of dash runs until one normalizes to a PGP block line. A pair that does
            // not is left in rawData, and the search resumes at its closing dashes.
            while (string.IsNullOrEmpty(blockType))
            {
                nextPos = rawData.IndexOf("-----", nextPos, StringComparison.Ordinal);
                if (nextPos < 0)
                {
                    break;
                }

                int secondPos = rawData.IndexOf("-----", nextPos + 5, StringComparison.Ordinal);
                // The second run is searched from 5 characters past the first, so the two dash
                // runs of one line form a pair. If there is no second run, the search ends with an
                // empty result.
                if (secondPos <= 0)
                {
                    break;
                }

                blockType = rawData.Substring(nextPos, secondPos - nextPos + 5);
                blockType = TrimAndRemoveWholeWhiteSpaceAndNewlines(blockType);
                
                if (IsPgpBlockIndicator(blockType))
                {
                    rawData = rawData.Substring(0, nextPos) + rawData.Substring(secondPos + 5);
                    rawData = rawData.Trim(m_charToTrim);
                }
                else
                {
                    // ATTENTION nextPos is an invalid block separator in this position. You must search for another valid one.
                    nextPos = secondPos;
                    blockType = string.Empty;
                }
            }

            return blockType;
        }

        private string TrimAndRemoveWholeWhiteSpaceAndNewlines(string blockType)
        {
            blockType = blockType.Trim(m_charToTrim);
            // Example: "-----BEGIN PGP MESSAGE-----" and "-----END PGP MESSAGE-----" both become
            // "-----PGPMessage-----". BEGIN or END and all spaces are removed, the rest is
            // uppercased, and then known words are recased.
            blockType = blockType.Replace("BEGIN", string.Empty);
            blockType = blockType.Replace("\r\n", string.Empty);
            blockType = blockType.Replace("END", string.Empty);
            blockType = blockType.Replace(" ", string.Empty);
            blockType = blockType.ToUpper();
            blockType = blockType.Replace("PUBLICKEYBLLOCK", "PublicKeyBlock");
            blockType = blockType.Replace("PRIVATEKEYBLOCK", "PrivateKeyBlock");
            // SIGNEDMESSAGE must be replaced before MESSAGE, or it would end up as
            // "SIGNEDMessage".
            blockType = blockType.Replace("SIGNEDMESSAGE", "SignedMessage");
            blockType = blockType.Replace("MESSAGE", "Message");
            blockType = blockType.Replace("SIGNATURE", "Signature");
            blockType = blockType.Replace("GPGOL2.UTF-8", "GpgOL2.UTF-8");
            // The longer CHARSET pattern is replaced first. After that the text reads "Charset",
            // so the shorter pattern no longer matches and cannot add a second "8".
            blockType = blockType.Replace("CHARSET=UTF-C", "Charset=UTF-8");
            blockType = blockType.Replace("CHARSET=UTF-", "Charset=UTF-8");
            
            return blockType;
        }
    }
}
