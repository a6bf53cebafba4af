namespace LiveUpdate.Model
{
	/// <summary>
	/// A customer's version, with the files it brings.
	/// </summary>
	public class Version
	{
		public System.DateTime Date;
		public string Description;
		public int Number;
		public int ApplicationId;
		public VersionItem[] VersionItems;
	}
}
