using UnityEngine;

/// <summary>
/// Fades its music source from silence up to the volume it had when the fade began, or back down
/// to silence.
/// </summary>
public class FadeInMusic : MonoBehaviour
{
	[SerializeField]
	private AudioSource musicSource;
	[SerializeField]
	private float fadeTime = 2;

	private float targetVolume;
	private bool fading = false;

	public void startFadeIn ()
	{
		targetVolume = musicSource.volume;
		musicSource.volume = 0;
		fading = true;
	}

	public void fadeOut ()
	{
		targetVolume = 0;
		fading = true;
	}

	private void Update ()
	{
		if (fading) {
			// The full range from 0 to 1 takes fadeTime seconds.
			musicSource.volume = Mathf.MoveTowards (musicSource.volume, targetVolume, Time.deltaTime / fadeTime);
			fading = musicSource.volume != targetVolume;
		}
	}
}
