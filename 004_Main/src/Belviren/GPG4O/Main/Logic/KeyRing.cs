/*
 * File names of the keyring data GnuPG exports into a migration archive's keyring folder.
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
        public static readonly string[] NamesOfKeyRingData = { "secring.gpg", "secring.asc" };
    }
}
