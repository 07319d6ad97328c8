/*
 * Holds the game's sound effects and background music, and each play method starts one AudioSource
 * set in the inspector. The music and sound levels live in static fields: Start loads them from
 * PlayerPrefs, and they are saved back only when the player releases the mouse after a change, so
 * one slider drag writes once. A sound-level change is pushed to every VolumeAdjuster in the
 * scene, and a music-level change is passed to GlobalVariables. The background music picks a clip
 * from the loaded scene index, and it can be swapped for the rainbow clip or sent through the aim
 * mixer group.
 */
using UnityEngine;
using UnityEngine.Audio;

public class GlobalSounds : MonoBehaviour
{
	[SerializeField]
	private AudioSource keyCoinSound, boltCoinSound, keyCoinSpawnedSound, boltCoinSpawnedSound, dropSound, dropSpawnedSound;
	[SerializeField]
	private AudioMixerGroup aimSoundEffect;
	[SerializeField]
	private AudioSource windSound, backgroundMusicSource, normalButtonSound;
	[SerializeField]
	private FadeInMusic backgroundFadeIn;
	[SerializeField]
	private AudioSource testSoundSource;
	[SerializeField]
	private AudioClip rainbowSong;
    [SerializeField]
    private AudioClip[] levelSounds;
    [SerializeField]
    private AudioSource liveLostSound, upgradeSound, rewardSound, notEnoughCurrencySound;

    private AudioClip defaultBGSong;
    /// <summary>
    /// The first GlobalSounds to wake becomes the instance, and later ones leave it unchanged
    /// without being destroyed.
    /// </summary>
    public static GlobalSounds instance;
	/// <summary>
	/// Shared with GlobalVariables.adjustBackgroundMusicVolume, which multiplies the music source's
	/// baseline volume by this value.
	/// </summary>
	public static float musicSetting;
	public static float soundSetting;
	public bool changedSoundSetting=false;
	bool changedMusicSetting=false;





	// Use this for initialization
	void Awake ()
	{

		if (instance == null) {
			instance = this;
		}
	}

	private void Start ()
	{

		loadMusicValues ();

    }

	 /// <summary>
	 /// Resets both levels to 1 and saves them at once instead of waiting for a mouse release. Only
	 /// the sound adjusters are refreshed here.
	 /// </summary>
	 public void InitSoundSettings()
	{
		musicSetting = 1;
		soundSetting = 1;
		PlayerPrefs.SetFloat ("soundSetting", soundSetting);
		PlayerPrefs.SetFloat ("musicSetting", musicSetting);
		adjustSoundHandler ();
		
	}

	private void Update ()
	{
		if (changedSoundSetting) {
			// Waiting for the button release makes the readjust, the save and the test sound
			// happen once per drag, not once for every value the slider passes.
			if (Input.GetMouseButtonUp (0)) {
				adjustSoundHandler ();
				changedSoundSetting = false;
				testSoundSource.Play ();
			
					PlayerPrefs.SetFloat ("soundSetting", soundSetting);
					Debug.Log ("Saved soundSetting: " + soundSetting);
				
			}
		}
		// The music volume was already applied live in setMusicSetting, so only the save waits for
		// the release.
		if (changedMusicSetting) {
			if (Input.GetMouseButtonUp (0)) {
					PlayerPrefs.SetFloat ("musicSetting", musicSetting);
					Debug.Log ("Saved musicSetting: " + musicSetting);
					changedMusicSetting = false;
				
			}
		}
	}



	private void loadMusicValues ()
	{
			// A missing key falls back to full level 1.
			if (PlayerPrefs.HasKey ("musicSetting")) {
			musicSetting = PlayerPrefs.GetFloat ("musicSetting");
		} else {
			musicSetting = 1f;
		}
		if (PlayerPrefs.HasKey ("soundSetting")) {
			soundSetting = PlayerPrefs.GetFloat ("soundSetting");
		} else {
			soundSetting = 1f;
		}
		adjustSoundHandler ();

		Debug.Log ("soundSetting: " + soundSetting);
	}

