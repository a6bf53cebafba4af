/*
 * Fetches update information from a remote web service and turns the service's generated types
 * into the program's Model types. Each public method builds a proxy through Service, makes one
 * remote call for the given keycode, and passes the reply through the private converters. Those
 * converters copy fields from availability information down to versions and their items. Only
 * availability information is cached, keyed by the last keycode that succeeded; the other calls
 * reach the service every time.
 */
using System;
using System.Web.Services.Protocols;

namespace LiveUpdate.LiveUpdater
{
	internal class WebServiceChecker : Checker
	{
		#region Private data
		private string _url;
		#endregion

		#region Constructors
		public WebServiceChecker(string url)
		{
			_url = url;
		}
		#endregion

		#region Properties
		/// <summary>
		/// Each access creates a new proxy pointed at the constructor's URL with a timeout of
		/// 10000, so no proxy state is shared between calls.
		/// </summary>
		private LiveUpdateWebService.LiveUpdate Service
		{
			get
			{
				LiveUpdateWebService.LiveUpdate LiveUpdateService = new LiveUpdateWebService.LiveUpdate();
				LiveUpdateService.Url = _url;
				LiveUpdateService.Timeout = 10000;
				return LiveUpdateService;
			}
		}
		#endregion

		#region Private data
		LiveUpdate.Model.AvailabilityInformation availabilityInformation;
		string availabilityKeycode;
		#endregion

		#region Methods
		public override Model.AvailabilityInformation GetAvailabilityInformation(string keycode)
		{
			// The last successful result is cached for the lifetime of this checker, and later
			// calls for the same keycode return it.
			if (availabilityInformation != null && availabilityKeycode == keycode)
				return availabilityInformation;

			// Only SoapException is caught and turned into null; a null result is not cached, so
			// the next call asks the service again, and any other exception reaches the caller.
			try
			{
				availabilityInformation = GetAvailabilityInformation(Service.GetAvailabilityInformation(keycode));
				// Set only after the reply has been converted and stored, so a keycode match
				// always pairs with information fetched for that keycode.
				availabilityKeycode = keycode;
				return availabilityInformation;
			}
			catch (SoapException)
			{
				return null;
			}			
		}

        public override void UpdateNewestVersion(string keyCode, int versionNumber)
        {
            // Forwards the keycode and version number to the service unchanged and returns nothing
            // to check.
            Service.UpdateNewestVersion(keyCode, versionNumber);
        }

		public override int GetLatestAvailableVersionNumber(string keycode)
		{
			return Service.GetLatestAvailableVersionNumber(keycode);
		}


		public override Model.Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			// The remote array goes to the private overload of the same name, chosen by its
			// argument type, which builds the Model array.
			return GetVersions(Service.GetVersions(keycode, versionNumberFrom, versionNumberTo));
		}

		public override Model.VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			return GetVersionItems(Service.GetVersionItems(keycode, versionNumberFrom, versionNumberTo));
		}
		#endregion	
	
	
		#region Private utility methods
		private Model.AvailabilityInformation GetAvailabilityInformation(LiveUpdateWebService.AvailabilityInformation availabilityInformation)
		{
			Model.AvailabilityInformation result = new Model.AvailabilityInformation();
			result.IsVersionAvailable = availabilityInformation.IsVersionAvailable;
			result.Versions = GetVersions(availabilityInformation.Versions);
			result.CurrentDate = availabilityInformation.CurrentDate;
			result.NewestVersion = availabilityInformation.NewestVersion;
			result.ProductName = availabilityInformation.ProductName;
			result.RegisterDate = availabilityInformation.RegisterDate;
			result.ServiceActiveTo = availabilityInformation.ServiceActiveTo;
			result.VersionDate = availabilityInformation.VersionDate;

			return result;
		}

		private Model.Version[] GetVersions(LiveUpdateWebService.Version[] versions)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			// Keeps the service's order; an empty array gives an empty result, and foreach needs a
			// non-null array.
			foreach (LiveUpdateWebService.Version version in versions)
			{
				list.Add(GetVersion(version));
			}

			return (Model.Version[])list.ToArray(typeof(Model.Version));
		}

		private Model.Version GetVersion(LiveUpdateWebService.Version version)
		{
			Model.Version result = new Model.Version();

			result.Date = version.Date;
			result.Description = version.Description;
			result.Number = version.Number;
			result.ApplicationId = version.ApplicationId;
			// Nested items are converted here, so each Model.Version carries its whole converted
			// item list.
			result.VersionItems = GetVersionItems(version.VersionItems);

			return result;
		}

		private Model.VersionItem[] GetVersionItems(LiveUpdateWebService.VersionItem[] versionItems)
		{
			System.Collections.ArrayList list = new System.Collections.ArrayList();

			foreach (LiveUpdateWebService.VersionItem versionItem in versionItems)
			{
				list.Add(GetVersionItem(versionItem));
			}

			return (Model.VersionItem[])list.ToArray(typeof(Model.VersionItem));
		}

		private Model.VersionItem GetVersionItem(LiveUpdateWebService.VersionItem versionItem)
		{
			// Field-by-field copy: a field that exists on both types but is not listed here keeps
			// its default value in the result.
			Model.VersionItem result = new Model.VersionItem();

			result.Application = versionItem.Application;
			result.DestPath = versionItem.DestPath;
			result.File = versionItem.File;
			result.FileName = versionItem.FileName;
			result.Register = versionItem.Register;
			result.Required = versionItem.Required;
			result.RequiredToRun = versionItem.RequiredToRun;
			result.RestartSystem = versionItem.RestartSystem;
			result.Run = versionItem.Run;
			result.RunOnce = versionItem.RunOnce;
			result.WaitTillFinished = versionItem.WaitTillFinished;
			result.VersionId = versionItem.VersionId;
			result.Size = versionItem.Size;

			return result;
		}
		#endregion
	}
}
