namespace PGPWhitespaceFixer
{
    using System;
    using Belviren.Tools;

    /// <summary>
    /// Representation of a PGP data paket, which consists of one PGP packet header and one
    /// PGP packet body. See RFC 2440 4.3 "Packet Headers" for detailed information
    /// </summary>
    public class PgpPacketData
    {
        public enum EPacketType : byte
        {
            PKT_NONE = 0, // no type specified
            PKT_PUBKEY_ENC = 1, // public key encrypted packet
            PKT_SIGNATURE = 2, // signature packet
            PKT_SYMKEY_ENC = 3, // symmetrically encrypted session packet
            PKT_ONEPASS_SIG = 4, // one pass signatur packet
            PKT_SECRET_KEY = 5, // secret key
            PKT_PUBLIC_KEY = 6, // public key
            PKT_SECRET_SUBKEY = 7, // secret subkey (OpenPGP)
            PKT_COMPRESSED = 8, // compressed packet
            PKT_ENCRYPTED = 9, // encrypted data packet
            PKT_MARKER = 10, // Marker packet (OpenPGP), obsolete
            PKT_PLAINTEXT = 11, // plain text packet
            PKT_RING_TRUST = 12, // ring trust, obsolete
            PKT_USER_ID = 13, // User ID
            PKT_PUBLIC_SUBKEY = 14, // public subkey (OpenPGP)
            PKT_OLD_COMMENT = 16, // This is a comment packet from PGP 2.x. It is still understood but should not be used anymore. Use the PKT_COMMENT packet type instead.
            PKT_ATTRIBUTE = 17, // (OpenPGP), new name for PKT_USER_ID
            PKT_ENCRYPTED_MDC = 18, // encrypted data packet with integrity protection.
            PKT_MDC = 19, // modification detection code packet
            PKT_COMMENT = 61, // (private) Comment packet for OpenPGP. This packet is a GnuPG extension. 
            PKT_GPG_CONTROL = 63  // internal control packet
        }

        private int m_packetLength;
        private EPacketType m_packetType;
        private PgpPacketContent m_pgpPacketContent;
        public ParserError Error = ParserError.NoError;

        /// <summary>
        /// Constructor suitable for most PGP Packets, including Signatures
        /// </summary>
        /// <param name="data"></param>
        /// <param name="packetStart"></param>
        public PgpPacketData(byte[] data, int packetStart)
        {
            byte packetHeader = data[packetStart];
            // first step: Make sure that this is really a PGP packet with a valid header
            if ((packetHeader & 0x80) == 0)
            {
                Error = ParserError.Fail(packetStart, "Invalid PGP packet header");
                return;
            }
            
            // Check for the new PGP packet header format
            bool newHdrFormat = (packetHeader & 0x40) != 0;

            // second step: Extract the packet type
            EPacketType packetType;
            Error = ParsePacketType(data, packetStart, out packetType, newHdrFormat);
            SetPacketType(packetType);

            if (this.Error.IsNotOk())
						{
                return;
            }

            ChunkedList<byte> listRawData = new ChunkedList<byte>();

            // fourth step: Extract and concatenate the packet data from the body of this packet
            if (newHdrFormat)
            {
                int packetLength;

                Error = ParseNewPacketBody(data, packetStart, out packetLength, ref listRawData);
                SetPacketLength(packetLength);

                if (Error.IsNotOk())
								{
                    return;
                }
            }
            else
            {
                int packetLength;

                Error = ParseOldPacketBody(data, packetStart, out packetLength, ref listRawData);
                SetPacketLength(packetLength);

                if (Error.IsNotOk())
								{
                    return;
                }
            }

            m_pgpPacketContent = PgpPacketContent.FromRawData(packetType, listRawData);
            Error = m_pgpPacketContent.Error;

            if (Error.IsNotOk())
            {
                Error.Message = string.Format("Malformed PGP packet starting at {0}: Packet Contents could not be parsed; {1}", packetStart, Error.Message);
            }
        }

				/// <summary>
				/// The total length of this PGP packet, including the header of the PGP
				/// packet, its length must always be at least 2 bytes.
				/// </summary>
				public int PacketLength
        {
            get
            {
                return m_packetLength;
            }
        }

