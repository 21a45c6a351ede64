using System;
using System.Linq;

namespace Belviren.GPG
{
    /// <summary>
    /// Class for representing a PGP Public Key Server.
    /// </summary>
    public class PeerKeyServer
    {
        /// <summary>
        /// The default HKP port
        /// </summary>
        public static readonly int DefaultHkpPort = 11371;

        #region Constructors

        /// <summary>
        /// Default Constructor.
        /// </summary>
        /// <param name="adress">The Adress of the Key server(e.g. hkp://keyserver.example)</param>
        public PeerKeyServer(string adress)


            : this(adress, DefaultHkpPort, DefaultHkpPort) { }

        /// <summary>
        /// Extended Constructor.
        /// </summary>
        /// <param name="adress">The Adress of the Key server(e.g. hkp://keyserver.example)</param>
        /// <param name="portGET">The port GET.</param>
        /// <param name="portPOST">The port POST.</param>
        public PeerKeyServer(string adress, int portGET, int portPOST)
        {
            Name = adress.Replace("hkp://", string.Empty);

            if (adress.EndsWith("/"))
                adress = adress.Substring(0, adress.Length - 1);
            Adress = adress;
            PortPOST = portPOST;
            PortGET = portGET;
        }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; protected set; }

        /// <summary>
        /// Gets the adress.
        /// </summary>
        /// <value>
        /// The adress.
        /// </value>
        public string Adress { get; protected set; }

        /// <summary>
        /// Gets the port POST.
        /// </summary>
        /// <value>
        /// The port POST.
        /// </value>
        public int PortPOST { get; protected set; }

        /// <summary>
        /// Gets the port GET.
        /// </summary>
        /// <value>
        /// The port GET.
        /// </value>
        public int PortGET { get; protected set; }

        /// <summary>
        /// Gets the adress with port GET.
        /// </summary>
        /// <value>
        /// The adress with port GET.
        /// </value>
        public string AdressWithPortGET
        {
            get
            {
                string result = Adress;
                if (result.EndsWith("/"))
                    result = result.Substring(0, result.Length - 1);
                return result + ":" + PortGET.ToString() + "/";
            }
        }

        /// <summary>
        /// Gets the adress with port POST.
        /// </summary>
        /// <value>
        /// The adress with port POST.
        /// </value>
        public string AdressWithPortPOST
        {
            get
            {
                string result = Adress;
                if (result.EndsWith("/"))
                    result = result.Substring(0, result.Length - 1);
                return result + ":" + PortPOST.ToString() + "/";
            }
        }

        /// <summary>
        /// Gets the key server from string.
        /// </summary>
        /// <param name="serverConfig">The serverConfig.</param>
        /// <param name="name">The name.</param>
        /// <param name="portHttp">The portHttp.</param>
        /// <param name="portHkp">The portHkp.</param>
        private static void GetKeyServerFromStr(string serverConfig, out string name, out int portHttp, out int portHkp)
        {
            serverConfig = serverConfig.ToLower();
            int defaultPort;
            if (serverConfig.StartsWith("http://") || !serverConfig.Contains("://"))
                defaultPort = 80;
            else if (serverConfig.StartsWith("https://"))
                defaultPort = 443;
            else if (serverConfig.StartsWith("hkp://"))
                defaultPort = DefaultHkpPort;
            else
                throw new ArgumentException("Unknown keyserver protocol prefix");

            int index = serverConfig.IndexOf("://");
            if (index > 0)
                serverConfig = serverConfig.Substring(index + 3);

            string[] split = serverConfig.Split(new char[] { ':', ',', ';' }, StringSplitOptions.RemoveEmptyEntries);
            name = (defaultPort == 443 ? "https://" : "hkp://") + (split.Length > 0 ? split[0] : "none");
            portHttp = defaultPort;
            if (split.Length > 1 && !int.TryParse(split[1], out portHttp))
                portHttp = defaultPort;
            portHkp = portHttp;
            if (split.Length > 2 && !int.TryParse(split[2], out portHkp))
                portHkp = portHttp;
        }

        /// <summary>
        /// Gets a key server from a config string.
        /// </summary>
        /// <param name="serverConfig">The serverConfig.</param>
        /// <returns>The key server.</returns>
        public static PeerKeyServer GetKeyServerFromStr(string serverConfig)
        {
            string adress;
            int portHttps, portHKP;
            GetKeyServerFromStr(serverConfig, out adress, out portHttps, out portHKP);
            return new PeerKeyServer(adress, portHttps, portHKP);
        }

        /// <summary>
        /// Creates the log package.
        /// </summary>
        /// <returns></returns>
        public LogPackage CreateLogPackage(bool smallPackage, string space = "")
        {
            LogPackage logPack = new LogPackage();
            if (smallPackage)
            {
                logPack.AddLogString(space + "Adress: " + Adress + ":" + PortGET.ToString() + ":" + PortPOST.ToString());
            }
            else
            {
                logPack.AddLogString(""); // break line in detailed log view

                logPack.AddLogString(space + "Name: " + Name + @"");
                logPack.AddLogString(space + "Adress: " + Adress + @"");
                logPack.AddLogString(space + "GET: " + AdressWithPortGET + @"");
                logPack.AddLogString(space + "POST: " + AdressWithPortPOST + @"");
            }
            return logPack;
        }

        #endregion Constructors
    }
}
