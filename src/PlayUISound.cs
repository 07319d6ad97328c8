/*
 * Exposes public methods for UI button events, each forwarding to the matching sound call on
 * GlobalSounds.instance.
 */
using UnityEngine;
using UnityEngine.UI;

public class PlayUISound : MonoBehaviour
{
    public void playNormalButtonSound()
    {
        GlobalSounds.instance.playNormalButtonSound();
    }

    public void playUpgradeButtonSound()
    {
        GlobalSounds.instance.upgradeButtonSound();
    }

    public void playRewardButtonSound()
    {
        GlobalSounds.instance.rewardButtonSound();
    }
}
