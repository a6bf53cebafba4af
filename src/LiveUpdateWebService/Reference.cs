/*
 * Provides a SOAP client for the remote update service. Each method sends its operation name and
 * arguments through SoapHttpClientProtocol.Invoke and casts the first element of the returned
 * array to the result. The three classes below are the XML-serialized shapes of the messages,
 * mapped by public field name, so their fields must match those of the service.
 */
namespace LiveUpdate.LiveUpdater.LiveUpdateWebService
{
	using System.Web.Services;
	using System.Web.Services.Protocols;
	using System.Xml.Serialization;

	/// <summary>
	/// The binding namespace and the SOAP actions must match the ones the service declares, or
	/// calls will not be routed.
	/// </summary>
	[WebServiceBindingAttribute(Name="LiveUpdateSoap", Namespace="http://tempuri.org/")]
	public class LiveUpdate : SoapHttpClientProtocol
	{
		[SoapDocumentMethodAttribute("http://tempuri.org/GetAvailabilityInformation")]
		public AvailabilityInformation GetAvailabilityInformation(string keycode)
		{
			// Invoke returns the response values as an array, and element 0 holds the return
			// value.
			return ((AvailabilityInformation)(Invoke("GetAvailabilityInformation", new object[] {keycode})[0]));
		}

		[SoapDocumentMethodAttribute("http://tempuri.org/UpdateNewestVersion")]
		public void UpdateNewestVersion(string keyCode, int versionNumber)
		{
			// Nothing is returned, so Invoke's result is ignored.
			Invoke("UpdateNewestVersion", new object[] {keyCode, versionNumber});
		}

		[SoapDocumentMethodAttribute("http://tempuri.org/GetLatestAvailableVersionNumber")]
		public int GetLatestAvailableVersionNumber(string keycode)
		{
			return ((int)(Invoke("GetLatestAvailableVersionNumber", new object[] {keycode})[0]));
		}

		[SoapDocumentMethodAttribute("http://tempuri.org/GetVersions")]
		public Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			return ((Version[])(Invoke("GetVersions", new object[] {keycode, versionNumberFrom, versionNumberTo})[0]));
		}

		[SoapDocumentMethodAttribute("http://tempuri.org/GetVersionItems")]
		public VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo)
		{
			return ((VersionItem[])(Invoke("GetVersionItems", new object[] {keycode, versionNumberFrom, versionNumberTo})[0]));
		}
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/")]
	public class AvailabilityInformation
	{
		public bool IsVersionAvailable;
		public Version[] Versions;
		public System.DateTime CurrentDate;
		public int NewestVersion;
		public string ProductName;
		public System.DateTime RegisterDate;
		public System.DateTime ServiceActiveTo;
		public System.DateTime VersionDate;
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/")]
	public class Version
	{
		public System.DateTime Date;
		public string Description;
		public int Number;
		public int ApplicationId;
		public VersionItem[] VersionItems;
	}

	[XmlTypeAttribute(Namespace="http://tempuri.org/")]
	public class VersionItem
	{
		public bool Application;
		public string DestPath;
		/// <summary>
		/// Holds the whole file content, carried in the XML as base64 by XmlSerializer.
		/// </summary>
		public byte[] File;
		public string FileName;
		public bool Register;
		public bool Required;
		public bool RequiredToRun;
		public bool RestartSystem;
		public bool Run;
		public bool RunOnce;
		public bool WaitTillFinished;
		public int VersionId;
		public int Size;
	}
}
