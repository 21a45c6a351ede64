using System;
using Belviren.Tools;

namespace PGPWhitespaceFixer;

/// <summary>
/// The parsed errors for the content
/// </summary>
public static class PacketDataErrors
{
    public const string InvalidFirstByte = "The first byte of the packet was invalid.";
    public const string OldIndeterminateLength =
        "The parser cannot handle indeterminate lengths of v3 packets.";

    public const string LengthOutOfRange = "The length in the header is longer than the data.";
    public const string LengthDoesNotMatch = "The total length does not match the length of the data.";

    public static string InvalidType(byte type)
    {
        return String.Format("{0:X} is not a valid packet type.", type);
    }
}

/// <summary>
/// Parser error data structure
/// </summary>
public struct ParserError
{
    public int Location;
    public string Message;

    public static ParserError NoError = new ParserError { Location = -1, Message = null };

    public bool IsOk()
    {
        return Location < 0 && Message == null;
    }

    public bool IsNotOk()
    {
        return !IsOk();
    }

    public static ParserError Fail(int location, string message)
    {
        return new ParserError { Location = location, Message = message };
    }

    public string ToString()
    {
        return String.Format("0x{0:X} {1}", Location, Message);
    }
}

/// <summary>
/// An individual PGP packet
/// </summary>
public class PgpPacketContent
{
    private ChunkedList<byte> _Content;

    public ParserError Error = ParserError.NoError;

    /// <summary>
    /// The entire raw packet.
    /// </summary>
    protected PgpPacketContent(ChunkedList<byte> data)
    {
        SetContent(data);
    }

    /// <summary>
    /// The entire raw packet.
    /// </summary>
    public ChunkedList<byte> RawContent
    {
        get => _Content;
    }

    private void SetContent(ChunkedList<byte> value)
    {
        _Content = value;
    }

    /// <summary>
    /// Helper function to load a chunk of data as a distinct type of packet
    /// </summary>
    public static PgpPacketContent FromRawData(PgpPacketData.EPacketType type, ChunkedList<byte> rawData)
    {
        switch (type)
        {
            case PgpPacketData.EPacketType.PKT_PUBKEY_ENC:
                return new PgpPacketPubkeyEnc(rawData);

            default:
                return new PgpPacketContent(rawData);
        }
    }
}
