using System;

namespace LiveUpdate.Model
{
	/// <summary>
	/// What a server offers one customer: the customer's data and the versions available to it.
	/// </summary>
	public class AvailabilityInformation
	{
		public bool IsVersionAvailable;
		public Version[] Versions;
		public DateTime CurrentDate;
		public int NewestVersion;
		public string ProductName;
		public DateTime RegisterDate;
		public DateTime ServiceActiveTo;
		public DateTime VersionDate;
	}
}
