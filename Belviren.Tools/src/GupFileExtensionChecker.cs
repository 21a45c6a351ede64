/*
 * Maps the single-bit values of an enum type T to lists of file-name patterns such as "*.txt" or
 * "*", and tests whether a file name's extension matches any pattern of the bits set in a flags
 * value. Patterns come from AddExtension, or from string properties read through the
 * IPropAccessor, one per single-bit enum member, under a path built from "BackUpFIleExtensions"
 * and the checker name. Composite or zero enum values never become keys, because both adding and
 * checking go bit by bit over the enum's members.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belviren.Tools.Extensions;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
  public class GupFileExtensionChecker<T> where T : struct, IComparable, IConvertible, IFormattable
  {
    private Dictionary<int, IEnumerable<string>> m_dicExtensionsByEnum;
    private string m_sNameOfChecker;
    private IPropAccessor m_propAccessor;
    public GupFileExtensionChecker()
    {
      if (!typeof(T).IsEnum)
        throw new ArgumentException(@"T must be an enumerated type");
      m_propAccessor = null;
      m_sNameOfChecker = string.Empty;
      m_dicExtensionsByEnum =
      new Dictionary<int, IEnumerable<string>>();
    }
    /// <summary>
    /// Without an accessor or a name, LoadFromRegistry returns false and patterns can only be added
    /// from code; with loadFromRegistry set, the configured patterns are read at once.
    /// </summary>
    public GupFileExtensionChecker(IPropAccessor propAccessor, string nameOfChecker,bool loadFromRegistry=true) : this()
    {
      m_propAccessor = propAccessor;
      m_sNameOfChecker = nameOfChecker;
      m_dicExtensionsByEnum = new Dictionary<int, IEnumerable<string>>();
      if (loadFromRegistry)
        Reload();
    }

    /// <summary>
    /// True only when flag is a single bit contained in value; e.g. value 5 with flag 4 gives true,
    /// but with flag 5 it gives false because 5 is not a power of two.
    /// </summary>
    private bool IsFlagPresent(int value, int flag)
    {
      return (value & flag) == flag && IsPowerOfTwo(flag);
    }

    private bool IsPowerOfTwo(int x)
    {
      // x & (x - 1) clears the lowest set bit, so the result is zero only for one-bit values; e.g.
      // 8 & 7 is 0, while 6 & 5 is 4.
      return (x != 0) && ((x & (x - 1)) == 0);
    }

    private int ToInt(T e)
    {
      return e.ToInt32(null);
    }

    public void Reload()
    {
      Clear();
      LoadFromRegistry();
    }

    public bool LoadFromRegistry()
    {
      if (m_propAccessor==null)
        return false;
      if (string.IsNullOrEmpty(m_sNameOfChecker))
        return false;
      bool bLoadedAnythng = false;
      foreach (T t in Enum.GetValues(typeof(T)))
      {
        // Members that combine several bits are skipped, because patterns are stored under each
        // single bit.
        if (IsPowerOfTwo(ToInt(t)))
          bLoadedAnythng |= LoadFromRegistry(t);
      }
      return bLoadedAnythng;
    }
    public bool LoadFromRegistry(T oneEnum)
    {
      if (m_propAccessor == null)
        return false;
      if (string.IsNullOrEmpty(m_sNameOfChecker))
        return false;

      var cProp = PropHandler.GetPropObjConfPath<StringConfigProperty>(m_propAccessor, oneEnum.ToString(),
        PropHandler.CombinePath(@"BackUpFIleExtensions", m_sNameOfChecker));
      // A non-empty value adds its patterns to this member. A null value is replaced with an empty
      // string and, like an empty value, returns false.
      if (cProp != null && !string.IsNullOrEmpty(cProp.Value))
      {
        AddExtension(cProp.Value, oneEnum);
        return true;
      }
      else if (cProp != null && cProp.Value == null)
        cProp.Value = string.Empty;
      return false;
    }

    public void Clear()
    {
      m_dicExtensionsByEnum.Clear();
    }
    public bool HasFileExtension(string filename, T eFlagsToCheck, bool forceException = false)
    {
      return hasFileExtension(filename, ToInt(eFlagsToCheck), forceException);
    }

    public void AddExtension(string oneOrMoreextensions, T flagsToSet)
    {
      addExtension(oneOrMoreextensions,ToInt(flagsToSet));
    }

    private bool hasFileExtension(string filename, int iFlagsToCheck, bool forceException)
    {
      //find extensions
      if (string.IsNullOrEmpty(filename))
        return false;
      string sFileExt=null;
      try
      {
        // sFileExt stays null unless the expression assigns it, and in that case the method
        // returns false. A name without an extension gives an empty string, which matches only a
        // "*" pattern.
        GupLogger.LogExpressionEX(() => sFileExt = Path.GetExtension(filename));
        if (sFileExt == null)
          return false;
        sFileExt = sFileExt.ToLower();

        foreach (int t in Enum.GetValues(typeof(T)))
        {
          if (IsFlagPresent(iFlagsToCheck, t))
          {
            if (m_dicExtensionsByEnum.ContainsKey(t) && m_dicExtensionsByEnum[t] != null)
            {
              
              // A stored pattern matches when it equals "*" plus the lower-cased extension; e.g.
              // "Report.TXT" gives ".txt" and matches "*.txt".
              if (m_dicExtensionsByEnum[t].Any(e => (@"*" + sFileExt == e || e == @"*")))
                return true;
            }
          }

        }
      }
      catch (Exception ex)
      {
        if (forceException)
          throw;
        GupLogger.LogException(ex);
      }
      return false;
    }

    private void addExtension(string sWithExtentions, int iFlagsToSet)
    {
      if (sWithExtentions == null)
        return;

      try
      {

        foreach (string sExt in sWithExtentions.Split(new[] {',', ';'}))
        {
          string sExtension = sExt;
          if (sExtension == null)
            sExtension = "";
          sExtension = sExtension.Trim();
          sExtension = sExtension.ToLower();
          // Normalizes each piece to the "*.ext" form; e.g. " .TXT; doc" yields "*.txt" and
          // "*.doc". "*" and empty pieces are stored as they are, and an empty pattern can never
          // match.
          if (!sExtension.StartsWith(@"*.") && sExtension != "" && sExtension != @"*")
            sExtension = @"*." + sExtension.TrimStart('.');
          foreach (int t in Enum.GetValues(typeof(T)))
          {
            if (IsFlagPresent(iFlagsToSet, t))
            {
              if (!m_dicExtensionsByEnum.ContainsKey(t))
              {
                m_dicExtensionsByEnum.Add(t, new List<string>());
              }
              if (m_dicExtensionsByEnum[t] == null)
                m_dicExtensionsByEnum[t] = new List<string>();
              ((List<string>) (m_dicExtensionsByEnum[t])).AddIfNotExists(sExtension);
            }
          }
        }
      }
      catch (Exception ex)
      {
        // Failures are logged once together with the whole input string, and nothing is rethrown.
        GupLogger.LogStringOnce(@"FileExtensions.AddExtension: '" + sWithExtentions + @"' could not been added because of '" +
                        ex.Message, GupLogger.EGupLogType.LogError);
      }

    }

  }
}
