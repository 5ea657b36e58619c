/*
 * Downloads a versioned set of configuration files, stores them in the app's persistent data
 * folder and parses them into handler objects. The set is a JSON game configuration, a value map,
 * an XML localization file, an XML test configuration and one XML file per promo system. At start
 * a version number is read from the server. If it is newer than the one stored in PlayerPrefs, or
 * a cached file is missing, coroutines download all files at once; otherwise cached files or the
 * bundled TextAssets are used. Each download sets shared per-file downloaded and error flags and
 * calls ProcessConfigFile, which waits until all flags are set, then saves or falls back, parses,
 * records the version and raises ConfigurationFileProcessed.
 */
using System;
using System.IO;
using System.Text;
using SBS.JSON;
using System.Collections;
using System.Collections.Generic;
using LandaVia.Util;
using System.Security.Cryptography;
using UnityEngine;

public class ConfigurationManager : MonoBehaviour
{
	/// <summary>
	/// Assigned in Awake; each instance that wakes overwrites it, so the last one to run Awake
	/// wins.
	/// </summary>
	public static ConfigurationManager Instance = null;

	/// <summary>
	/// One promo system set up in the Inspector. PromoSystemID is the lookup key. The TextAsset
	/// supplies the bundled fallback bytes, and its asset name is the file name used both on the
	/// server (with ".xml") and on disk. The hidden fields hold the download state that
	/// LoadPromoFile, ProcessDownloadedFile and ProcessConfigFile share.
	/// </summary>
	[Serializable]
	public class PromoSystemData
	{
		public string PromoSystemID;
		public TextAsset PromoTextAsset;

		[HideInInspector]
		public bool Downloaded;
		[HideInInspector]
		public WWW Request;
		[HideInInspector]
		public bool Error;
		[HideInInspector]
		public string LatestDataString;
	}

	/// <summary>
	/// Version number that stands for the bundled data: a lower server version is raised to it, and
	/// reaching it writes the bundled TextAssets instead of downloading.
	/// </summary>
	private const int DEFAULT_LATEST = 10;
	/// <summary>
	/// On a local test server this replaces both the default and the stored version. A server
	/// version above 1000 then always downloads, exactly 1000 uses bundled data, and below 1000
	/// downloads only when files are missing.
	/// </summary>
	private const int DEFAULT_LATEST_LOCAL = 1000;

	//local files
	private const string VALUE_MAP_FILE = "ValueMap.json";
	private const string GAME_CONFIG_FILE = "GameConfiguration.json";
	private const string LOCALIZATION_FILE = "translations.xml";
	private const string TREAT_AB_TEST_FILE = "TreatABTestConfiguration.xml";


    /// <summary>
    /// True while the version request or a full download is in flight; cleared in
    /// ProceedWithoutDownloading or after a downloaded set is parsed.
    /// </summary>
    public static bool IsUploadingConfig = false;
    [HideInInspector]
    public bool DataReady = false;

    /// <summary>
    /// Bundled copies written to persistent data when the default version is in use or a download
    /// fails.
    /// </summary>
    public TextAsset TestConfigurationFile;
	public TextAsset TestValueMapFile;
	public TextAsset TestLocalizationFile;
	public TextAsset TestTreatABTestConfigFile;

	/// <summary>
	/// Raised at the very end of ProcessConfigFile, after DataReady is set.
	/// </summary>
	public event Action ConfigurationFileProcessed;

	public TiersConfigurationHandler TiersConfigs;
	public CustomizationDataHandler CustomizationConfigs;
	public EquipmentsConfigurationHandler EquipmentsConfigs;
	public HoleConfigHandler HolesConfigs;
	public MonkeyConfigHandler MonkeyConfigs;
	public ClubConfigurationHandler ClubConfigs;
	public BallPowersConfigsHandler BallPowersConfigs;
	public GeneralConfigHandler GeneralConfigs;
	public XPProgressionConfigurationHandler XpProgressionConfigs;
	public ProductsDataHandler ProductsDataConfigs;
	public ShopConfigurationHandler ShopConfigs;
	public BoxesConfigurationHandler BoxesConfigs;
	public LanguagesConfigurationHandler LanguagesConfigs;
	public GdprConfigHandler GdprConfigs;
	public ExtraProductsConfigHandler ExtraProductsConfigs;
	public LuckyShotConfigHandler LuckyShotConfigs;
	public LeaderboardsConfigurationHandler LeaderboardsConfigs;
	public AchievementsConfigurationHandler AchievementsConfigs;
	public SocialConfigurationHandler SocialConfigHandler;

