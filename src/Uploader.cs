using LiveUpdate.Model;
using LiveUpdate.DataAccessLayer;

namespace LiveUpdate.LiveUpdater
{
	/// <summary>
	/// Klasa wspólna dla uploaderów - plików XML i Bazy danych
	/// </summary>
	abstract class Uploader : Processor
	{
		#region Properties

		/// <summary>
		/// Kod uwierzytelniający produkt
		/// </summary>
		private string _keyCode;

		public string KeyCode
		{
			get
			{
				return _keyCode;
			}

			set
			{
				_keyCode = value;
			}
		}

		/// <summary>
		/// Link do bazy danych
		/// </summary>
		Db _db;

		protected Db Db
		{
			get
			{
				return _db;
			}

			set
			{
				_db = value;
			}
		}

		#endregion

		#region Methods
		public virtual void SetDatabaseOk(string keyCode, int versionNumber)
		{
			// The keyCode parameter is ignored and the KeyCode property is passed on instead.
			Db.SetDatabaseOk(KeyCode, versionNumber);
		}


		/// <summary>
		/// Czy repozytorium plików jst dostępne (np czy można połączyć się z bazą danych)
		/// </summary>
		/// <returns>Czy repozytorium jest dostępne</returns>
		public abstract bool IsRepositoryAvailable();

		/// <summary>
		/// Przygotowuje repoozytorium do użycia (np.: Tworzy bazę danych, tworzy katalog...)
		/// jeżeli jest konieczne
		/// </summary>
		/// <returns>Czy repozytorium jest gotowe do użycia (po zakończeniu operacji)</returns>
		public abstract bool PrepareRepository();

		public override bool Start(Version[] versions)
		{
			return UploadVersions(versions);
		}

		/// <summary>
		/// Wysyła paczki wersji
		/// </summary>
		/// <param name="versions">Tablica wersji</param>
		/// <returns>Czy wszystko się udało</returns>
		protected bool UploadVersions(Version[] versions)
		{
			//event
			ProcessingVersionsStartedEventArgs e = new ProcessingVersionsStartedEventArgs(versions);
			OnProcessingVersionsStarted(e);

			// Versions numbered at or below this value are already in the repository and are
			// skipped, so running the upload twice inserts nothing new the second time.
			int lastVersionNumber = Db.GetLatestAvailableVersionNumber(KeyCode);
            //przelistowywanie wersji
            foreach (Version version in versions)
            {              
                //wrzucamy tylko nowe wersje
                if (version.Number > lastVersionNumber)
                {
                    // Each version gets its own transaction, so the version and the required-field
                    // update are committed together. An exception here leaves the transaction
                    // uncommitted and stops the loop, and versions committed before it stay in
                    // place.
                    Db.BeginTransaction();
					InsertVersion(version);
					UpdateRequiredField();
					Db.CommitTransaction();					
                }
            }

			//event
			ProcessingVersionsFinishedEventArgs e1 = new ProcessingVersionsFinishedEventArgs(versions);
			OnProcessingVersionsFinished(e1);

			// Success is set only when every version has gone through without an exception.
			// Skipped versions still count as success.
			Success = true;

			return Success;         
		}

		/// <summary>
		/// Metoda wrzucająca wersję (do odpowiedniego zasobi)
		/// </summary>
		/// <param name="version">Wersja</param>
		protected abstract void InsertVersion(Version version);

		/// <summary>
		/// Uaktualnia dane o wymaganiach wersji
		/// </summary>
		protected abstract void UpdateRequiredField();
		#endregion
	}
}
