/*
 * Works out a temporary file name and, on Dispose, deletes that file and any folder recorded for
 * removal. The name can sit in the shared temporary path, in a unique sub-folder of it, or at a
 * given rooted location. The constructor resolves the name once, and Filename, PathOnly and
 * FilenameOnly all read that stored value. GetShortName creates an empty file for a moment so that
 * its short path can be looked up. GetPersistentFileName sets the keep flag before its using block
 * ends, so Dispose leaves everything in place and only the name is returned.
 */
using System;
using System.IO;

using Belviren.Tools.Logging;

namespace Belviren.Tools
{
	/// <summary>
	/// Zeitweisen Dateinamen bilden,
	/// - der innerhalb des Temp-Ordners(von gP4oMail) liegt und
	/// - unter dem die gewünschte Datei dann abgelegt werden kann,
	/// <para>
	/// der aber mit Ablauf der objektgebundenen Lebenszeit
	/// - eine verfügbare Datei (mangels anderweitiger Verwendung) - löscht und
	/// - den Temp-Ordner des Objekts entfernt
	/// </para>
	/// </summary>
	public class TempFileHelper : IDisposable
	{
		#region Fields (3) 
		/// <summary>
		/// Flag to keep the temp-file
		/// </summary>
		private bool _KeepTempFile = false;
		/// <summary>
		/// the Complete filename of the temporary file.
		/// </summary>
		private string _CompleteFilename;
		/// <summary>
		/// Directory to remove on Dispose if needed (!= null)
		/// </summary>
		private string _DirectoryToRemove;

		#endregion Fields 

		#region Constructors (1) 
		/// <summary>
		/// Erzeugt einen neuen Temp-Dateinamen 
		/// </summary>
		/// <remarks>
		/// Wird dieses Objekt spaeter in einem using-Block verwendet,
		/// dann wird beim Dispose-Ereignis die aktuell vorhandene Datei im Temp-Pfad geloescht (!!nicht verschoben!!)
		/// </remarks>
		/// <param name="completeFilename">A file name, possibly containing only a file name or file name and extension, or a 
		///			fully qualified file name</param>
		/// <param name="addTempPath">When true-> tempArbeitsPfad to ensure dwn exists, force temp-path of GUP(gupFileDirectory)</param>
		/// <param name="removeDir">When true and a rooted filename is given, its directory is removed on Dispose</param>
		/// <param name="useUniqueSubDir">When true, the file is placed in a unique sub-directory of the temp-path</param>
		public TempFileHelper(string completeFilename = null, bool addTempPath = true, bool removeDir = false, bool useUniqueSubDir = false)
		{
			// The keep flag starts cleared, so by default Dispose removes the file; only
			// GetPersistentFileName sets it.
			this.KeepTempFile(false);
			//--- decode file-path - projects have '#'-characters which must be resolved or deleted - even though we are working thru the complete name in its TempPath
			completeFilename = GupFileDirectory.NormalizeCompleteFileName(completeFilename, '_', ' ');
			// A rooted name overrides both placement options, so the file stays where it was
			// given. Its folder is scheduled for removal only when removeDir is set.
			if (Path.IsPathRooted(completeFilename))
			{
				//--- ignore parameter
				addTempPath = false;
				useUniqueSubDir = false;
				if (removeDir)
				{
					this._DirectoryToRemove = Path.GetDirectoryName(completeFilename);
				}
			}

			// With no name given, a generated temp file name is used and no folder is marked for
			// removal.
			if (string.IsNullOrEmpty(completeFilename))
			{
				this._CompleteFilename = GupFileDirectory.GetGpgp4oTempFilename();
			}
			else
			{
				// Only rooted names clear both flags, so a name reaching this point is relative.
				// Only its file part is kept: "sub\a.txt" becomes tPath plus "a.txt".
				if (addTempPath | useUniqueSubDir)
				{
					string tPath = GupFileDirectory.GetGpg4oTempPath(useUniqueSubDir);

					GupLogger.LogString("Verwendeter Temp-Directory: " + tPath, GupLogger.EGupLogType.LogFunc);

					// The unique sub-folder is removed only when its path contains
					// cTempFilePathName.
					if (useUniqueSubDir && tPath.Contains(GupFileDirectory.cTempFilePathName))
					{
						this._DirectoryToRemove = tPath;
					}

					this._CompleteFilename = GupFileDirectory.CombineCompleteFileName(tPath, Path.GetFileName(completeFilename), true);
				}

				else
				{
					this._CompleteFilename = completeFilename;
					// Reached when addTempPath was passed as false; a relative name is still
					// placed under the temp path.
					if (!Path.IsPathRooted(this.Filename))
					{
						this._CompleteFilename = GupFileDirectory.CombineCompleteFileName(GupFileDirectory.GetGpg4oTempPath(), Filename, true);
					}

					//-- ensure that a filename - not a pathname - is used
					try
					{
						// If the name points to an existing folder, a generated file name is put
						// inside that folder, so Filename never denotes a directory.
						if (Directory.Exists(this.Filename))
						{
							string newName = Path.GetFileName(GupFileDirectory.GetGpgp4oTempFilename());
							this._CompleteFilename = GupFileDirectory.CombineCompleteFileName(this.Filename, newName, true);
						}
						var pathName = Path.GetDirectoryName(this.Filename);
						GupLogger.LogString("Verwendeter Temp-Directory: " + pathName, GupLogger.EGupLogType.LogFunc);


						//-- ensure that path sexists - in general not useful - but when called directly
						if (!string.IsNullOrEmpty(pathName) && !Directory.Exists(pathName))
						{
							Directory.CreateDirectory(pathName);
						}

					}
					catch (Exception ex)
					{
						// Failures are only logged, and the constructor completes with whatever
						// name was resolved so far.
						GupLogger.LogException(ex);
					}
				}
			}
		}
		#endregion

