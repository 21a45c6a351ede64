/*
 * Keeps a list of T in memory and stores it in one file, either as XML of the whole list or, for
 * EUnsafe, as objects written one after another by BinaryFormatter. Writing goes to a temporary
 * file first, which is then copied over the target. SerializeObject reloads the file, appends one
 * object and writes the list back, so each call rewrites every stored object.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml.Serialization;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
  public class GupListSerializer<T> where T : class
  {
    private ESerializeType m_type;
    private string m_sFilename;
    private List<T> m_lList;

    public GupListSerializer(string fileName, ESerializeType typ = ESerializeType.EXml)
    {
      m_sFilename = fileName;
      m_type = typ;
      if (string.IsNullOrEmpty(m_sFilename))
        throw new ArgumentException(@"Must be a filename");

    }

    public List<T> Objects
    {
      get
      {
        if (m_lList == null)
          m_lList = new List<T>();
        return m_lList;
      }
    }

    private void Objects_set(List<T> value)
    {
      m_lList = value;
    }

    public bool SerializeObject(T obj, bool reloadList = true)
    {
      // With reloadList false, the object is appended to the list as currently held in memory,
      // which may differ from the file.
      if (reloadList && !DeserializeList())
        return false;
      Objects.Add(obj);
      return SerializeList();
    }

    public bool SerializeList()
    {
      using (TempFileHelper tmp = new TempFileHelper(@"tmp", true, false, true))
      {
        try
        {
          // A type other than EXml and EUnsafe writes an empty file and still reports success.
          using (FileStream fs = new FileStream(tmp.Filename, FileMode.Create, FileAccess.Write))
          {
            if (m_type == ESerializeType.EXml)
            {
              //To serialize any object graph as XML you need to create the instance of XmlSerializer.
              XmlSerializer serializer = new XmlSerializer(typeof(List<T>));
              serializer.Serialize(fs, Objects);
            }
            else if (m_type == ESerializeType.EUnsafe)
            {
              BinaryFormatter bf = new BinaryFormatter();
              foreach (var obj in Objects)
              {
                bf.Serialize(fs, obj);
                fs.Flush();
              }
            }
            fs.Close();
          }

          // Errors while writing or copying are logged and give false.
          File.Copy(tmp.Filename, m_sFilename, true);
          return true;
        }

        catch (Exception ex)
        {
          GupLogger.LogException(ex);
        }
      }
      return false;
    }

    public bool DeserializeList()
    {
      // A missing file counts as success and leaves Objects as it was. Otherwise Objects is
      // cleared first, so an exception while reading, which reaches the caller after the stream is
      // closed, leaves only the part read so far.
      if (File.Exists(m_sFilename))
      {
        
        FileStream fs;
        try
        {
          fs = new FileStream(m_sFilename, FileMode.Open, FileAccess.Read);
        }
        catch (Exception ex)
        {
          GupLogger.LogException(ex);
          return false;
        }
        
        try
        {
          Objects.Clear();
          if (m_type == ESerializeType.EXml)
          {
            XmlSerializer serializer = new XmlSerializer(typeof(List<T>));

            // Fill the Objects-List with data from the disc
            List<T> lDeserialized = serializer.Deserialize(fs) as List<T>;
            if (lDeserialized != null)
              Objects.AddRange(lDeserialized);
          }
          else if (m_type == ESerializeType.EUnsafe)
          {
            BinaryFormatter bf = new BinaryFormatter { Binder = new ListBinder() };
            // Reads objects back to back until the end of the stream, matching the
            // one-call-per-item layout SerializeList writes; results that are not T are dropped.
            while (fs.Position < fs.Length)
            {
              T tObj = bf.Deserialize(fs) as T;
              if (tObj != null)
                Objects.Add(tObj);
            }

          
          }
          return true;
        }
        finally
        {
          fs.Close();
        }
      }
      return true;
    }

    // Lets the BinaryFormatter rebuild only T and the types its serialized fields use; any other type named in the file is refused
    private class ListBinder : SerializationBinder
    {
      private HashSet<Type> m_allowed = new HashSet<Type>();

      public ListBinder()
      {
        Allow(typeof(T));
      }

      /// <summary>
      /// Recursion stops at types already in the set, so cyclic field types end. Arrays add their
      /// element type, generics add their type arguments, and fields of the type and all its base
      /// classes are followed unless marked NonSerialized.
      /// </summary>
      private void Allow(Type t)
      {
        if (t.IsArray)
          Allow(t.GetElementType());
        else if (m_allowed.Add(t))
        {
          foreach (Type arg in t.GetGenericArguments())
            Allow(arg);
          for (Type b = t; b != null; b = b.BaseType)
            foreach (FieldInfo f in b.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
              if (!f.IsNotSerialized)
                Allow(f.FieldType);
        }
      }

      public override Type BindToType(string assemblyName, string typeName)
      {
        // Only the simple assembly name is compared, so the version, culture and key in the stream
        // are ignored.
        string asm = new AssemblyName(assemblyName).Name;
        foreach (Type t in m_allowed)
          if (t.FullName == typeName && t.Assembly.GetName().Name == asm)
            return t;
        throw new SerializationException($@"Type {typeName} may not be read into a list of {typeof(T).Name}");
      }
    }
  }
}
