using UnityEngine;

/// <summary>
/// Scales its audio source by the player's sound setting.
/// </summary>
public class VolumeAdjuster : MonoBehaviour
{
	[SerializeField]
	private AudioSource source;

	private float baseVolume;

	private void Awake ()
	{
		// The volume set in the scene is the base the setting multiplies.
		baseVolume = source.volume;
	}

	public void readjustVolums ()
	{
		source.volume = baseVolume * GlobalSounds.soundSetting;
	}
}
