/*
 * Checks whether the network is usable by sending one HEAD request to a fixed public URL, and
 * counts only a 200 reply as success. Each outcome is written to the engine log. Any exception,
 * including a timeout, gives false instead of being passed on.
 */
using System;
using System.Net;
using Microsoft.Tools.WindowsInstallerXml.Bootstrapper;

namespace Wix.Win8SetupBootstrapper.Classes
{
    public class InternetConnectionValidator
    {
        /// <summary>
        /// Check to see if there is an Internet connection available. Only works if the URL endpoint returns a 200.
        /// </summary>
        public static bool IsInternetConnectionAvailabe(Engine engine)
        {        
            return TestHeadRequest("http://www.google.com", engine);
        }

        private static bool TestHeadRequest(string url, Engine engine)
        {
            var webRequest = (HttpWebRequest)WebRequest.Create(url);
            // The value is in milliseconds, so this check can block the calling thread for about
            // ten seconds.
            webRequest.Timeout = 10000;
            webRequest.Method = "HEAD";

            try
            {
                using (var webResponse = (HttpWebResponse)webRequest.GetResponse())
                {
                    // Other success codes, such as 204, also give false here.
                    if (webResponse.StatusCode != HttpStatusCode.OK)
                    {
                        engine.Log(LogLevel.Standard, "URL not reachable: " + url);
                        return false;
                    }
                    engine.Log(LogLevel.Standard, "URL reachable: " + url);
                    return true;
                }
            }
            catch (Exception ex)
            {
                engine.Log(LogLevel.Standard, "SendTestHeadRequest exception: " + ex.Message);
                return false;
            }
        }
    }
}
