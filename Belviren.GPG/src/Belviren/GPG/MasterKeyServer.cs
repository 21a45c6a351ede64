namespace Belviren.GPG
{
    /// <summary>
    /// Represents a keyserver acting as a master or authoritative keyserver.
    /// </summary>
    public class MasterKeyServer : PeerKeyServer
    {
        /// <summary>
        /// Creates a new instance using given arguments.
        /// </summary>
        /// <param name="adress">Location of the keyserver (e.g Hostname, IP, ...).</param>
        /// <param name="portGET">TCP Port GET</param>
        /// <param name="portPOST">TCP Port POST</param>
        public MasterKeyServer(string adress, int portGET, int portPOST)
            : base(adress, portGET, portPOST)
        {
        }
    }
}
