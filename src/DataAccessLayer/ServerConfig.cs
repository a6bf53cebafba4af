namespace LiveUpdate.DataAccessLayer
{
	/// <summary>
	/// One server: an http URL is a web service, any other connection string a SQLite database.
	/// </summary>
	internal class ServerConfig
	{
		#region Private data
		private string _connectionString;
		#endregion

		#region Constructors
		public ServerConfig(string connectionString)
		{
			_connectionString = connectionString;
		}
		#endregion

		#region Methods
		public LiveUpdate.LiveUpdater.Checker GetChecker()
		{
			if (_connectionString.StartsWith("http"))
				return new LiveUpdate.LiveUpdater.WebServiceChecker(_connectionString);
			return new Checker.DbChecker(new Db(_connectionString));
		}

		public Downloader.Downloader GetDownloader(string keyCode)
		{
			return new Downloader.Downloader(GetChecker(), keyCode);
		}

		public LiveUpdate.LiveUpdater.Uploader GetUploader(string keyCode)
		{
			return new Uploader.DbUploader(new Db(_connectionString), keyCode);
		}
		#endregion
	}
}