	/// <summary>
	/// Name of the server file whose body is the latest version number.
	/// </summary>
	private string currentLatestFile = null;

	/// <summary>
	/// Requests are fields rather than locals so ProcessConfigFile can save and dispose them after
	/// the last coroutine finishes.
	/// </summary>
	private WWW valueMapRequest;
	private WWW configRequest;
	private WWW localizationRequest;
	private WWW treatABTestConfigRequest;
	/// <summary>
	/// The "gameConfig" object from the game configuration JSON, handed to ConfigurationParser.
	/// </summary>
	private Dictionary<string, object> latestConfiguration;
	/// <summary>
	/// PlayerPrefs key holding the configuration version that was last parsed.
	/// </summary>
	private string latestVersionId = "k_lstvrs_cnf";
	private string treatABTestString = String.Empty;

	/// <summary>
	/// A downloaded flag means the file is settled: either loaded, or failed with its error flag
	/// set. ProcessConfigFile waits until all are true and only then reads the error flags.
	/// </summary>
	private bool valueMapDownloaded = false;
	private bool gameConfigDownloaded = false;
	private bool localizationDownloaded = false;
	private bool treatABTestConfigDownloaded = false;
	private bool valueMapError = false;
	private bool gameConfigError = false;
	private bool localizationError = false;
	private bool treatABTestConfigError = false;

	private Dictionary<string, Dictionary<string, string>> languageDictionary = null;

	/// <summary>
	/// Server version, or DEFAULT_LATEST after a fallback; written to PlayerPrefs after a
	/// successful parse.
	/// </summary>
	private int latestConfigVersion = DEFAULT_LATEST;

	/// <summary>
	/// androidVersion values of the versionMatrixList rows in sheet order; searched by
	/// GetClientVersionId.
	/// </summary>
	private List<int> versionMatrixList = new List<int>();

    [SerializeField]
	PromoSystemData[] PromoSystems;

	/// <summary>
	/// Filled from PromoSystems in Awake and keyed by PromoSystemID; a duplicate ID makes
	/// Dictionary.Add throw.
	/// </summary>
	Dictionary<string, PromoSystemData> m_kPromoSystems = new Dictionary<string, PromoSystemData>();
	

    public Dictionary<string, object> LatestConfiguration
    {
        get { return latestConfiguration;}
    }

	/// <summary>
	/// Trailing slashes are trimmed from the base and slashes on both ends from the postfix, so one
	/// slash joins them; e.g. "a/" and "/b/" give "a/b/".
	/// </summary>
	public string GetAssetBundlePath()
	{
		// SERVER [data / assetbundles_data] / PLATFORM [android/ios] /
		return BuildConfigurationHandling.AssetBundlePathData.GetCurrentValue().TrimEnd(new char[]{'/'})
			+ "/" + BuildConfigurationHandling.AssetBundlePostfixData.GetCurrentValue().Trim(new char[]{'/'})
			+ "/";
	}

	public Dictionary<string, PromoSystemData> GetMcPromoSystemData()
	{
		return m_kPromoSystems;
	}

	void Awake()
	{
		// Awake runs before Start, so the dictionary is filled before any download starts.
		Instance = this;
		
		for(int a=0; a<PromoSystems.Length; a++)
		{
			m_kPromoSystems.Add(PromoSystems[a].PromoSystemID, PromoSystems[a]);
		}

		// After this only m_kPromoSystems holds the promo entries; PromoSystems is null from here
		// on.
		Array.Clear(PromoSystems, 0, PromoSystems.Length);
		PromoSystems = null;
	}

	void Start()
	{
		currentLatestFile = BuildConfigurationHandling.LatestFileNameData.GetCurrentValue();
		// Stays false until ProcessConfigFile finishes a parse.
		DataReady = false;
		InitializeConfigurationFile();
    }

	private Dictionary<string, Dictionary<string, object>> configDataMap
	{
		get;
		set;
	}

	public void InitializeConfigurationFile()
	{
		CheckConfigurationFile();
    }
	
	void ParseConfigurationData()
	{
		ConfigurationParser.Initialize(latestConfiguration);
	}

