namespace PGPWhitespaceFixer
{
    using System.Collections.Generic;

    /// <summary>
    /// An array of PGP packets, used to parse PGP messages which are smaller than the
    /// actual data that has been passed to the parser (for example.)
    /// </summary>
    public class PgpPacketSeries
    {
        private List<PgpPacketData> m_packetsInSeries = new List<PgpPacketData>();
        public ParserError Error = ParserError.NoError;

        public PgpPacketSeries(byte[] data)
        {
            int packetPos = 0;

            while (packetPos < data.Length && Error.IsOk())
            {
                PgpPacketData packetData = new PgpPacketData(data, packetPos);
                Error = packetData.Error;

                m_packetsInSeries.Add(packetData);
                packetPos += packetData.PacketLength;
            }

            if (Error.IsOk() && packetPos != data.Length)
            {
                Error = ParserError.Fail(packetPos, "Could not properly parse all the data!");
            }
        }

        /// <summary>
        /// Get all packets which have been found in the data successfully
        /// </summary>
        public IEnumerable<PgpPacketData> Packets
        {
            get { return this.m_packetsInSeries; }
        }

				/// <summary>
				/// Serializes all PgpPacketData objects by calling their ToString method and returns
				/// the output as a long string, separated by ', '
				/// </summary>
		public override string ToString()
				{
					return string.Format("PGP Packet Data: {0}", string.Join(", ", Packets));
				}
    }
}
