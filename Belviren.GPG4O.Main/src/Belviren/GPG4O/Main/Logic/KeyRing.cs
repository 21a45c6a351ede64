/*
 * File names of the secret keys that GnuPG.ExportKeyringData writes into a migration archive's
 * keyring folder: GnuPG 2.1 and later export them armored into "all.asc", which the import splits
 * per key; older versions write "secring.gpg".
 */
namespace Belviren.GPG4O.Main.Logic
{
    public enum eKeyRingData
    {
        privateKeys,
        privateKeyArmored
    }

    public static class KeyRing
    {
        /// <summary>
        /// Indexed by eKeyRingData.
        /// </summary>
        public static readonly string[] NamesOfKeyRingData = { "all.asc", "secring.gpg" };
    }
}
