using UnityEngine;

/// <summary>
/// Scales its audio source by the player's sound setting, or the music setting for a music source.
/// </summary>
public class VolumeAdjuster : MonoBehaviour
{
	[SerializeField]
	private AudioSource source;
	[SerializeField]
	private bool isMusic = false;

	private float baseVolume;

	private void Awake ()
	{
		// The volume set in the scene is the base the setting multiplies.
		baseVolume = source.volume;
	}

	public void readjustVolums ()
	{
		source.volume = baseVolume * (isMusic ? GlobalSounds.musicSetting : GlobalSounds.soundSetting);
	}
}