        private void SetPacketLength(int packetLength)
        {
            this.m_packetLength = packetLength;
        }

				/// <summary>
				/// The type of this PGP packet
				/// </summary>
				public EPacketType PacketType
        {
            get
            {
                return m_packetType;
            }
        }

        private void SetPacketType(EPacketType packetType)
        {
            this.m_packetType = packetType;
        }

				/// <summary>
				/// Checks if this PGP packet is a valid PGP key revocation signature packet.
				/// </summary>
        public bool IsKeyRevocation()
        {
            if (PacketType != EPacketType.PKT_SIGNATURE)
            {
                return false;
            }
						
            switch (m_pgpPacketContent.RawContent[0])
            {
                case 3: // Old packet format
                    return m_pgpPacketContent.RawContent[2] == 0x20; // 0x20 is Key revocation signature

                case 4: // New PGP Packet Format
                    return m_pgpPacketContent.RawContent[1] == 0x20;
            }

            return false;
        }

				/// <summary>
				/// Returns the signature algorithm used to create this signature packet.
				/// </summary>
				/// <returns>-1 if this PGP packet is not a signature packet; the signature algorithm used to create this signature
				/// according to http://tools.ietf.org/html/rfc2440#section-5.2.3.1 otherwise</returns>
        public int SignatureAlgorithm
        {
            get
            {
                if (PacketType != EPacketType.PKT_SIGNATURE)
                {
                    return -1;
                }

                switch (m_pgpPacketContent.RawContent[0])
                {
                    case 3: // Old packet format
                        return m_pgpPacketContent.RawContent[16];

                    case 4: // New PGP Packet Format
                        return m_pgpPacketContent.RawContent[3];
                }

                return -1;
            }
        }
		
		public override string ToString()
		{
			if (Error.IsNotOk())
			{
				return Error.ToString();
			}
			
			return string.Format("PGP packet: PacketType {0}; total length {1}", PacketType, PacketLength);
		}

        private static bool IsPacketLengthValid(int packetHeaderLength, int packetLengthRepresentationLength, int packetBodyLength, int totalLength)
        {
            if (packetBodyLength < 0 || packetLengthRepresentationLength + packetBodyLength <= 0 || packetHeaderLength + packetLengthRepresentationLength + packetBodyLength <= 0 || packetHeaderLength + packetLengthRepresentationLength + packetBodyLength > totalLength)
            {
                return false;
            }

            return true;
        }

        private static ParserError ParseNewPacketBody(byte[] data, int packetStart, out int packetLength, ref ChunkedList<byte> listRawData)
        {
            // See RFC 2440 section "4.3 Packet Headers" and "4.2.2.4 Partial Body Lengths"
            packetLength = 1; // the first byte is the packet header
            bool isPartialChunk;
            int packetChunkLength;
            byte[] chunk;
            int currentOffset = packetStart + 1;

            do
            {
                // Get the actual length of the packet
                ParsePartialPacketLength(data, currentOffset, out isPartialChunk, out int packetLengthRepresentationSize, out packetChunkLength);

                if (!IsPacketLengthValid(currentOffset, packetLengthRepresentationSize, packetChunkLength, data.Length))
                {
                    packetLength = 0;
                    return ParserError.Fail(currentOffset, "Invalid packet length");
                }

                chunk = new byte[packetChunkLength];
                Array.Copy(data, currentOffset + packetLengthRepresentationSize, chunk, 0, packetChunkLength);

                listRawData.AddChunk(chunk);
                packetLength += packetLengthRepresentationSize + packetChunkLength; // the first byte has been already considered
                currentOffset += packetLengthRepresentationSize + packetChunkLength;
            }
            while(isPartialChunk);

            return ParserError.NoError;
        }

