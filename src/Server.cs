/*
 * Wraps one server configuration for update checks and transfers. Each constructor resolves a
 * ServerConfig, from either a ServerType or a connection string, and caches a Checker from it.
 * Version queries go through that cached checker. Downloaders, uploaders, repository checks and
 * preparation instead ask the config for a new object on every call. The canUpdateDatabase flag,
 * true by default, only changes how the latest version number is fetched.
 */
using System;
using LiveUpdate.DataAccessLayer.Checker;
using LiveUpdate.DataAccessLayer;
using LiveUpdate.DataAccessLayer.Downloader;
using LiveUpdate.DataAccessLayer.Uploader;

namespace LiveUpdate.LiveUpdater
{
    /// <summary>
    /// This class provides the wrapper for processing the information donwloaded from repository.
    /// </summary>
    internal class Server
    {
        /// <summary>
        /// Created once per instance and shared by the version-query methods; UpdateNewestVersion
        /// does not use it.
        /// </summary>
        private Checker _checker;
        private ServerType _serverType;
        private ServerConfig _serverConfig;
        /// <summary>
        /// Every constructor overwrites this, so the initializer only matters if another
        /// constructor is added.
        /// </summary>
        private bool _canUpdateDatabase = true;

        public Server(ServerType serverType, bool canUpdateDatabase)
        {
            this._canUpdateDatabase = canUpdateDatabase;
            this._serverType = serverType;
            this._serverConfig = Config.GetServerConfig(serverType);
            this._checker = this._serverConfig.GetChecker();
        }

        public Server(ServerType serverType)
            :this(serverType, true)
        { }

        /// <summary>
        /// This path never assigns _serverType, so it keeps the enum's default value.
        /// </summary>
        public Server(string connectionString, bool canUpdateDatabase)
        {
            this._canUpdateDatabase = canUpdateDatabase;
            this._serverConfig = Config.GetServerConfig(connectionString);
            this._checker = this._serverConfig.GetChecker();
        }

        public Server(string connectionString)
            :this(connectionString, true)
        { }

        /// <summary>
        /// 是否可以到服务器仓库中查找指定信息
        /// </summary>
        public bool IsRepositoryAvailable
        {
            get
            {
                // Passes an empty keycode, and a new uploader is obtained each time the property
                // is read, so repeated reads repeat the check.
                Uploader uploader = this.GetUploader(string.Empty);
                return uploader.IsRepositoryAvailable();
            }
        }

        /// <summary>
        /// 准备服务器更新库。如果有必要初始话相应的表等数据库对象。
        /// </summary>
        public bool PrepareRepository()
        {
            Uploader uploader = this.GetUploader(string.Empty);
            return uploader.PrepareRepository();
        }

        /// <summary>
        /// 获取服务器上指定客户最新版本的编号。如果发现客户相应的数据库信息还没有初始化，则进行自动完成更新。
        /// </summary>
        public int GetLatestAvailableVersionNumber(string keycode)
        {
            // With the flag set, the one-argument overload is called and the checker's own default
            // applies; otherwise false is passed explicitly to that overload.
            if (this._canUpdateDatabase)
            {
                return this._checker.GetLatestAvailableVersionNumber(keycode);
            }
            else
            {
                return this._checker.GetLatestAvailableVersionNumber(keycode, false);
            }
        }

        /// <summary>
        /// 获取服务器上指定客户的可用更新情况。
        /// </summary>
        public LiveUpdate.Model.AvailabilityInformation GetAvailabilityInfomation(string keycode)
        {
            return this._checker.GetAvailabilityInformation(keycode);
        }

        /// <summary>
        /// 获取服务器上指定客户版本编号处于指定范围内的版本列表。
        /// </summary>
        public LiveUpdate.Model.Version[] GetVersions(string keycode, int versionNumberFrom, int versionNumberTo)
        {
            return this._checker.GetVersions(keycode, versionNumberFrom, versionNumberTo);
        }

        /// <summary>
        /// Same range query as GetVersions, but returns the individual items for those versions.
        /// </summary>
        public LiveUpdate.Model.VersionItem[] GetVersionItems(string keycode, int versionNumberFrom, int versionNumberTo)
        {
            return this._checker.GetVersionItems(keycode, versionNumberFrom, versionNumberTo);
        }

        /// <summary>
        /// 获取服务器上的指定客户最新下载包的下载器。
        /// </summary>
        public Downloader GetDownloader(string keycode)
        {
            return this._serverConfig.GetDownloader(keycode);
        }

        /// <summary>
        /// 获取服务器上面指定客户的最新更新包的上传器。
        /// </summary>
        public Uploader GetUploader(string keycode)
        {
            return this._serverConfig.GetUploader(keycode);
        }

        /// <summary>
        /// 更新服务器上指定客户的最新版本记录
        /// </summary>
        public void UpdateNewestVersion(string keyCode, int versionNumber)
        {
            // Asks the config for a fresh checker rather than reusing the cached _checker.
            this._serverConfig.GetChecker().UpdateNewestVersion(keyCode, versionNumber);
        }

        /// <summary>
        /// 设置相应的数据库已经更新。
        /// </summary>
        public void SetDatabaseOk(string keyCode, int versionNumber)
        {
            // The keycode is used twice: to pick the uploader and as an argument to SetDatabaseOk.
            this.GetUploader(keyCode).SetDatabaseOk(keyCode, versionNumber);
        }
    }
}
