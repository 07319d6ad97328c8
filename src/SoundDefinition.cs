/*
 * Pairs an audio clip with an integer chance value.
 */
using UnityEngine;

[System.Serializable]
public class SoundDefinition
{
    public AudioClip sound;
    public int chance;
}
