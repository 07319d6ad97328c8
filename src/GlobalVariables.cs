/*
 * Keeps one persistent object of tuning values (movement, camera, timing, prices, chest ranges),
 * which other components read through instance. Awake keeps the first instance across scene loads
 * and destroys later copies. It also records the music source's inspector volume as a baseline,
 * which adjustBackgroundMusicVolume scales by GlobalSounds.musicSetting. DownloadDataFromPlayfab
 * overwrites a subset of the integer fields with PlayFab title data once the request returns.
 * Until then the serialized defaults apply, and after it a missing or unparsable key leaves that
 * field at 0.
 */
using UnityEngine;
using PlayFab;
using PlayFab.ClientModels;
using System;
using UnityEngine.SceneManagement;

public class GlobalVariables : MonoBehaviour
{
    [SerializeField]
    private AudioSource gameMusic;

    #region Loading/Title Variables
    public float flowerAnimationTime = 1;
    public float playerSpeed = 10;
	public float minDragDistance = 0.5f;
	public float maxDragDistance = 2.5f;
	public float neutralFlowerMoveSpeed = 2;
	public int lifesAtStart = 3;
	public float playerRotationSpeedFaktor = 5;
	public float flowerSpeedMax = 1;
	public float eluMaxRotation = 30;
    public Color aimPreviewRed;
    public Color uiColorGreen;
    public float aimPreviewDistance = 0.8f;

	public float zoomedOutCamSize = 20f;
    public float pinchZoomedOutCamSizeMin = 10;
    public float pinchZoomedOutCamSizeMax = 20;

    public float flexZoomMin = 12;
    public float flexZoomMax = 20;

    public float rainbowPathZoomAmount = 10;
	public float flyZoomAmount = 10;

	public float pinchZoomSpeed = 20;
	public float pinchZoomSpeedWM = 0.1f;

	public float cameraZoomTime = 0.2f;
	public float rootStateTime = 2;
	public float endFlowerDelay = 1;
	public float winScreenDelay = 1;
	public float parallaxTiltMultiplikator = 1;
	public float parallaxMoveMultiplikator = 1;
	public float rainbowStartDelay = 2;
	public float rainbowPathSpeed = 12;
	/// <summary>
	/// Captured once in Awake, so every volume change scales from the same base and repeated calls
	/// don't compound, e.g. base 0.8 with setting 0.5 gives 0.4.
	/// </summary>
	private float standardMusicSetting;
    public static GlobalVariables instance;
    public int startHealthbarElementCount = 2;
    public float cameraShakeStrength = 2;
    public float cameraShakeDuration = 0.2f;
    public int chestKeyCoinsMin;
    public int chestKeyCoinsMax;
    public int chestBoltCoinsMin;
    public int chestBoltCoinsMax;
    public int chestdropsMin;
    public int chestdropsMax;

    #endregion

    #region PlayFab Layer
    public string[] dropPackIds;
    public int[] dropPackAmount;
    public int[] healthBarUpgradeCost;
    public int dropPriceBaseForRefill = 5;
    public int dropPricePerLifeForRefill = 5;
    public int keyCoinsPriceBaseForRefill = 100;
    public int keyCoinsPricePerLifeForRefill = 100;
	public int priceBaseForBuyLife = 20;
	/// <summary>
	/// The default of 1800 seconds equals 30 minutes.
	/// </summary>
	public int lifeRefillDurationInSeconds = 1800;
    public int moneyballoonKeyCoinsAmount = 25;
	public int moneyballoonBoltCoinsAmount = 25;
    public float winScreenDelayAfterMoneyBalloonHit = 3;
	public int internetConnectionCheckIntervall;
    public int coinsAmountRatio = 5;
    public Color clickableTextColor;
    public Color notClickableTextColor;
    public float noConnectionPopupRecheckIntervall = 2;

    public int chestRespawnAfterMinutes = 3;

    /// <summary>
    /// HealthbarDisplayHandler multiplies a drop price by this value to get the coin price, e.g. 10
    /// drops × 50 = 500 coins.
    /// </summary>
    public int dropToCoinRatio = 50;

    public int firstGateDropCost = 10;

    public int adAfterLosesCount = 6;

