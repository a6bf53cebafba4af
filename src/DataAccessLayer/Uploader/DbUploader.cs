/*
 * Writes versions into a SQLite repository through Db. IsRepositoryAvailable and PrepareRepository
 * open the database and run the schema script. InsertVersion writes one Versions row and then its
 * items. UpdateRequiredField clears Required on every item that a later version of the same key
 * code replaces.
 */
using LiveUpdate.Model;

namespace LiveUpdate.DataAccessLayer.Uploader
{
	/// <summary>
	/// Puts versions into a SQLite update repository.
	/// </summary>
	internal class DbUploader : LiveUpdate.LiveUpdater.Uploader
	{
		#region Constructors
		public DbUploader(Db db, string keyCode)
		{
			Db = db;
			KeyCode = keyCode;
		}
		#endregion

		#region Methods
		public override bool IsRepositoryAvailable()
		{
			return Db.Open();
		}

		public override bool PrepareRepository()
		{
			if (!IsRepositoryAvailable())
				return false;
			Db.CreateTables();
			return true;
		}

		protected override void InsertVersion(Version version)
		{
			Db.ExecuteNonQuery("INSERT INTO Versions (KeyCode, Number, Date, Description, ApplicationId) VALUES (@p0, @p1, @p2, @p3, @p4)",
				KeyCode, version.Number, version.Date, version.Description, version.ApplicationId);
			// last_insert_rowid gives the Id of the Versions row just inserted on this connection,
			// which links the items below to it.
			object versionId = Db.ExecuteScalar("SELECT last_insert_rowid()");
			foreach (VersionItem item in version.VersionItems)
			{
				// The File column gets the bytes read from disk at GetSourceFileName, not
				// item.File. A missing file throws before the row is inserted.
				Db.ExecuteNonQuery("INSERT INTO VersionItems (VersionId, Application, DestPath, File, FileName, Register, Required, RequiredToRun, RestartSystem, Run, RunOnce, WaitTillFinished, Size) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
					versionId, item.Application, item.DestPath, System.IO.File.ReadAllBytes(GetSourceFileName(item)), item.FileName, item.Register,
					item.Required, item.RequiredToRun, item.RestartSystem, item.Run, item.RunOnce, item.WaitTillFinished, item.Size);
			}
		}

		/// <summary>
		/// An item that a newer version replaces (same DestPath and FileName) is no longer required.
		/// </summary>
		protected override void UpdateRequiredField()
		{
			// IS treats two NULLs as equal, so items with NULL paths also match. For example, if
			// versions 1 and 2 both ship the same DestPath and FileName, the version 1 item gets
			// Required = 0 and the version 2 item is left as it is. Other key codes are untouched.
			Db.ExecuteNonQuery("UPDATE VersionItems SET Required = 0 WHERE EXISTS (SELECT 1 FROM Versions v, Versions nv, VersionItems n"
				+ " WHERE v.Id = VersionItems.VersionId AND v.KeyCode = @p0 AND nv.KeyCode = @p0 AND nv.Number > v.Number"
				+ " AND n.VersionId = nv.Id AND n.DestPath IS VersionItems.DestPath AND n.FileName IS VersionItems.FileName)", KeyCode);
		}
		#endregion
	}
}
