using System.Configuration;

namespace LiveUpdate.DataAccessLayer
{
	/// <summary>
	/// Reads the servers' settings from the program's configuration.
	/// </summary>
	internal class Config
	{
		public static ServerConfig GetServerConfig(ServerType serverType)
		{
			return GetServerConfig(ConfigurationManager.ConnectionStrings[serverType.ToString()].ConnectionString);
		}

		public static ServerConfig GetServerConfig(string connectionString)
		{
			return new ServerConfig(connectionString);
		}
	}
}