    public int[] levelPackThatRequiresHealthUpgrade;

    private static Action<PlayFabError> sh;

    #endregion





	private void Awake ()
	{
		if (instance != null) {
			// A copy placed in a reloaded scene is destroyed, so the first object's values,
			// including downloaded ones, stay in use.
			Destroy (gameObject);

		} else {
			instance = this;
			DontDestroyOnLoad (transform.gameObject);
			// The inspector volume is read here before any scaling has touched it.
			standardMusicSetting = gameMusic.volume;

        }


        
    }

	private void Start()
    {
        // On landscape screens the current main camera size is cut to two thirds, e.g. 15 becomes
        // 10.
        if (Screen.width > Screen.height)
        {

            Camera.main.orthographicSize *= 0.66666666666666666666666666666667f;
           
        }

        adjustBackgroundMusicVolume();
    }

	 public void adjustBackgroundMusicVolume()
	{
		// The result depends on GlobalSounds.musicSetting having been loaded. That static starts
		// at 0, so a call before GlobalSounds.Start sets the volume to 0 until it is called again.
		gameMusic.volume = standardMusicSetting * GlobalSounds.musicSetting;
		
	}

    #region PlayFab Layer
    public void DownloadDataFromPlayfab ()
    {
        // The request is asynchronous, so the fields keep their current values until the success
        // callback runs.
        PlayFabClientAPI.GetTitleData(new GetTitleDataRequest(),(result) => {
            // When no data comes back, no field is overwritten.
            if (result.Data == null)
            {
                Debug.LogError("no title data found");
            } else
            {
                //store as local variables

                chestBoltCoinsMax = parseDataAsInt(result, "chestBoltCoinsMax");
                chestBoltCoinsMin = parseDataAsInt(result, "chestBoltCoinsMin");
                chestKeyCoinsMax = parseDataAsInt(result, "chestKeyCoinsMax");
                chestKeyCoinsMin = parseDataAsInt(result, "chestKeyCoinsMin");
                chestdropsMax = parseDataAsInt(result, "chestdropsMax");
                chestdropsMin = parseDataAsInt(result, "chestdropsMin");
                dropPriceBaseForRefill = parseDataAsInt(result, "dropPriceBaseForRefill");
                lifeRefillDurationInSeconds = parseDataAsInt(result, "lifeRefillDurationInSeconds");
                lifesAtStart = parseDataAsInt(result,"lifesAtStart");
                startHealthbarElementCount = parseDataAsInt(result, "startHealthbarElementCount");
                moneyballoonKeyCoinsAmount = parseDataAsInt(result,"moneyballoonKeyCoinsAmount");
                moneyballoonBoltCoinsAmount = parseDataAsInt(result,"moneyballoonBoltCoinsAmount");
                chestRespawnAfterMinutes = parseDataAsInt(result,"chestRespawnAfterMinutes");
                dropToCoinRatio = parseDataAsInt(result,"dropToCoinRatio");
                firstGateDropCost = parseDataAsInt(result,"firstGateDropCost");
                internetConnectionCheckIntervall = parseDataAsInt(result, "internetConnectionCheckIntervall");
                adAfterLosesCount = parseDataAsInt(result, "adAfterLosesCount");

                Debug.Log("chestRespawnAfterMinutes: "+ chestRespawnAfterMinutes);
            }
        }, (error) =>
        {
            // On failure only the error report is logged, and all values stay as they were.
            Debug.Log("Got error getting titleData:");
            Debug.Log(error.GenerateErrorReport());
        });
    }

    /// <summary>
    /// Returns 0 and logs an error when the key is absent or its text isn't an integer, e.g. "12"
    /// gives 12 and "abc" gives 0. The caller's default is therefore replaced by 0 in both cases.
    /// </summary>
    private int parseDataAsInt(GetTitleDataResult result, string key)
    {
        int wert = 0;


        if (result.Data.ContainsKey(key))
        {
            if (!int.TryParse(result.Data[key], out wert))
            {
                Debug.LogError("error parsing: " + key + " from: " + result.Data[key]);
            }
        }
        else
        {
            Debug.LogError("Failed to get data: " + key);
        }
        return wert;
    }


    #endregion

}