        private static void ParsePartialPacketLength(byte[] data, int offset, out bool isPartialChunk, out int packetLengthRepresentationSize, out int packetChunkLength)
        {
            if (offset >= data.Length || (data[offset] >= 192 && data[offset] < 224 && offset + 1 >= data.Length) || (data[offset] == 255 && offset + 4 >= data.Length))
            {
                // Length field is truncated; report a length that does not pass validation
                packetChunkLength = -1;
                packetLengthRepresentationSize = 1;
                isPartialChunk = false;
                return;
            }

            if (data[offset] < 192)
            {
                // 1 Octet Body Length
                packetChunkLength = data[offset]; // fully defined by this 1 octet
                packetLengthRepresentationSize = 1;
                isPartialChunk = false;
            }
            else if (data[offset] < 224)
            {
                // 2 Octet Body Length
                packetChunkLength = 192 + ((data[offset] - 192) * 256) + data[offset + 1];
                packetLengthRepresentationSize = 2;
                isPartialChunk = false;
            }
            else if (data[offset] == 255)
            {
                // 5 Octet Body Length
                packetChunkLength = (data[offset + 1] * 1 << 24) + (data[offset + 2] * 1 << 16) + (data[offset + 3] * 256) + data[offset + 4];
                packetLengthRepresentationSize = 5;
                isPartialChunk = false;
            }
            else
            {
                // Partial Body Length
                packetLengthRepresentationSize = 1;
                packetChunkLength = 1 << (data[offset] & 31);
                isPartialChunk = true;
            }
        }

        private static ParserError ParsePacketType(byte[] data, int packetStart, out EPacketType packetType, bool isNewHeaderFormat)
        {
            byte packetTypeHeader = data[packetStart];
            byte potentialPacketType = (byte)(isNewHeaderFormat ? packetTypeHeader & 0x3F : (packetTypeHeader & 0x3C) >> 2);

            if (Enum.IsDefined(typeof(EPacketType), potentialPacketType))
            {
                packetType = (EPacketType)potentialPacketType;

                if(packetType == EPacketType.PKT_NONE)
                {
                    return ParserError.Fail(packetStart, PacketDataErrors.InvalidType(potentialPacketType));
                }

                return ParserError.NoError;
            }
            else
            {
                packetType = (EPacketType)potentialPacketType;
                return ParserError.Fail(packetStart, PacketDataErrors.InvalidType(potentialPacketType));
            }
        }

        private static ParserError ParseOldPacketBody(byte[] data, int packetStart, out int packetLength, ref ChunkedList<byte> listRawData)
        {
            // See RFC2440 "4.2.1"
            byte lengthType = (byte)(data[packetStart] & 0x3);
            int claimedLength;
            int headerSize;

            if (lengthType < 3 && packetStart + (1 << lengthType) >= data.Length)
            {
                packetLength = 0;
                return ParserError.Fail(packetStart, "Invalid packet length");
            }

            switch (lengthType)
            {
                case 0:
                    // 1 Octet Packet Length
                    claimedLength = data[packetStart + 1]; // fully defined by first octet
                    headerSize = 2; // 1 byte header and 1 byte length
                    break;
                case 1:
                    // 2 Octet Packet Length
                    claimedLength = (data[packetStart + 1] * 256) + data[packetStart + 2];
                    headerSize = 3; // 1 byte header and 2 byte length
                    break;
                case 2:
                    // 4 Octet Packet Length
                    claimedLength = (data[packetStart + 1] * 1 << 24) + (data[packetStart + 2] * 1 << 16) + (data[packetStart + 3] * 256) + data[packetStart + 4];
                    headerSize = 5; // 1 byte header and 4 bytes length
                    break;
                case 3: // undefined length, must be the rest of the data in this case
                default:
                    packetLength = 0;
                    return ParserError.Fail(packetStart, "Unknown packet size specifier");
            }

            if (!IsPacketLengthValid(packetStart, headerSize, claimedLength, data.Length))
            {
                packetLength = 0;
                return ParserError.Fail(packetStart, "Invalid packet length");
            }

            packetLength = claimedLength + headerSize;
            byte[] packetBody = new byte[claimedLength];
            Array.Copy(data, packetStart + headerSize, packetBody, 0, claimedLength);
            listRawData.AddChunk(packetBody);

            return ParserError.NoError;
        }
    }
}
