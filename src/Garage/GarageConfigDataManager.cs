namespace Garage
{
    /// <summary>
    /// Saves and loads the GarageConfig at Garage/GarageConfig through a lazily created single
    /// instance.
    /// </summary>
    public class GarageConfigDataManager : DataManagement.DocsDataManager
    {
        readonly string relativeFilePath = "Garage/";
        readonly string fileName = "GarageConfig";

        private static GarageConfigDataManager instance;
        public static GarageConfigDataManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GarageConfigDataManager();
                    instance.LoadGarageConfig();
                }

                return instance;
            }
        }

        public GarageConfig Config { get; private set; }

        private string FilePath { get { return relativeFilePath + fileName; } }

        /// <summary>
        /// Nothing saved yet gives a new GarageConfig, so Config is never null.
        /// </summary>
        public GarageConfig LoadGarageConfig()
        {
            Config = LoadData<GarageConfig>(FilePath);
            if (Config == null)
            {
                Config = new GarageConfig();
            }
            return Config;
        }

        public void SaveGarageConfig()
        {
            IOUtils.CreateDirectoryInDataPath(relativeFilePath);

            SaveData(FilePath, Config);
        }
    }
}