	/// <summary>
	/// Runs right after ConfigurationParser.Initialize in ProcessConfigFile, so each parse replaces
	/// every handler object. GeneralConfigs stays null until the first parse.
	/// </summary>
	private void InitializeHandlers()
	{
		GeneralConfigs = new GeneralConfigHandler();
		TiersConfigs = new TiersConfigurationHandler();
		CustomizationConfigs = new CustomizationDataHandler();
		EquipmentsConfigs = new EquipmentsConfigurationHandler();
		HolesConfigs = new HoleConfigHandler();
		MonkeyConfigs = new MonkeyConfigHandler();
		ClubConfigs = new ClubConfigurationHandler();
		BallPowersConfigs = new BallPowersConfigsHandler();
		XpProgressionConfigs = new XPProgressionConfigurationHandler();
		ProductsDataConfigs = new ProductsDataHandler();
		ShopConfigs = new ShopConfigurationHandler();
		BoxesConfigs = new BoxesConfigurationHandler();
		LanguagesConfigs = new LanguagesConfigurationHandler();
		GdprConfigs = new GdprConfigHandler();
		ExtraProductsConfigs = new ExtraProductsConfigHandler();
		AchievementsConfigs = new AchievementsConfigurationHandler();
		LeaderboardsConfigs = new LeaderboardsConfigurationHandler();
		LuckyShotConfigs = new LuckyShotConfigHandler();
		SocialConfigHandler = new SocialConfigurationHandler();
	}

	/// <summary>
	/// Returns true at the first absent file among the four fixed names and every promo asset name;
	/// with no promo systems only the four are checked.
	/// </summary>
	public bool CheckMissingFiles()
	{
		bool missingFiles = false;
		List<string> filesToCheck =new List<string>(){VALUE_MAP_FILE, GAME_CONFIG_FILE, LOCALIZATION_FILE, TREAT_AB_TEST_FILE};

		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			filesToCheck.Add(kPromo.Value.PromoTextAsset.name);
		}

		foreach(string strName in filesToCheck)
		{
			if(!CheckFileDownloaded(strName))
			{
				missingFiles = true;
				break;
			}
		}

