namespace LiveUpdate.Model
{
	/// <summary>
	/// One file of a version, with its content and what to do with it.
	/// </summary>
	public class VersionItem
	{
		public bool Application;
		public string DestPath;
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
