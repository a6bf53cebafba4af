/*
 * Gives version downloaders and uploaders a shared base: subclasses implement Start and report
 * progress through the two events, raised by the protected On helpers. Files pass through a "temp"
 * folder under the application's startup path, which PrepareTempDirectory creates when absent and
 * CleanTempDirectory deletes with all its contents. GetSourceFileName maps a version item's file
 * name into that folder and refuses names that resolve outside it.
 */
using LiveUpdate.Model;

namespace LiveUpdate.DataAccessLayer
{
	/// <summary>
	/// Base of the downloaders and uploaders, which pass versions through the temporary directory.
	/// </summary>
	public abstract class Processor
	{
		#region Constants
		private const string TEMP_DIRECTORY_NAME = "temp";
		#endregion

		#region Events
		public event System.EventHandler<ProcessingVersionsStartedEventArgs> ProcessingVersionsStarted;
		public event System.EventHandler<ProcessingVersionsFinishedEventArgs> ProcessingVersionsFinished;
		#endregion

		#region Properties
		/// <summary>
		/// Whether the versions went through
		/// </summary>
		public bool Success;
		#endregion

		#region Methods
		public abstract bool Start(Version[] versions);

		protected virtual void OnProcessingVersionsStarted(ProcessingVersionsStartedEventArgs e)
		{
			// The null check skips raising the event when no handler is subscribed.
			if (ProcessingVersionsStarted != null)
				ProcessingVersionsStarted(this, e);
		}

		protected virtual void OnProcessingVersionsFinished(ProcessingVersionsFinishedEventArgs e)
		{
			if (ProcessingVersionsFinished != null)
				ProcessingVersionsFinished(this, e);
		}

		protected void PrepareTempDirectory()
		{
			string tempDirectory = GetTempDirectoryName();

			//sprawdza, czy katalog istnieje
			if (!System.IO.Directory.Exists(tempDirectory))
			{
				//tworzy katalog tymczasowy na pliki
				System.IO.Directory.CreateDirectory(tempDirectory);
			}
		}

		protected void CleanTempDirectory()
		{
			string tempDirectory = GetTempDirectoryName();
			// Checking first keeps Delete from throwing when the folder was never created or is
			// already gone; true removes files and subfolders too.
			if (System.IO.Directory.Exists(tempDirectory))
			{
				System.IO.Directory.Delete(tempDirectory, true);
			}
		}

		protected string GetTempDirectoryName()
		{
			// The separator is a literal backslash, so the path has Windows form.
			return System.Windows.Forms.Application.StartupPath + @"\" + TEMP_DIRECTORY_NAME;
		}

		protected string GetSourceFileName(VersionItem versionItem)
		{
			string sourceFileName = GetTempDirectoryName() + @"\" + versionItem.FileName;
			// Trimming and then adding one separator makes the prefix end in exactly one
			// separator, so a sibling folder such as "temp2" does not pass as inside "temp".
			string tempDirectory = System.IO.Path.GetFullPath(GetTempDirectoryName()).TrimEnd(System.IO.Path.DirectorySeparatorChar) + System.IO.Path.DirectorySeparatorChar;
			// GetFullPath resolves ".." segments: a FileName of "..\app.exe" becomes the startup
			// folder's app.exe, which lacks the prefix, so the call throws; case is ignored, as in
			// Windows paths.
			if (!System.IO.Path.GetFullPath(sourceFileName).StartsWith(tempDirectory, System.StringComparison.OrdinalIgnoreCase))
			{
				throw new System.IO.IOException("File name points outside the temporary directory: " + versionItem.FileName);
			}
			// The unnormalized combined path is returned, not the resolved one.
			return sourceFileName;
		}
		#endregion
	}

	public class ProcessingVersionsStartedEventArgs : System.EventArgs
	{
		public ProcessingVersionsStartedEventArgs(Version[] versions) { }
	}

	public class ProcessingVersionsFinishedEventArgs : System.EventArgs
	{
		public ProcessingVersionsFinishedEventArgs(Version[] versions) { }
	}
}