		return missingFiles;
	}

	public bool CheckFileDownloaded(string fileName)
	{
		return File.Exists(Path.Combine(Application.persistentDataPath, fileName));
	}

	/// <summary>
	/// Checks filepath/filename but SaveFile always writes into persistentDataPath, so the two
	/// match only when filepath is persistentDataPath.
	/// </summary>
	public void CheckExistOnDrive(TextAsset asset,string filename,string filepath)
	{
		FileInfo fileInfo = new FileInfo(  Path.Combine(filepath,filename));
		if(fileInfo!=null && !fileInfo.Exists)
		{
			SaveFile(asset.bytes, filename);
		}
	}

	public void CheckConfigurationFile()
	{
		currentLatestFile = BuildConfigurationHandling.LatestFileNameData.GetCurrentValue();
		StartCoroutine(LoadLatestVersionFile());
	}

	IEnumerator LoadLatestVersionFile()
	{
		// The response body must parse as an integer, since Int32.Parse throws on anything else.
		WWW latestRequest = new WWW(BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + currentLatestFile);

	    IsUploadingConfig = true;

		yield return latestRequest;
		Debug.Log("-->> CONFIG - LATEST DOWNLOADED: " + latestRequest.text);
		if (latestRequest.error == null)
		{
			latestConfigVersion = System.Int32.Parse(latestRequest.text);

			// Local server should get always latest file.
			int latestDefaultTemp = DEFAULT_LATEST;
			// Version last parsed, or DEFAULT_LATEST when nothing was stored.
			int latestVersionTemp = PlayerPrefs.GetInt(latestVersionId, DEFAULT_LATEST);
			if (GolfNetworkManager.Instance.CurrentServerData.Category == ServerDataSO.ServerCategory.LocalTest)
			{
				latestDefaultTemp = DEFAULT_LATEST_LOCAL;
				latestVersionTemp = DEFAULT_LATEST_LOCAL;
			}

			bool latestVersionFileOutdated = latestVersionTemp < latestConfigVersion;
			bool areFilesMissing = CheckMissingFiles();

			Debug.Log("Loaded following latest configuration version -> AVAILABLE:" + latestConfigVersion
				+ " - CURRENT:" + latestVersionTemp 
				+ " - MISSING FILES: "  +areFilesMissing);

			// Check if used Latest file is the default one (never used before, loaded from local data).
			if( DEFAULT_LATEST > latestConfigVersion)
			{
				latestConfigVersion = DEFAULT_LATEST;
			}

			// When the version equals the default (10, or 1000 on a local test server), the
			// bundled TextAssets overwrite the cache and are parsed.
			if( latestConfigVersion == latestDefaultTemp)
			{
				latestConfigVersion = latestDefaultTemp;
				ProceedWithoutDownloading(true);
			}

			else if(latestVersionFileOutdated || areFilesMissing)
            {
                Debug.Log("**** CONFIGURATION MANAGER DATA NEED UPDATE - now is:"+latestVersionTemp +" ,latestConfigVersion:"+latestConfigVersion);

				EnvAndHolesDownloadsManager.Get().InvalidateManifest();
				TierImagesDownloadsManager.Get().InvalidateManifest();
				MonkeyDatabasesDownloadManager.Get().InvalidateManifest();

				IsUploadingConfig = true;

				// Flags are reset before the coroutines start so ProcessConfigFile waits for this
				// round instead of seeing true values from an earlier run.
				valueMapDownloaded = false;
				gameConfigDownloaded = false;
				localizationDownloaded = false;
				treatABTestConfigDownloaded = false;

				foreach(KeyValuePair<string,PromoSystemData> kPromo in m_kPromoSystems)
				{
					kPromo.Value.Downloaded = false;
					kPromo.Value.Error = false;
				}

				valueMapError = false;
				gameConfigError = false;
				localizationError = false;
				treatABTestConfigError = false;

				// The five coroutines run concurrently; whichever settles last passes the wait in
				// ProcessConfigFile and triggers the save and parse.
				StartCoroutine(LoadPromoFile(latestConfigVersion));
				StartCoroutine(LoadValueMapFile(latestConfigVersion));
				StartCoroutine(LoadGameConfigurationFile(latestConfigVersion));
				StartCoroutine(LoadLocalizationFile(latestConfigVersion));
				StartCoroutine(LoadTreatABTestConfigFile(latestConfigVersion));
			}
			else
			{
				Debug.Log("**** CONFIGURATION MANAGER DATA ALREADY UP-TO-DATE: ver."+latestConfigVersion);
				ProceedWithoutDownloading(false);
			}
		}
		else
		{
			Debug.Log("ERROR: " + latestRequest.error);
            // When the version request fails and no version of at least 10 was stored, bundled
            // files are written and 10 is used; otherwise the cached files are parsed as they are.
            bool forceSaveFile =  PlayerPrefs.GetInt(latestVersionId, 0) < DEFAULT_LATEST;
			if(forceSaveFile)
			{
				latestConfigVersion = DEFAULT_LATEST;
			}
			ProceedWithoutDownloading(forceSaveFile);
		}

		latestRequest.Dispose();
	}

	/// <summary>
	/// Optionally writes the bundled files to disk, then reloads every file from disk with
	/// justDownloaded false. This sets all downloaded flags and clears the errors, so
	/// ProcessConfigFile(false) parses without saving request bytes.
	/// </summary>
	private void ProceedWithoutDownloading(bool forceSaveFile)
	{
		if(forceSaveFile)
		{
			SaveFile(TestValueMapFile.bytes, VALUE_MAP_FILE);
			SaveFile(TestConfigurationFile.bytes, GAME_CONFIG_FILE);
			SaveFile(TestLocalizationFile.bytes, LOCALIZATION_FILE);
			SaveFile(TestTreatABTestConfigFile.bytes, TREAT_AB_TEST_FILE);
			
			foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
			{
				SaveFile(kPromo.Value.PromoTextAsset.bytes, kPromo.Value.PromoTextAsset.name);
			}
		}

		// Cleared before parsing because this path downloads nothing.
		IsUploadingConfig = false;

		ProcessDownloadedFile("valueMap", string.Empty, false);
		ProcessDownloadedFile("gameConfig", string.Empty, false);
		ProcessDownloadedFile("localization", string.Empty, false);
		ProcessDownloadedFile("abTest", string.Empty, false);

		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			ProcessDownloadedFile(kPromo.Value.PromoSystemID, string.Empty, false);
		}

		// Errors are cleared so ProcessConfigFile takes the non-error path and does not fall back
		// again.
		valueMapError = false;
		gameConfigError = false;
		localizationError = false;
		treatABTestConfigError = false;

		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			kPromo.Value.Error = false;
		}

		ProcessConfigFile(false);
	}

	IEnumerator LoadValueMapFile(int latestConfigVersion)
	{
		// URL is base/version/ValueMap.json; the other single-file loaders follow the same pattern
		// with their own names.
		string fullPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + latestConfigVersion + "/" + VALUE_MAP_FILE;
		valueMapRequest = new WWW(fullPath);

		yield return valueMapRequest;
		
		if (valueMapRequest.isDone && string.IsNullOrEmpty(valueMapRequest.error))
		{
			ProcessDownloadedFile("valueMap", valueMapRequest.text, true);
			ProcessConfigFile(true);
		}
		else
		{
			// A failure still marks the file as settled so the wait in ProcessConfigFile can end
			// and the fallback can run.
			valueMapError = true;
			valueMapDownloaded = true;
			ProcessConfigFile(true);
		}
		valueMapDownloaded = true;
	}

	IEnumerator LoadGameConfigurationFile(int latestConfigVersion)
	{
		string fullPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + latestConfigVersion + "/" + GAME_CONFIG_FILE;
		configRequest = new WWW(fullPath);

		yield return configRequest;
	
		if(configRequest.isDone && string.IsNullOrEmpty(configRequest.error))
		{
			ProcessDownloadedFile("gameConfig", configRequest.text, true);
			ProcessConfigFile(true);
		}
		else
		{
			gameConfigError = true;
			Debug.LogError("GAME CONFIG ERROR: " + configRequest.error);
			gameConfigDownloaded = true;
			ProcessConfigFile(true);
		}

		gameConfigDownloaded = true;
	}

	/// <summary>
	/// Unlike the other loaders, promo files are fetched one after another from
	/// base/version/&lt;asset name&gt;.xml. Every Downloaded flag is set only after the loop, so
	/// the wait cannot pass while a promo is pending. Example with promos A and B: A fails and B
	/// succeeds; ProcessConfigFile waits on A until the loop ends, then the error check below
	/// triggers the fallback.
	/// </summary>
	IEnumerator LoadPromoFile(int latestConfigVersion)
	{
		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			string fullPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + latestConfigVersion+"/"+kPromo.Value.PromoTextAsset.name+".xml";

            kPromo.Value.Downloaded = false;
			kPromo.Value.Request = new WWW(fullPath);
	
			yield return kPromo.Value.Request;

			if(kPromo.Value.Request.isDone && string.IsNullOrEmpty(kPromo.Value.Request.error))
			{
				ProcessDownloadedFile(kPromo.Value.PromoSystemID, kPromo.Value.Request.text, true);
                ProcessConfigFile(true);
			}
			else
			{
				kPromo.Value.Error = true;
			}
		}

		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			 kPromo.Value.Downloaded= true;
		}

		// With no failures, the ProcessConfigFile call for the last successful promo has already
		// seen every promo settled.
		if(ThereArePromoErrors())
		{
			ProcessConfigFile(true);
		}
	}

	IEnumerator LoadTreatABTestConfigFile(int latestConfigVersion)
	{
		string fullPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + latestConfigVersion + "/" + TREAT_AB_TEST_FILE;
		treatABTestConfigRequest = new WWW(fullPath);
		yield return treatABTestConfigRequest;
		if(treatABTestConfigRequest.isDone && string.IsNullOrEmpty(treatABTestConfigRequest.error))
		{
			ProcessDownloadedFile("abTest", treatABTestConfigRequest.text, true);
			ProcessConfigFile(true);
		}
		else
		{
			treatABTestConfigError = true;
			treatABTestConfigDownloaded = true;
			ProcessConfigFile(true);
		}
		
		treatABTestConfigDownloaded = true;
	}

	IEnumerator LoadLocalizationFile(int latestConfigVersion)
	{
		string fullPath = BuildConfigurationHandling.ConfigurationData.GetCurrentValue() + "/" + latestConfigVersion + "/" + LOCALIZATION_FILE;
		localizationRequest = new WWW(fullPath);

		yield return localizationRequest;
	
		if(localizationRequest.isDone && string.IsNullOrEmpty(localizationRequest.error))
		{
			ProcessDownloadedFile("localization", localizationRequest.text, true);
			ProcessConfigFile(true);
		}
		else
		{
			localizationError = true;
			Debug.LogError("LOCALIZATION ERROR: " + localizationRequest.error);
			localizationDownloaded = true;
			ProcessConfigFile(true);
		}

		localizationDownloaded = true;
	}

	/// <summary>
	/// Routes by id. With justDownloaded false the text comes from the cached file, and a missing
	/// file yields an empty string, so the downloaded flag stays unset. Any id that matches no
	/// branch, including "localization", only sets localizationDownloaded; neither the localization
	/// nor the value map text is kept here.
	/// </summary>
	private void ProcessDownloadedFile(string id, string reqText, bool justDownloaded)
	{
		if (id == "valueMap")
		{
			if (!justDownloaded)
			{
				reqText = LoadFile(VALUE_MAP_FILE);
			}

			if(reqText != null && reqText.Length > 0)
			{
				valueMapDownloaded = true;
			}
			else
			{
				Debug.LogError("ERROR: ValueMap file file exceeded 1 MB");
			}
		}
		else if (id == "gameConfig")
		{
			if (!justDownloaded)
			{
				reqText = LoadFile(GAME_CONFIG_FILE);
			}

			if(reqText != null && reqText.Length > 0)
			{
				Dictionary<string, object> configurationDataDict = Json.Deserialize(reqText) as Dictionary<string, object>;
				// The JSON root must be an object with a "gameConfig" key, or the dictionary
				// indexer throws KeyNotFoundException.
				latestConfiguration = configurationDataDict[id] as Dictionary<string, object>;
				gameConfigDownloaded = true;
			}
			else
			{
				Debug.LogError("ERROR: GameConfiguration file exceeded 1 MB");
			}
		}
		else if(id == "abTest")
		{
			if (!justDownloaded)
			{
				reqText = LoadFile(TREAT_AB_TEST_FILE);
			}

			if(reqText != null && reqText.Length > 0)
			{
				treatABTestConfigDownloaded = true;
				treatABTestString = reqText;
			}
			else
			{
				
			}
		}
		else if(IsPromo(id))
		{
			if (!justDownloaded)
			{
				reqText = LoadFile(m_kPromoSystems[id].PromoTextAsset.name);
			}

			if(reqText != null && reqText.Length > 0)
			{
				m_kPromoSystems[id].LatestDataString = reqText;
				m_kPromoSystems[id].Downloaded = true;
			}
			else
			{
				
			}
		}
		else
		{
			localizationDownloaded = true;
		}
	}

	/// <summary>
	/// Matches either the asset name or the ID.
	/// </summary>
	private bool IsPromo(string strPromoSystem)
	{
		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			if(kPromo.Value.PromoTextAsset.name == strPromoSystem || kPromo.Value.PromoSystemID == strPromoSystem)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Returns true when there are no promo systems.
	/// </summary>
	private bool DownloadedAllPromoSystems()
	{
		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			if(!kPromo.Value.Downloaded)
			{
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Returns false when there are no promo systems.
	/// </summary>
	private bool ThereArePromoErrors()
	{
		foreach(KeyValuePair<string, PromoSystemData> kPromo in m_kPromoSystems)
		{
			if(kPromo.Value.Error)
			{
				return true;
			}
		}

		return false;
	}

	public string GetTreatABTestRawTextData()
	{
		return treatABTestString;
	}

	/// <summary>
	/// Called after each file settles and returns early until every downloaded flag is true, so
	/// only the last call goes on.
	/// </summary>
	private void ProcessConfigFile(bool justDownloaded)
	{
		if(!gameConfigDownloaded || !valueMapDownloaded || !localizationDownloaded || !DownloadedAllPromoSystems() ||!treatABTestConfigDownloaded)
		{
			Debug.LogWarning("ProcessConfigFile RETURN - " +gameConfigDownloaded +" "+valueMapDownloaded+" "+localizationDownloaded+" "+treatABTestConfigDownloaded);
			return;
		}

		bool errorInDownload = (valueMapError || gameConfigError || localizationError || ThereArePromoErrors() || treatABTestConfigError);

		if(!errorInDownload)
		{
			// Request bytes are saved only after a fresh download; on the cached and bundled paths
			// the files are already on disk.
			if(justDownloaded)
			{	
				SaveFile(valueMapRequest.bytes, VALUE_MAP_FILE);
				SaveFile(configRequest.bytes, GAME_CONFIG_FILE);
				SaveFile(localizationRequest.bytes, LOCALIZATION_FILE);
				SaveFile(treatABTestConfigRequest.bytes, TREAT_AB_TEST_FILE);
				
				foreach(KeyValuePair<string,PromoSystemData> kPromo in m_kPromoSystems)
				{
					SaveFile(kPromo.Value.Request.bytes, kPromo.Value.PromoTextAsset.name);
					kPromo.Value.Request.Dispose();
				}

				
				valueMapRequest.Dispose();
				configRequest.Dispose();
				localizationRequest.Dispose();
				treatABTestConfigRequest.Dispose();
			}
		}
		else
		{
			Debug.LogWarning("errorInDownload - " +valueMapError +" "+gameConfigError+" "+localizationError);

			// On any error the bundled data is used as version 10. ProceedWithoutDownloading
			// re-enters this method with justDownloaded false and completes the parse there, so
			// this call only disposes the requests and returns.
			latestConfigVersion = DEFAULT_LATEST;
			ProceedWithoutDownloading(true);

			valueMapRequest.Dispose();
			configRequest.Dispose();
			localizationRequest.Dispose();
			treatABTestConfigRequest.Dispose();

			foreach(KeyValuePair<string,PromoSystemData> kPromo in m_kPromoSystems)
			{
				kPromo.Value.Request.Dispose();
			}
			return;
		}

        // The parser must be initialized before the version matrix, the handlers and the languages
        // read from it.
        LocalizationManager.Instance.ReloadTexts();

		ParseConfigurationData();
		ParseVersionMatrix();
		InitializeHandlers();
		ParseLanguages();

        if(GolfPromotions.Instance != null)
        {
            GolfPromotions.Instance.OnConfigDataParsed(justDownloaded);
        }
        
		Debug.Log("**** CONFIGURATION MANAGER DATA PARSED v."+latestConfigVersion);
		// A local test server stores 0, so OnSessionStateReceived treats any positive version as
		// newer and checks again.
		if(GolfNetworkManager.Instance.CurrentServerData.Category == ServerDataSO.ServerCategory.LocalTest)
		{
			// To avoid not processing to checked next time.
			PlayerPrefs.SetInt(latestVersionId, 0);
		}
		else
		{
			PlayerPrefs.SetInt(latestVersionId, latestConfigVersion);
		}

		PlayerPrefs.Save();

		if(justDownloaded)
		{	
			// Only the download path clears the flag here; ProceedWithoutDownloading has already
			// cleared it on the other paths.
			IsUploadingConfig = false;
		}

        DataReady = true;
		if(ConfigurationFileProcessed != null)
		{
			ConfigurationFileProcessed();
		}
	}

	//RATE US
	public bool GetRateIsEnabled ()
	{
		// These getters read GeneralConfigs, which is null until the first parse, so call them
		// only after DataReady; only GetPomIsEnabled checks for null.
		return GeneralConfigs.GetBoolValue("rateIsEnabled", false);
	}

	public int GetRateMinGamesWonSinceStart()
	{
		return GeneralConfigs.GetIntValue("rateMinGamesWonSinceStart", 3);
	}

	public int GetRateMinGamesWonSinceLastPopup()
	{
		return GeneralConfigs.GetIntValue("rateMinGamesWonSinceLastPopup", 5);
	}

	public int GetRateMinConnectionTimeSeconds()
	{
		return GeneralConfigs.GetIntValue("rateMinConnectionTimeSeconds", 20);
	}

	public int GetRateNumMinimumSessionStarts()
	{
		return GeneralConfigs.GetIntValue("rateNumMinimumSessionStarts", 2);
	}

	public int GetRateDaysIntervalBeforeAskingAgain()
	{
		return GeneralConfigs.GetIntValue("rateDaysIntervalBeforeAskingAgain", 7);
	}

	public bool GetRateIntermediatePopupIsEnabledIos()
	{
		return GeneralConfigs.GetBoolValue("rateIntermediatePopupIsEnabledIos", false);
	}

	public bool GetRateIntermediatePopupIsEnabledAndroid()
	{
		return GeneralConfigs.GetBoolValue("rateIntermediatePopupIsEnabledAndroid", false);
	}

	public int GetRateMaxPopupsPerVersion()
	{
		return GeneralConfigs.GetIntValue("rateMaxPopupsPerVersion", 3);
	}

	//FACEBOOK REFERRAL
	public int GetFacebookReferralRewardCoins ()
	{
		return GeneralConfigs.GetIntValue("facebookReferralRewardCoins", 2000);
	}

	public bool IsRealPopulationForced () 
	{
		// The int is turned into a string and compared with "1", so only the value 1 counts; e.g.
		// 2 returns false.
		string realPopulation = GeneralConfigs.GetIntValue("realPopulation", 0).ToString();
		return realPopulation == "1";
	}

	//PERCENT OUT OF MAX
	public bool GetPomIsEnabled()
	{
		if(GeneralConfigs == null)
		{
			return false;
		}
		return GeneralConfigs.GetBoolValue("pomPromoIsEnabled", false);
	}

	/// <summary>
	/// Reads the game configuration from the project's Configurations folder under
	/// Application.dataPath, not from persistent data. It then initializes the parser without
	/// touching instance state or needing an instance.
	/// </summary>
	public static void ParseJSONStatic()
	{
		string path = Application.dataPath + "/Configurations/" + GAME_CONFIG_FILE;

		if (!File.Exists(path))
		{
			Debug.LogError("Configuration file: " + path + " not found!");
			return;
		}

		var sr = new StreamReader(path);
		var fileContents = "";
		using (sr)
		{
			fileContents = sr.ReadToEnd();
		}
		sr.Close();

		Dictionary<string, object> configurationDataDict = Json.Deserialize(fileContents) as Dictionary<string, object>;
		Dictionary<string, object> configData = configurationDataDict["gameConfig"] as Dictionary<string, object>;

		ConfigurationParser.Initialize(configData);

	}

	/// <summary>
	/// Returns an empty string for a missing file, which ProcessDownloadedFile treats as not
	/// loaded.
	/// </summary>
	private static string LoadFile(string fileName)
	{
		string path = Path.Combine(Application.persistentDataPath, fileName);
		if (!File.Exists(path))
		{
			Debug.LogError("Configuration file: " + fileName + " not found!");
			return System.String.Empty;
		}

		var sr = new StreamReader(path);
		var fileContents = "";
		using (sr)
		{
			fileContents = sr.ReadToEnd();
		}
		sr.Close();

		return fileContents;
	}

	private void SaveFile(byte[] fileBytes, string fileName)
	{
		// FileMode.Create truncates an existing file, so shorter new content leaves no old bytes
		// behind.
		using(FileStream fs = new FileStream(Path.Combine(Application.persistentDataPath, fileName), FileMode.Create))
		{
			fs.Seek(0, SeekOrigin.Begin);
			fs.Write(fileBytes, 0, fileBytes.Length);
			fs.Flush();
		}
	}

	public int GetUsedConfigurationVersion()
	{
		// Returns 0 when nothing is stored, while LoadLatestVersionFile defaults to 10 for the
		// same key.
		return PlayerPrefs.GetInt(latestVersionId, 0);
	}

	/// <summary>
	/// Builds id → {countryCode, languageName, languageIcon} from the languageList sheet; a
	/// duplicate id throws in Add, and a missing sheet leaves the dictionary empty.
	/// </summary>
	private void ParseLanguages()
	{
		languageDictionary = new Dictionary<string, Dictionary<string, string>>();
		List<ConfigurationRow> languageConfigRows = ConfigurationParser.GetList("languageList");
		for(int i = 0; i < languageConfigRows.Count; i++)
		{
			Dictionary<string, string> countryCodeLanguageName = new Dictionary<string, string>();
			countryCodeLanguageName.Add("countryCode", languageConfigRows[i].GetString("countryCode"));
			countryCodeLanguageName.Add("languageName", languageConfigRows[i].GetString("languageName"));
			countryCodeLanguageName.Add("languageIcon", languageConfigRows[i].GetString("languageIcon"));
			languageDictionary.Add(languageConfigRows[i].GetString("id"), countryCodeLanguageName);
		}
	}

	private void ParseVersionMatrix()
	{

		List<ConfigurationRow> versionMatrixRows = ConfigurationParser.GetList("versionMatrixList");
		versionMatrixList = new List<int>();
		foreach(ConfigurationRow row in versionMatrixRows)
		{
			int androidVersion = row.GetInt("androidVersion", 0);
			versionMatrixList.Add(androidVersion);
			
			Debug.Log("<color=yellow> ParseVersionMatrix </color>");
		}
	}

	/// <summary>
	/// Scans from the end and returns the index of the last entry not above versionId, which
	/// assumes ascending values. With [100, 200, 300], 250 gives 1; 50 matches nothing and gives 0,
	/// the same as index 0; an empty list also gives 0.
	/// </summary>
	public int GetClientVersionId(int versionId)
	{
		int lenVersions = versionMatrixList.Count;
		for (int i = lenVersions - 1; i >= 0; i--)
		{
			if (versionId >= versionMatrixList[i])
			{
				return i;
			}
		}

		return 0;
	}

	public void OnSessionStateReceived(int latest_configuration)
	{
		//USE "k_lstvrs_cnf" TO GET THE CURRENT USED VERSION, NOT USE [GetLastDownloaded]
		int usedConfigurationVersion = ConfigurationManager.Instance.GetUsedConfigurationVersion();

		Debug.LogWarning("OnSessionStateReceived - latest_configuration: " +latest_configuration + " - usedConfigurationVersion: " +usedConfigurationVersion);

		// Example: stored 12 and reported 13 rerun the whole version check and download.
		if (latest_configuration > usedConfigurationVersion)
		{
			CheckConfigurationFile();
		}
	}
}
