/*
 * Holds one ASCII-armored PGP block split into its parts, so it can be checked and written back
 * out. The parts are the header line, optional cleartext with its separator, armor headers, base64
 * body, checksum line and footer. ParseBase64AndCRC decodes the body and compares its CRC-24 with
 * the checksum line. It must run before ListPackets, which parses the decoded bytes. ToString
 * reassembles the parts in armor order.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Belviren.Tools.Logging;

namespace PGPWhitespaceFixer;

public class PgpBlock
{
    private struct ArmHeaderLine
    {
        public string Key;
        public string Value;

        public ArmHeaderLine(string sKey, string sValue)
        {
            Key = sKey;
            Value = sValue;
        }
    }

    public enum ESection
    {
        EWaitingForStart,
        EStartFound,
        ETextBlock,
        EBlockSeperator,
        EArmorHeader,
        EBase64Data,
        EBase64CRC,
        EFooter,
        EDone
    }

    private string mHeader = null;
    private string mTextBlock = null;
    private string mBlockSeparator = null;
    private string mBase64CRC = null;
    private string mFooter = null;
           
    public PgpBlock()
    {
    }

    public string BlockHeader
    {
        get => mHeader;
        set => mHeader = value;
    }

    public string TextBlock
    {
        get => mTextBlock;
        set => mTextBlock = value;
    }

    public string BlockSeparator
    {
        get => mBlockSeparator;
        set => mBlockSeparator = value;
    }
        
    /// <summary>
    /// ToString writes this text verbatim with no added line break, so it must carry its own line
    /// ends before the checksum line.
    /// </summary>
    public string Base64Data = string.Empty;

    public string Base64CRC
    {
        get => mBase64CRC;
        set => mBase64CRC = value;
    }

    public string BlockFooter
    {
        get => mFooter;
        set => mFooter = value;
    }

    private byte[] mRawData;
    private List<ArmHeaderLine> mArmorHeaders = new List<ArmHeaderLine>();

    /// <summary>
    /// Needs Base64CRC set, through SetCRCLine, to "=" plus four base64 characters; other lengths
    /// return false. Base64Data or checksum text that is not valid base64 makes FromBase64String
    /// throw. Example: "=AAAB" decodes to bytes 00 00 01, which combine big-endian into the CRC
    /// value 1.
    /// </summary>
    public bool ParseBase64AndCRC()
    {
        bool success = false;
        byte[] CRCbytes = null;
        uint dwCRC = 0;
        mRawData = System.Convert.FromBase64String(Base64Data);
        if (Base64CRC.Length == 5)
        {
            CRCbytes = System.Convert.FromBase64String(Base64CRC.Substring(1));

            if (CRCbytes.Length == 3)
            {
                dwCRC =
                    ((uint) CRCbytes[2]) +
                    ((uint) CRCbytes[1]) * 256 +
                    ((uint) CRCbytes[0]) * 65536;
            }
        }

        if (mRawData != null && CRCbytes != null)
        {
            success = CalcCRC(mRawData) == dwCRC;
        }

        return success;
    }

    /// <summary>
    /// 0x1864CFB is the OpenPGP CRC-24 polynomial.
    /// </summary>
    private static readonly int[] mCRCTable = CalcCRCTable(0x1864CFB);

    /// <summary>
    /// Each byte starts in bits 16 to 23 and is shifted through eight rounds. Whenever bit 23 is
    /// set before the shift, XOR with the polynomial clears the resulting bit 24, so every table
    /// entry stays within 24 bits.
    /// </summary>
    private static int[] CalcCRCTable(int dwPoly)
    {
        int[] tbl = new int[256];

        for (int i = 0; i < 256; i++)
        {
            int item = i << 16;
            for (int j = 8; j > 0; j--)
            {
                if ((item & 0x800000) != 0)
                {
                    item = ((item << 1) ^ dwPoly);
                }
                else
                {
                    item = item << 1;
                }
            }

            tbl[i] = item;
        }

        return tbl;
    }

    public static uint CalcCRC(byte[] data)
    {
        // 0xB704CE is the OpenPGP CRC-24 initial value.
        uint val = 0xB704CE;
        for (int i = 0; i < data.Length; i++)
        {
            // Only bits 16 to 23 of the register select the table entry; bits above 24 that build
            // up from the shift are masked off on return.
            byte idx = (byte) (data[i] ^ (val >> 16));
            val = (uint) (mCRCTable[idx] ^ (val << 8));
        }

        return val & 0xffffff;
    }

    /// <summary>
    /// Trimming matters because ParseBase64AndCRC requires exactly five characters.
    /// </summary>
    public void SetCRCLine(string sLine)
    {
        Base64CRC = sLine.Trim();
    }

    public void AddArmoredHeader(string sKey, string sValue)
    {
        mArmorHeaders.Add(new ArmHeaderLine(sKey.Trim(), sValue.Trim()));
    }

    /// <summary>
    /// On a parse failure the exception is logged and null is returned.
    /// </summary>
    public PgpPacketSeries ListPackets()
    {
        try
        {
            return new PgpPacketSeries(mRawData);
        }
        catch (Exception ex)
        {
            GupLogger.LogException(ex, true, false);
        }

        return null;
    }

    public override string ToString()
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(BlockHeader).Append(Environment.NewLine);
        // The cleartext and its separator are written only when cleartext is present.
        if (!string.IsNullOrEmpty(TextBlock))
        {
            sb.Append(TextBlock).Append(Environment.NewLine);
            sb.Append(BlockSeparator).Append(Environment.NewLine);
        }

        foreach (ArmHeaderLine curLine in mArmorHeaders)
        {
            sb.Append(curLine.Key).Append(": ").Append(curLine.Value).Append(Environment.NewLine);
        }

        // This blank line separates the armor headers from the base64 body.
        sb.Append(Environment.NewLine);
        sb.Append(Base64Data);
        sb.Append(Base64CRC).Append(Environment.NewLine);
        sb.Append(BlockFooter).Append(Environment.NewLine);

        return sb.ToString();
    }
}
