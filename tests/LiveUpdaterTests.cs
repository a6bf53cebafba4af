/*
 * Runs xUnit tests against real SQLite files in the working directory. Sample deletes a file and
 * its journal, creates the schema and loads sample.sql. Most tests rebuild r.db first; the field
 * db opens the same file, so a test can change data through db and read it back through a Server.
 * The web tests host the stub service at the Remote connection string's URL over r.db, and Dispose
 * closes that host after each test.
 */
using System;
using System.Configuration;
using System.IO;
using System.ServiceModel;
using System.Threading;
using LiveUpdate.DataAccessLayer;
using LiveUpdate.LiveUpdater;
using LiveUpdate.Model;
using Xunit;

namespace LiveUpdate.Tests
{
	public class LiveUpdaterTests : IDisposable
	{
		const string KeyCode = "DEMO-0001", RemoteDb = "Data Source=r.db";
		static readonly string Url = ConfigurationManager.ConnectionStrings["Remote"].ConnectionString;
		/// <summary>
		/// xUnit creates a new class instance for each test, so every test gets its own lazily
		/// opened connection to r.db.
		/// </summary>
		Db db = new Db(RemoteDb);
		ServiceHost host;

		static Server Sample(string file)
		{
			File.Delete(file);
			File.Delete(file + "-journal");
			Server server = new Server("Data Source=" + file);
			server.PrepareRepository();
			// sample.sql runs on a separate connection, after the schema exists.
			new Db("Data Source=" + file).ExecuteNonQuery(File.ReadAllText(AppDomain.CurrentDomain.BaseDirectory + "/sample.sql"));
			return server;
		}

		// Mono's ServiceHost.Open leaves a completed TransactionScope on its thread.
		void Host()
		{
			Sample("r.db");
			// The host field is assigned on the worker thread, and Join makes the assignment
			// visible before Host returns.
			Thread thread = new Thread(delegate() { host = LiveUpdate.Stubs.LiveUpdateService.Start(Url, RemoteDb); });
			thread.Start();
			thread.Join();
		}

		public void Dispose()
		{
			if (host != null)
				host.Close();
		}

		[Fact]
		public void RepositoryIsAvailableWhereItOpens()
		{
			// The directory does not exist, so opening fails and both checks report false.
			Server server = new Server("Data Source=missing/r.db");
			Assert.False(server.IsRepositoryAvailable);
			Assert.False(server.PrepareRepository());
			server = Sample("r.db");
			Assert.True(server.IsRepositoryAvailable);
			Assert.True(server.PrepareRepository());
			Assert.Equal(2, server.GetLatestAvailableVersionNumber(KeyCode));
		}

		[Fact]
		public void LatestNumberGivesUnknownCustomerARowOnlyWhenAllowed()
		{
			Server server = Sample("r.db");
			// The lookup through a Server built with false leaves NEW without a row, so its
			// availability is null. The lookup through the default Server adds the row, after
			// which availability has no versions.
			Assert.Equal(0, new Server(RemoteDb, false).GetLatestAvailableVersionNumber("NEW"));
			Assert.Null(server.GetAvailabilityInfomation("NEW"));
			Assert.Equal(0, server.GetLatestAvailableVersionNumber("NEW"));
			Assert.Empty(server.GetAvailabilityInfomation("NEW").Versions);
		}

		[Fact]
		public void AvailabilityKeepsToServicePeriodAndNewestVersion()
		{
			Server server = Sample("r.db");
			AvailabilityInformation info = server.GetAvailabilityInfomation(KeyCode);
			Assert.Equal("LiveUpdate Demo", info.ProductName);
			Assert.Equal(new DateTime(2026, 3, 1), info.VersionDate);
			Assert.Equal(2, info.Versions.Length);
			// Moves the service end between the two versions' dates, so only version 1 counts as
			// available.
			db.ExecuteNonQuery("UPDATE Customers SET ServiceActiveTo = @p0", new DateTime(2026, 2, 15));
			Assert.Equal(1, server.GetAvailabilityInfomation(KeyCode).NewestVersion);
			// Once 1 is recorded, the query starts at version 2, which lies past the service end,
			// so nothing is available.
			server.UpdateNewestVersion(KeyCode, 1);
			Assert.False(server.GetAvailabilityInfomation(KeyCode).IsVersionAvailable);
			server.SetDatabaseOk(KeyCode, 3);
			// SQLite returns the integer as a long, hence 3L.
			Assert.Equal(3L, db.ExecuteScalar("SELECT DatabaseVersion FROM Customers"));
		}

