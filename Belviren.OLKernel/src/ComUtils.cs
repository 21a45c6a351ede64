using System;
using Belviren.Tools;
using Belviren.Tools.Logging;
using Microsoft.Office.Interop.Outlook;

namespace Belviren.OLKernel
{
  public static class ComUtils
  {
    public const int cComObjectInvalid = -255;



    public static readonly CounterTypeLogging<string> ComObjLogger =
      new CounterTypeLogging<string>($"Kernel.ComObj", s => !string.IsNullOrEmpty(s));

    /// <summary>
    /// Hält den in übergebenen COM-Wrapper am Leben (AddCntRef) wenn es ein gültiger Com-Wrapper ist
    /// </summary>
    /// <typeparam name="T"></typeparam>
    /// <returns></returns>
    /// <param name="obj"></param>
    public static T AddReference<T>(T obj) where T : class
    {
      return OlTools.ExecSynchronized(delegate ()
      {
        using (var tmp = new OlReferenceHelper<T>(obj))
        {
          return (tmp.ValidObj) ? tmp.ReferenceNoRelease : obj;
        }
        });
    }

    /// <summary>
    /// Es wird die Referenz auf einen Outlook COM Server erhöht (sofern noch im gültigen Bereich).
    /// 
    /// Siehe auch OlReferenceHelper g.
    /// </summary>
    /// <param name="olObject"></param>
    /// <returns></returns>
    public static object AddOutlookReference(IOutlookObject olObject)
    {
      return AddOutlookReference_Intern<object>(olObject);
    }

    private static T AddOutlookReference_Intern<T>(IOutlookObject olObject) where T : class
    {
      return OlTools.ExecSynchronized(delegate ()
      {
        if (OlTools.CheckOlObj(olObject.ComObj))
        {
          T tmp = default(T);
          GupCom.AddReferenceCnt(olObject.ComObj as T, ref tmp);

          ComObjLogger.IncCounter(Enum.GetName(typeof(OlObjectClass), olObject.OlClass));

          return tmp;
        }
        else
          return default(T);
      });

    }


    /// <summary>
    /// Reduziert die Referenz auf einen COM-Wrapper;
    /// </summary>
    /// <param name="obj"></param>
    /// <returns></returns>
    public static int ReleaseComObject(object obj)
    {
      return OlTools.ExecSynchronized(delegate ()
      {
        using (var tmp = new OlReferenceHelper<object>(obj, false))
        {
          return tmp.Release();
        }
        });
    }

    /// <summary>
    /// Reduziert die Referenz auf einen COM-Wrapper;
    /// </summary>
    /// <param name="olObject"></param>
    /// <returns></returns>
    public static int ReleaseOutlookReference(IOutlookObject olObject)
    {
      return ReleaseOutlookReference_Intern(olObject);
    }

    private static int ReleaseOutlookReference_Intern(IOutlookObject olObject)
    {
      return OlTools.ExecSynchronized(delegate ()
      {
        if ((olObject != null) && (olObject.ComObj != null) && OlTools.CheckOlObj(olObject.ComObj))
        {
          ComObjLogger.DecCounter(Enum.GetName(typeof(OlObjectClass), olObject.OlClass));
          return GupCom.ReleaseComObject(olObject.ComObj);
        }
        else
          return cComObjectInvalid;

      });
    }


    public static bool IsComObject(object obj)
    {
      return (obj != null) && GupCom.IsComObject(obj);

    }
  }

}
