/*
 * Creates a randomly named folder under the shared temporary path when constructed, and deletes it
 * again on Dispose or, failing that, when the finalizer runs.
 */
using System;
using System.IO;

namespace Belviren.Tools
{
	public class TempDirectoryHelper : IDisposable
	{
		#region Fields (1) 

		private string _PathName;

		#endregion Fields 

		#region Constructors (1) 
		/// <summary>
		/// New Temp-directory within the standard Gp4omail-Temp-directory
		/// </summary>
		public TempDirectoryHelper()
		{
			// GetRandomFileName supplies a random name of the form eight characters, a dot and
			// three characters, so two helpers practically never share a folder.
			this._PathName = Path.Combine(GupFileDirectory.GetGpg4oTempPath(), Path.GetRandomFileName());
			GupFileDirectory.MakeDir(this._PathName);
		}

		#endregion Constructors 

		#region Properties (1) 


		/// <summary>
		/// Pathname only
		/// </summary>
		/// <value>
		/// Absolute Pathname of this TempDirectory
		/// </value>
		public string PathOnly
		{
			get {
				return this._PathName;
			}
		}
		#endregion

		#region Methods (2) 

		/// <summary>
		/// Finalizer
		/// </summary>
		~TempDirectoryHelper()
		{
			this.Dispose();
		}
		/// <summary>
		/// call the recursive GupFileDirectory.DeleteDirectory-method from the GupFileDirectory-class
		/// </summary>
		public void Dispose()
		{
			try {
				// Any failure during deletion is swallowed because Dispose can run from the
				// finalizer, where an escaping exception would end the process.
				GupFileDirectory.DeleteDirectory(this._PathName, false);
			} catch {
			}
		}
		#endregion
	}
}