		[Fact]
		public void VersionsAndItemsInRange()
		{
			Server server = Sample("r.db");
			// Version 3 has no items, so its item list is expected to be empty.
			db.ExecuteNonQuery("INSERT INTO Versions (KeyCode, Number) VALUES (@p0, 3)", KeyCode);
			Model.Version[] versions = server.GetVersions(KeyCode, 2, 3);
			Assert.Equal(new byte[] { 0x4D, 0x5A, 2 }, versions[0].VersionItems[0].File);
			Assert.Empty(versions[1].VersionItems);
			// Versions 1 and 2 together hold three items in the sample.
			Assert.Equal(3, server.GetVersionItems(KeyCode, 1, 2).Length);
		}

		[Fact]
		public void DownloadThenUploadCopiesNewVersionsOnce()
		{
			Server remote = Sample("r.db");
			Model.Version[] versions = remote.GetVersions(KeyCode, 1, 2);
			File.Delete("l.db");
			Server local = new Server("Data Source=l.db");
			local.PrepareRepository();
			Assert.True(remote.GetDownloader(KeyCode).Start(versions));
			Assert.True(local.GetUploader(KeyCode).Start(versions));
			// The second upload must add nothing, since three items are expected afterwards.
			Assert.True(local.GetUploader(KeyCode).Start(versions));
			VersionItem[] items = local.GetVersionItems(KeyCode, 1, 2);
			Assert.Equal(3, items.Length);
			Assert.Equal(versions[1].VersionItems[0].File, items[2].File);
			// The version 2 item has the same path and name as the first item of version 1, so
			// that earlier item lost Required.
			Assert.False(items[0].Required);
			Assert.True(items[1].Required);
		}

		[Fact]
		public void UploadThatFailsLeavesNoVersion()
		{
			Server server = Sample("f.db");
			Model.Version[] versions = server.GetVersions(KeyCode, 1, 1);
			// No file with this name exists in the temporary directory, so reading it must throw.
			versions[0].VersionItems[0].FileName = "gone.dll";
			Assert.Throws<FileNotFoundException>(() => server.GetUploader("NEW").Start(versions));
			// Built with false, so the check itself adds no row. It expects that the version row
			// written before the failing item did not remain.
			Assert.Empty(new Server("Data Source=f.db", false).GetVersions("NEW", 1, 1));
		}

		[Fact]
		public void DownloadRefusesFileOutsideTempFolder()
		{
			Server remote = Sample("r.db");
			// A file name that points to the parent directory must make the download throw instead
			// of writing outside the folder.
			db.ExecuteNonQuery("UPDATE VersionItems SET FileName = @p0", @"..\x.dll");
			Assert.Throws<IOException>(() => remote.GetDownloader(KeyCode).Start(remote.GetVersions(KeyCode, 1, 1)));
		}

		[Fact]
		public void WebServiceAnswersAsTheDatabase()
		{
			Host();
			Server web = new Server(Url);
			// NEW starts unknown on the remote. GetLatestAvailableVersionNumber then adds its row,
			// so the next availability query returns a result with a null ProductName.
			Assert.Null(web.GetAvailabilityInfomation("NEW"));
			Assert.Equal(0, web.GetLatestAvailableVersionNumber("NEW"));
			Assert.Null(web.GetAvailabilityInfomation("NEW").ProductName);
			Assert.Equal(new DateTime(2026, 3, 1), web.GetAvailabilityInfomation(KeyCode).Versions[1].Date);
			Assert.Equal(new byte[] { 0x4D, 0x5A, 2 }, web.GetVersions(KeyCode, 1, 2)[1].VersionItems[0].File);
			Assert.Equal("readme.txt", web.GetVersionItems(KeyCode, 1, 2)[1].FileName);
			Assert.Equal(2, web.GetLatestAvailableVersionNumber(KeyCode));
			web.UpdateNewestVersion(KeyCode, 2);
			// Reading r.db directly confirms that the web call stored 2 as the newest version.
			Assert.False(new Server(RemoteDb).GetAvailabilityInfomation(KeyCode).IsVersionAvailable);
		}

		// Main runs once: once used, Mono's web services change the process's configuration.
		[Fact]
		public void MainUpdatesLocalRepositoryFromRemote()
		{
			Host();
			File.Delete("test-local.db");
			// Without a key code, Main prints its usage line and returns 1.
			Assert.Equal(1, Program.Main(new string[0]));
			Assert.Equal(0, Program.Main(new string[] { KeyCode }));
			// test-local.db is expected to hold both sample versions after the update.
			Assert.Equal(2, new Server("Data Source=test-local.db").GetVersions(KeyCode, 1, 2).Length);
			Assert.False(new Server(Url).GetAvailabilityInfomation(KeyCode).IsVersionAvailable);
		}
	}
}