		#region Properties (1) 

		/// <summary>
		/// Complete filename of the temporary file.
		/// </summary>
		/// <value></value>
		public string Filename
		{
			get {
				return this._CompleteFilename;
			}
		}
		/// <summary>
		/// Pathname only
		/// </summary>
		/// <value>
		/// Absolute Pathname of this file
		/// </value>
		public string PathOnly
		{
			get {
				return Path.GetDirectoryName(Filename);
			}
		}
		/// <summary>
		/// ShortFilename only
		/// </summary>
		public string FilenameOnly
		{
			get {
				return Path.GetFileName(Filename);
			}
		}

		#endregion Properties

		#region Methods (8) 
		///<summary>
		/// Finalizer
		/// </summary>
		~TempFileHelper()
		{
			this.Dispose();

		}
		/// <summary>
		/// turn the Pathname into its shortname - 
		/// this is necessary when gpg-apps are used wirh .dbk :-(
		/// </summary>
		/// <returns></returns>
		public string GetShortName()
		{

			// A short path can only be looked up for an existing file, hence the temporary
			// creation. removeFile is true only when this call made the file, so a pre-existing
			// file is left alone.
			bool removeFile = this.CreateTempFile();

			string result = GupFileDirectory.GetShortPathname(this.Filename);

			if (removeFile)
			{
				this.DeleteTempFile();
			}
			return result;
		}
		/// <summary>
		/// overload the normal string-cast
		/// </summary>
		/// <param name="fileHelper"></param>
		/// <returns></returns>
		public static explicit operator string(TempFileHelper fileHelper)
		{
			return fileHelper.Filename;

		}

		/// <summary>
		/// Disposes --- after this the TempFileHelper is invalid!
		/// - deletes the temporary file (if it exists).
		/// </summary>
		public void Dispose()
		{
			// A kept file skips all cleanup, including removal of the folder.
			if (this.KeepTempFile())
			{
				return;
			}
			if (!string.IsNullOrEmpty(this.Filename))
			{
				DeleteTempFile();
				// Clearing the name means a second Dispose, such as the finalizer after a using
				// block, skips file deletion.
				_CompleteFilename = string.Empty;
			}

			if (!string.IsNullOrEmpty(this._DirectoryToRemove) && Directory.Exists(_DirectoryToRemove))
			{
				try
				{
					// A non-recursive delete throws on a non-empty folder, and that exception is
					// swallowed, so the folder then remains.
					Directory.Delete(this._DirectoryToRemove);
				}
				catch
				{ }
			}
		}

		/// <summary>
		/// Create the file if it does not exist yet
		/// </summary>
		/// <returns>true if the file was created here</returns>
		private bool CreateTempFile()
		{
			//--- Create the temp Files, which better have a name!
			if (File.Exists(this.Filename))
			{
				return false;
			}
			try
			{
				// CreateText makes an empty file, and closing the writer at once releases its
				// handle.
				File.CreateText(this.Filename).Close();
				return true;
			}
			catch (Exception ex)
			{
				GupLogger.LogException(ex);
				return false;
			}

		}

		public void DeleteTempFile()
		{
			// These checks make deletion a no-op for a cleared name or for a file that was never
			// written.
			if (string.IsNullOrEmpty(this.Filename))
			{
				return;
			}
			if (!File.Exists(this.Filename))
			{
				return;
			}
			GupFileDirectory.DeleteFile(this.Filename, true);
		}

		/// <summary>
		/// Access to _KeepTempFile
		/// </summary>
		/// <returns></returns>
		private bool KeepTempFile()
		{
			return this._KeepTempFile;
		}

		/// <summary>
		/// Setter for _KeepTempFile
		/// </summary>
		/// <param name="newValue"></param>
		private void KeepTempFile(bool newValue)
		{
			this._KeepTempFile = newValue;
		}

		/// <summary>
		/// Does not remove the File at Dispose-time (using block end)
		/// </summary>
		/// <param name="completeFilename">file name to base the new temp-file on</param>
		public static string GetPersistentFileName(string completeFilename = null, bool addTempPath = true, bool useUniqueSubDir = false)
		{
			using (TempFileHelper fileHelper = new TempFileHelper(completeFilename, addTempPath, false, useUniqueSubDir))
			{
				// Setting the flag inside the using block makes the Dispose at the end of the
				// block return early, so the file and any unique sub-folder persist.
				fileHelper.KeepTempFile(true);
				return fileHelper.Filename;
			}
		}
		#endregion
	}
}
