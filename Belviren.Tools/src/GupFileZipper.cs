/*
 * Builds zip archives with System.IO.Packaging from files gathered in batches. CollectFiles adds
 * files from a file or directory path, filtered by pattern and age, and records for each file the
 * folder it goes to inside the archive and the leading path to strip from its name. CreateZip
 * writes the current batch, newest first, into the archive at the stored file name. With size
 * checking on, it stops at the first file that pushes the archive past the limit. After CreateZip
 * completes, the batch is emptied, so the next CollectFiles calls start a fresh one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.IO.Packaging;
using Belviren.Tools.Logging;

namespace Belviren.Tools
{
  

  public class GupFileZipper
  {
    private string m_sZipFilename;
    private long m_lMaxZipfileSize;
    private List<FileInfo> m_lFiles4Zip;
    private Dictionary<FileInfo, string> m_dicFilesToZipDir; //will contain the zip-dir besore the filename
    private Dictionary<FileInfo, string> m_dicCollectPathOrFile; //for files: the dir without the offset

    //max sizejust 2047 bcs we cant create higher filesizes
    public GupFileZipper(string fileName, ushort maxArchiveSizeMb = 2047, bool removeExistingArchive=true)
    {
      m_sZipFilename = fileName;
      // The limit is in bytes, clamped to 2047 MB so the int product stays below int.MaxValue;
      // e.g. 2047 gives 2,146,435,072 bytes and 10 gives 10,485,760. A value of 0 makes the first
      // file exceed the limit, so that file is left out.
      m_lMaxZipfileSize = (maxArchiveSizeMb >= 2047 ? 2047 : maxArchiveSizeMb)*1024*1024;
      PrepareNextZip();
      try
      {
        // Errors while deleting an old archive are ignored; CreateZip may then add parts to the
        // existing file.
        if (removeExistingArchive && File.Exists(m_sZipFilename))
          File.Delete(m_sZipFilename);
      }
      catch
      {}
    }

    private void PrepareNextZip()
    {
      m_lFiles4Zip = new List<FileInfo>();
      m_dicFilesToZipDir = new Dictionary<FileInfo, string>();
      m_dicCollectPathOrFile = new Dictionary<FileInfo, string>();
    }

    /// <summary>
    /// foundFiles must be ordered newest first. The loop returns the files that come before the
    /// first one created earlier than the cutoff, which is local midnight lastDays days ago. E.g.
    /// lastDays 0 keeps files created today, 1 also keeps yesterday's, and -1 keeps all.
    /// </summary>
    private static List<FileInfo> CleanFiles(IOrderedEnumerable<FileInfo> foundFiles, int lastDays)
    {
      if (foundFiles != null && foundFiles.Any())
      {
        if (lastDays>-1)
        {
          int idx = 0;
          DateTime aWorkingStopDate =
            DateTime.Now.AddDays(-lastDays).Date;
          foreach (var foundFile in foundFiles)
          {
            if (foundFile.CreationTime < aWorkingStopDate)
              return foundFiles.Take(idx).ToList();
            idx++;
          }
        }
        return foundFiles.ToList();
      }
      return new List<FileInfo>();
    }

    private static List<FileInfo> collectFileInfos(string sDir, string filter, int lastDays, bool withSubDirs)
    {
      List<FileInfo> aReturn = new List<FileInfo>();
      // A plain file path yields just that one file, which is dropped when it is older than the
      // same cutoff CleanFiles uses.
      if (File.Exists(sDir))//if its a file not a directory
      {
        try
        {
          aReturn.Add(new FileInfo(sDir));
          if (lastDays > -1)
          {
            DateTime aWorkingStopDate =
              DateTime.Now.AddDays(-lastDays).Date;
            if (aReturn[0].CreationTime < aWorkingStopDate)
              aReturn.Clear();
          }
          return aReturn;

        }
        catch (Exception ex)
        {
          GupLogger.LogException(ex);
          return aReturn;
        }
      }
      if (Directory.Exists(sDir))//if its a directory
      {
        try
        {
          DirectoryInfo dir = new DirectoryInfo(sDir);
          IOrderedEnumerable<FileInfo> foundFiles = dir
            .GetFiles(filter, withSubDirs ? SearchOption.AllDirectories : SearchOption.TopDirectoryOnly)
            .OrderByDescending(f => f.CreationTime);


          return CleanFiles(foundFiles, lastDays);

        }
        catch (Exception ex)
        {
          // Search errors are logged and give an empty list; a path that is neither a file nor a
          // directory also gives an empty list.
          GupLogger.LogException(ex);
          return aReturn;
        }
      }
      return aReturn;
    }
    private static long CopyStream(Stream inputStream, Stream outputStream)
    {
      byte[] buffer = new byte[4096];
      int bytesRead;
      long bytesWritten = 0;
      while ((bytesRead = inputStream.Read(buffer, 0, 4096)) > 0)
      {
        outputStream.Write(buffer, 0, bytesRead);
        bytesWritten += bytesRead;
        outputStream.Flush();
      }
      return bytesWritten;
    }

    public long GetLength()
    {
      if (File.Exists(m_sZipFilename))
        return new FileInfo(m_sZipFilename).Length;
      return 0;
    }

    public int CreateZip(bool checkSize=true)
    {

        var files = m_lFiles4Zip.OrderByDescending(f => f.CreationTime);
        if (files.Count() <= 0)
          return 0;
        int FilesInZip = 0;
        Package package = null;
        try
        {
          //Create the package object from the package class in the System.IO.Packaging
        
          foreach (var fi in files)
          {
            // The package is opened lazily and, when size checking is on, closed after every file,
            // so each iteration reopens it here.
            if (package == null)
              package = Package.Open(m_sZipFilename);

            Uri uriFileName;
            try
            {
              var minusPath = m_dicCollectPathOrFile[fi];
              string sToZipDir = m_dicFilesToZipDir[fi];
              using (Stream inputStream = File.OpenRead(fi.FullName))
              {
                string newFilename;

                // The entry name is the path after the stored prefix when the prefix matches
                // case-insensitively, otherwise the bare file name; it is then prefixed with the
                // zip folder. E.g. prefix C:\Logs, folder Logs and file C:\Logs\sub\a.txt give
                // \sub\a.txt and then Logs\sub\a.txt.
                if (!string.IsNullOrEmpty(minusPath) && fi.FullName.ToLower().StartsWith(minusPath.ToLower()))
                {
                  newFilename = fi.FullName.Substring(minusPath.Length);
                }
                else
                {
                  newFilename = Path.GetFileName(fi.FullName);
                }

                if (!string.IsNullOrEmpty(sToZipDir))
                  newFilename = sToZipDir.TrimEnd('\\') + @"\" + newFilename.TrimStart('\\');

                uriFileName = PackUriHelper.CreatePartUri(new Uri(newFilename, UriKind.Relative));

                PackagePart partToZip = package.CreatePart(uriFileName, "application/zip", CompressionOption.Normal);
                if (partToZip != null)
                {
                  // Copy the source file in the new part.
                  using (Stream outputstream = partToZip.GetStream())
                  {
                    CopyStream(inputStream, outputstream);
                  }
                  package.Flush();
                  FilesInZip++;
                }
              }
            }
            catch (Exception e)
            {
              // A file that cannot be read or added is logged and skipped, without a size check.
              GupLogger.LogException(e);
              continue;
            }
            // Closing writes the package to disk so GetLength sees its real size. The part that
            // crossed the limit is deleted from a reopened package, and the loop stops, so later
            // files are left out.
            if (checkSize)
            {
              package.Close();
              package = null;

              if (GetLength() > m_lMaxZipfileSize)
              {
                try
                {
                  // Reopen the package after a size violation
                  using (Package aReopened = Package.Open(m_sZipFilename))
                  {
                    // delete the last part which violated from the zip
                    aReopened.DeletePart(uriFileName);
                    FilesInZip--;
                  }
                  break;
                }
                catch (Exception ex)
                {
                  GupLogger.LogException(ex);
                  break;
                }
              }
            }
          }
          // This is reached only when the loop ends normally, and it clears the whole batch,
          // including files left out after a size stop. If an exception escapes, the batch is
          // kept.
          PrepareNextZip();
          return FilesInZip;
        
        }
        finally
        {
          //Close the package no matter what
          //the exceptions are handled by the caller
          if (package != null)
            package.Close();
        }
    }

    public int CollectFiles(string filesToZipDir, string collectPathOrFile, string filter = "", int lastDays = -1,
      bool withSubDirs = true)
    {
      if (string.IsNullOrEmpty(collectPathOrFile))
        return 0;
      var colletedFiles = collectFileInfos(collectPathOrFile, filter, lastDays, withSubDirs);
      foreach (var zipFile in colletedFiles)
      {
        // Files already in the batch are compared by full path, ignoring case, and keep their
        // first zip folder and prefix.
        if (!m_lFiles4Zip.Any(f => string.Equals(f.FullName, zipFile.FullName, StringComparison.OrdinalIgnoreCase)))
        {
          m_lFiles4Zip.Add(zipFile);
          m_dicFilesToZipDir[zipFile] = filesToZipDir;
          //evtl ExcludePartOfFilename for the next zip
          string minusPath = File.Exists(collectPathOrFile) ? zipFile.DirectoryName : collectPathOrFile;
          m_dicCollectPathOrFile[zipFile] = minusPath;
        }
      }
      // The count includes files that were already in the batch.
      return colletedFiles.Count();
    }
  }
}
