// Stand-in for the vendor's LiveUpdate web service: serves one SQLite repository over SOAP 1.1
// through the project's own Server. mono LiveUpdateService.exe URL CONNECTIONSTRING
using System;
using System.ServiceModel;
using LiveUpdate.LiveUpdater;
using LiveUpdate.Model;

namespace LiveUpdate.Stubs
{
	[ServiceContract(Namespace = "http://tempuri.org/")]
	public interface ILiveUpdate
	{
		[OperationContract(Action = "http://tempuri.org/GetAvailabilityInformation"), XmlSerializerFormat]
		AvailabilityInformation GetAvailabilityInformation(string keycode);

		[OperationContract(Action = "http://tempuri.org/UpdateNewestVersion"), XmlSerializerFormat]
		void UpdateNewestVersion(string keyCode, int versionNumber);

		[OperationContract(Action = "http://tempuri.org/GetLatestAvailableVersionNumber"), XmlSerializerFormat]
		int GetLatestAvailableVersionNumber(string keycode);

		[OperationContract(Action = "http://tempuri.org/GetVersions"), XmlSerializerFormat]
		Model.Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo);

		[OperationContract(Action = "http://tempuri.org/GetVersionItems"), XmlSerializerFormat]
		VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo);
	}

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.Single)]
	internal class LiveUpdateService : Server, ILiveUpdate
	{
		private LiveUpdateService(string connectionString)
			: base(connectionString)
		{
			PrepareRepository();
		}

		public AvailabilityInformation GetAvailabilityInformation(string keycode)
		{
			AvailabilityInformation info = GetAvailabilityInfomation(keycode);
			if (info == null)
				throw new FaultException("Unknown key code: " + keycode);
			return info;
		}

		public static ServiceHost Start(string url, string connectionString)
		{
			ServiceHost host = new ServiceHost(new LiveUpdateService(connectionString), new Uri(url));
			host.AddServiceEndpoint(typeof(ILiveUpdate), new BasicHttpBinding(), "");
			host.Open();
			return host;
		}

		static void Main(string[] args)
		{
			Start(args[0], args[1]);
			System.Threading.Thread.Sleep(System.Threading.Timeout.Infinite);
		}
	}
}
