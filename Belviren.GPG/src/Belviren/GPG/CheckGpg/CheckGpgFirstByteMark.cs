using System.Text;

namespace Belviren.GPG.CheckGpg
{
    /// <summary>
    /// Tells OpenPGP data by its first bytes: ASCII armour or a binary packet header.
    /// </summary>
    public static class CheckGpgFirstByteMark
    {
        public enum ePgpFormat { Unknown, Armored, Binary }

        public static ePgpFormat Check(byte[] data)
        {
            if (data == null || data.Length == 0)
                return ePgpFormat.Unknown;
            string start = Encoding.ASCII.GetString(data, 0, System.Math.Min(data.Length, 64)).TrimStart();
            if (start.StartsWith("-----BEGIN PGP "))
                return ePgpFormat.Armored;
            // A packet header has bit 7 set; old format tags 1-14, new format tags 1-63 (RFC 4880 4.2).
            byte b = data[0];
            if ((b & 0x80) == 0)
                return ePgpFormat.Unknown;
            int tag = (b & 0x40) != 0 ? b & 0x3F : (b >> 2) & 0x0F;
            return tag >= 1 && tag <= 19 ? ePgpFormat.Binary : ePgpFormat.Unknown;
        }
    }
}
