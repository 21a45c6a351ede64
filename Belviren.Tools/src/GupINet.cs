/*
 * Downloads a URL over HTTP into a file and reports progress in percent to an optional callback.
 * The callback can stop the transfer by returning true, which raises DownloadAbortException. Any
 * failure deletes the partly written file and rethrows. A status other than 200, or a body whose
 * size differs from a known Content-Length, counts as a failure.
 */
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;
using static System.Net.WebRequest;
using System;
using System.IO;
using System.Net;
using System.Windows.Forms;
using static Belviren.Tools.Extensions.GenericExtensions;

namespace Belviren.Tools
{
  public static class GupINet
  {
    public class DownloadAbortException : Exception
    {
    }

    public delegate bool DoProgressDownloadCheckStopping(int percentage);

    public static void GetFileFromUrl(string url, string destination, DoProgressDownloadCheckStopping fProgressStop=null)
    {
      // The destination is taken as a full file name here, and the ref copy is discarded.
      string sTemp = destination;
      GetFileFromUrl(url, ref sTemp, fProgressStop, false);
    }

    private static void DoProgRep(DoProgressDownloadCheckStopping fProgressStop,long iMaxBytes, long iCurBytes)
    {
      if (fProgressStop != null)
      {
        int iRes;
        // Zero bytes gives 0 and a complete transfer gives 100; otherwise the share is rounded
        // down, e.g. 500 of 2000 bytes gives 25. An unknown length of -1 yields negative values,
        // which are clamped to 0.
        if (iCurBytes == 0)
          iRes = 0;
        else if (iCurBytes == iMaxBytes)
          iRes = 100;
        else
        {
          iRes = ((int)(((double)iCurBytes / (double)iMaxBytes) * 100));
          //in case of anomalies:
          iRes = iRes.Clamp(0, 100);
        }

        if (fProgressStop(iRes))
        {
          throw new DownloadAbortException();
        }
      }
    }

    public static void GetFileFromUrl(string url, ref string destination, DoProgressDownloadCheckStopping fProgressStop=null,bool bDestinationIsPath=true )
    {
      string sDestSetThere = destination;
      HttpWebResponse resp = null;
      try
      {
        string sDir = bDestinationIsPath ? destination : Path.GetDirectoryName(destination);
        if (!string.IsNullOrEmpty(sDir))
          Directory.CreateDirectory(sDir);


        // With bDestinationIsPath set, the destination is a folder and the file is named after the
        // last URL segment, e.g. setup.zip for a URL ending in /setup.zip. The ref parameter then
        // returns the full path.
        if (bDestinationIsPath)
        {
          var aURL = new Uri(url);
          int i = aURL.Segments.Length;
          sDestSetThere = Path.Combine(sDir, aURL.Segments[i-1]);
          destination = sDestSetThere;
        }
        File.Delete(sDestSetThere);
        HttpWebRequest req = (HttpWebRequest)Create(url);

        req.AllowAutoRedirect = true;
        req.Accept = "text/html";
        req.UserAgent = "Mozilla/5.0 (Windows NT 10.0; WOW64; rv:50.0) Gecko/20100101 Firefox/50.0";
        resp = (HttpWebResponse)req.GetResponse();


        if (resp.StatusCode != HttpStatusCode.OK)
        {
          throw new Exception(resp.StatusDescription);
        }

        int r;

        byte[] buffer = new byte[0x1000];

        // Each read takes at most 4096 bytes, or about 1/24 of the length when that is smaller, so
        // progress is reported roughly 24 times; e.g. 24,000 bytes gives 1000-byte steps. An
        // unknown length makes ContentLength/24 zero, so the step becomes 4096.
        long stepSize = (resp.ContentLength/24) > buffer.Length ? buffer.Length : (resp.ContentLength/24);
        if (stepSize <= 0)
          stepSize = buffer.Length;
        long gp = 0;
        long gpLast = 0;
        DoProgRep(fProgressStop, resp.ContentLength, 0);
        using (var fs = new FileStream(sDestSetThere, FileMode.Create, FileAccess.Write))
        using (BinaryWriter bw = new BinaryWriter(fs))
        using (Stream stream = resp.GetResponseStream())
        {
          do
          {
            r = stream.Read(buffer, 0, (int) stepSize);
            if (r > 0)
            {
              bw.Write(buffer, 0, r);
              gp += r;


              if ((gp-gpLast)>=stepSize)
              {
                gpLast = gp;
                DoProgRep(fProgressStop, resp.ContentLength, gp);
              }
            }
          } while (r > 0);
          if (resp.ContentLength >= 0 && gp != resp.ContentLength)
          {
            throw new Exception("Err-Download content");
          }
        
          DoProgRep(fProgressStop, resp.ContentLength, gp);
        }

        
      }
      catch
      {
        try
        {
          File.Delete(sDestSetThere);  
        }
        catch
        {
                 
        }
        throw;
      }
      finally
      {
        if (resp!=null)
          resp.Close();
      }
      if (!File.Exists(sDestSetThere))
      {
        throw new FileNotFoundException(string.Empty, sDestSetThere);
      }
    }

  }


}
