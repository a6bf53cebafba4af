/*
 * Runs the download step: it raises the started event, empties and recreates the temporary
 * directory, and writes every item's bytes to the path that GetSourceFileName gives. Afterwards it
 * raises the finished event and reports success. An exception from a write leaves Success unset.
 */
using LiveUpdate.Model;

namespace LiveUpdate.DataAccessLayer.Downloader
{
	/// <summary>
	/// Fetches the files of a customer's versions from a server into the temporary directory.
	/// </summary>
	internal class Downloader : Processor
	{
		#region Private data
		private LiveUpdate.LiveUpdater.Checker _checker;
		private string _keyCode;
		#endregion

		#region Constructors
		public Downloader(LiveUpdate.LiveUpdater.Checker checker, string keyCode)
		{
			_checker = checker;
			_keyCode = keyCode;
		}
		#endregion

		#region Methods
		public override bool Start(Version[] versions)
		{
			OnProcessingVersionsStarted(new ProcessingVersionsStartedEventArgs(versions));

			CleanTempDirectory();
			PrepareTempDirectory();
			foreach (Version version in versions)
			{
				// Items are fetched again from the checker for each version, rather than taken
				// from version.VersionItems.
				foreach (VersionItem versionItem in _checker.GetVersionItems(_keyCode, version.Number, version.Number))
				{
					System.IO.File.WriteAllBytes(GetSourceFileName(versionItem), versionItem.File);
				}
			}

			OnProcessingVersionsFinished(new ProcessingVersionsFinishedEventArgs(versions));
			Success = true;
			return Success;
		}
		#endregion
	}
}