	public void setMusicSetting (float setMusicValue)
	{
		musicSetting = setMusicValue;
		changedMusicSetting = true;
		// Requires GlobalVariables.instance to exist when the slider moves.
		GlobalVariables.instance.adjustBackgroundMusicVolume ();

	}

	public void setSoundSetting (float setSoundValue)
	{
		soundSetting = setSoundValue;
		changedSoundSetting = true;
	}

	private void adjustSoundHandler ()
	{
		Debug.Log ("adjustSoundHandler: " + soundSetting);
		// FindObjectsOfType returns only active loaded objects, so an adjuster that is inactive at
		// this moment keeps its old volume.
		VolumeAdjuster[] allVolumeAdjusters = FindObjectsOfType (typeof(VolumeAdjuster)) as VolumeAdjuster[];
		foreach (VolumeAdjuster adjuster in allVolumeAdjusters) {
			adjuster.readjustVolums ();
		}

	}

	public void activateFadeIn ()
	{
		backgroundFadeIn.startFadeIn ();

        windSound.Play();
	}

	public void playKeySound ()
	{
		keyCoinSound.Play ();
	}

	public void playBoltSound ()
	{
		boltCoinSound.Play ();
	}

	public void playKeySpawnedSound()
	{
		keyCoinSpawnedSound.Play ();
	}

	public void playBoltSpawnedSound()
	{
		boltCoinSpawnedSound.Play ();
	}

	public void playDropSound()
	{
		dropSound.Play ();
	}

	public void playDropSpawnedSound()
	{
		dropSpawnedSound.Play ();
	}
	public void playNormalButtonSound(){
		normalButtonSound.Play ();
	}

    public void upgradeButtonSound()
    {
        upgradeSound.Play();
    }

    public void rewardButtonSound()
    {
        rewardSound.Play();
    }

    public void playNotEnoughCurrencySound()
    {
        notEnoughCurrencySound.Play();
    }

    public void toggleAimEffect(bool turnOn)
	{
		if (turnOn) {
			backgroundMusicSource.outputAudioMixerGroup = aimSoundEffect;
		} else {
			// A null group sends the music straight to the listener, without the aim effect.
			backgroundMusicSource.outputAudioMixerGroup = null;
		}
	}

	public void toggleRainBowSound(bool turnTo)
	{
		if (turnTo) {
			backgroundMusicSource.clip = rainbowSong;
		} else {
			// defaultBGSong is set only in startGameMusik, so before that first call it is null.
			backgroundMusicSource.clip = defaultBGSong;
		}
		// Play restarts the source from the beginning of the newly assigned clip.
		backgroundMusicSource.Play ();
		Debug.Log ("toggleRainBowSound: "+turnTo);

	}

	public void startGameMusik()
	{
		
		Debug.Log ("Start: "+backgroundMusicSource.isPlaying);
		// While the music is already playing, repeated calls neither change the clip nor restart
		// the fade.
		if (!backgroundMusicSource.isPlaying) {
            // The scene build index wraps around the clip list, e.g. scene 5 with 3 clips uses
            // clip 5 % 3 = 2. An empty array makes the integer modulo throw DivideByZeroException.
            defaultBGSong = levelSounds[Application.loadedLevel % levelSounds.Length];
            backgroundMusicSource.clip = defaultBGSong;
            Debug.Log("set song: "+ Application.loadedLevel % levelSounds.Length +"  "+ defaultBGSong.name);
            backgroundMusicSource.Play ();
			instance.activateFadeIn ();
		


		}
	}

	public void stopGameMusik()
	{
		
		// Wind is stopped only together with the music, and only when the music is playing.
		if (backgroundMusicSource.isPlaying) {
			backgroundMusicSource.Stop ();
			windSound.Stop ();
		} 
	}

    public void playLifeLostSound()
    {
        liveLostSound.Play();
    }
}
