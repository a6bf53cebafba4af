namespace LiveUpdate.LiveUpdater
{
	/// <summary>
	/// Reads what a server offers its customers.
	/// </summary>
	internal abstract class Checker
	{
		#region Methods
		public abstract Model.AvailabilityInformation GetAvailabilityInformation(string keycode);

		public abstract void UpdateNewestVersion(string keyCode, int versionNumber);

		public abstract int GetLatestAvailableVersionNumber(string keycode);

		/// <summary>
		/// With canUpdateDatabase false the checker writes nothing.
		/// </summary>
		public virtual int GetLatestAvailableVersionNumber(string keycode, bool canUpdateDatabase)
		{
			return GetLatestAvailableVersionNumber(keycode);
		}

		public abstract Model.Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo);

		public abstract Model.VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo);
		#endregion
	}
}
