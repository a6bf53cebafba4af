/*
 * Updates the local repository from the remote one for the key code given on the command line. It
 * makes sure the local repository opens and has its tables, then asks the remote for the versions
 * available. It downloads them to the temporary directory, uploads them into the local repository,
 * and finally records the newest version on both sides. It returns 1 for a missing argument, an
 * unavailable local repository or an unknown key code, and 0 otherwise.
 */
using System;
using LiveUpdate.DataAccessLayer;
using LiveUpdate.Model;

namespace LiveUpdate.LiveUpdater
{
	/// <summary>
	/// Updates the local repository of a customer from the remote server: LiveUpdater.exe KEYCODE
	/// </summary>
	internal class Program
	{
		internal static int Main(string[] args)
		{
			if (args.Length == 0)
			{
				Console.WriteLine("Usage: LiveUpdater.exe KEYCODE");
				return 1;
			}
			string keyCode = args[0];

			Server local = new Server(ServerType.Local);
			if (!local.IsRepositoryAvailable || !local.PrepareRepository())
			{
				Console.WriteLine("The local repository is not available.");
				return 1;
			}

			Server remote = new Server(ServerType.Remote);
			AvailabilityInformation info = remote.GetAvailabilityInfomation(keyCode);
			if (info == null)
			{
				Console.WriteLine("Unknown key code: " + keyCode);
				return 1;
			}
			if (!info.IsVersionAvailable)
			{
				Console.WriteLine("No new version; the service is active to {0:d}.", info.ServiceActiveTo);
				return 0;
			}

			local.GetLatestAvailableVersionNumber(keyCode);
			// Download must come first, because the uploader reads each item's file from the
			// temporary directory that the downloader fills.
			Start(remote.GetDownloader(keyCode), "Download", info.Versions);
			Start(local.GetUploader(keyCode), "Upload", info.Versions);
			// This is reached only if both steps returned without throwing, so a failed step
			// leaves the remote's newest version unchanged.
			remote.UpdateNewestVersion(keyCode, info.NewestVersion);
			local.SetDatabaseOk(keyCode, info.NewestVersion);
			Console.WriteLine("Updated to version " + info.NewestVersion);
			return 0;
		}

		private static void Start(Processor processor, string name, Model.Version[] versions)
		{
			// The anonymous handlers capture name and versions for the console messages.
			processor.ProcessingVersionsStarted += delegate { Console.WriteLine(name + " started: " + versions.Length + " version(s)"); };
			processor.ProcessingVersionsFinished += delegate { Console.WriteLine(name + " finished"); };
			processor.Start(versions);
		}
	}
}
