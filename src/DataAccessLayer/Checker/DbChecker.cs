/*
 * Answers a customer's update queries directly from a SQLite repository through Db.
 * GetAvailabilityInformation reads the customer row and then calls GetVersions for every version
 * numbered above the customer's NewestVersion. GetVersions fills each version's items through
 * GetVersionItems, one query per version. By default the GetLatestAvailableVersionNumber overloads
 * first insert a bare customer row, so a later availability query for that key code finds a
 * customer.
 */
using System;
using System.Collections;
using LiveUpdate.Model;
using Version = LiveUpdate.Model.Version;

namespace LiveUpdate.DataAccessLayer.Checker
{
	/// <summary>
	/// Reads what a SQLite update repository offers its customers.
	/// </summary>
	internal class DbChecker : LiveUpdate.LiveUpdater.Checker
	{
		#region Private data
		private Db _db;
		#endregion

		#region Constructors
		public DbChecker(Db db)
		{
			_db = db;
		}
		#endregion

		#region Methods
		/// <summary>
		/// The versions above the customer's newest one dated within its service; null for an unknown customer.
		/// </summary>
		public override AvailabilityInformation GetAvailabilityInformation(string keycode)
		{
			// Read fills the AvailabilityInformation fields whose names match these columns; a
			// NULL column leaves its field at its default.
			ArrayList customers = _db.Read(typeof(AvailabilityInformation), "SELECT ProductName, RegisterDate, ServiceActiveTo, NewestVersion FROM Customers WHERE KeyCode = @p0", keycode);
			if (customers.Count == 0)
				return null;

			AvailabilityInformation result = (AvailabilityInformation)customers[0];
			// The date comes from this machine's clock at the time of the query.
			result.CurrentDate = DateTime.Now;
			ArrayList versions = new ArrayList();
			// For example, a stored NewestVersion of 1 asks for versions 2 and up. They arrive
			// ordered by Number, so after the loop NewestVersion and VersionDate hold the last
			// version dated within the service.
			foreach (Version version in GetVersions(keycode, result.NewestVersion + 1, int.MaxValue))
			{
				// A version dated after ServiceActiveTo is skipped, but the loop goes on to check
				// later versions.
				if (version.Date <= result.ServiceActiveTo)
				{
					versions.Add(version);
					result.NewestVersion = version.Number;
					result.VersionDate = version.Date;
				}
			}
			result.Versions = (Version[])versions.ToArray(typeof(Version));
			result.IsVersionAvailable = versions.Count > 0;
			return result;
		}

		public override void UpdateNewestVersion(string keyCode, int versionNumber)
		{
			_db.ExecuteNonQuery("UPDATE Customers SET NewestVersion = @p1 WHERE KeyCode = @p0", keyCode, versionNumber);
		}

		public override int GetLatestAvailableVersionNumber(string keycode)
		{
			return GetLatestAvailableVersionNumber(keycode, true);
		}

		public override int GetLatestAvailableVersionNumber(string keycode, bool canUpdateDatabase)
		{
			// INSERT OR IGNORE leaves an existing customer untouched. A new row gets only its
			// KeyCode, so its other columns are NULL.
			if (canUpdateDatabase)
				_db.ExecuteNonQuery("INSERT OR IGNORE INTO Customers (KeyCode) VALUES (@p0)", keycode);
			return _db.GetLatestAvailableVersionNumber(keycode);
		}

		public override Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			ArrayList versions = _db.Read(typeof(Version), "SELECT Number, Date, Description, ApplicationId FROM Versions WHERE KeyCode = @p0 AND Number BETWEEN @p1 AND @p2 ORDER BY Number", keycode, versionNumberFrom, versionNumberTo);
			foreach (Version version in versions)
			{
				// Each version takes a separate query for its own number only.
				version.VersionItems = GetVersionItems(keycode, version.Number, version.Number);
			}
			return (Version[])versions.ToArray(typeof(Version));
		}

		public override VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			ArrayList versionItems = _db.Read(typeof(VersionItem), "SELECT i.* FROM VersionItems i JOIN Versions v ON v.Id = i.VersionId WHERE v.KeyCode = @p0 AND v.Number BETWEEN @p1 AND @p2 ORDER BY v.Number, i.Id", keycode, versionNumberFrom, versionNumberTo);
			return (VersionItem[])versionItems.ToArray(typeof(VersionItem));
		}
		#endregion
	}
}
