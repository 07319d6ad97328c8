/*
 * Fills one leaderboard row with a 1-based position, name and points, colours the top places, and
 * starts a blink animation when the row's name matches the stored player name.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderboardEntryHandler : MonoBehaviour
{
    #region Editor Variables

    [SerializeField] private Text posTF;
    [SerializeField] private Text nameTF;
    [SerializeField] private Text pointsTF;
    [SerializeField] private Color[] placeColors;
    [SerializeField] private Color[] placeOutlineColors;
    [SerializeField] private Animator blinkAnim;

    #endregion

    #region Public Methods

    public void Initialise(int pos, string name, int points)
    {
        posTF.text = pos + ".";
        nameTF.text = name;
        pointsTF.text = points.ToString();
        int pListPos = pos - 1;
        // Position 1 uses index 0. Rows past placeColors.Length keep their default colours.
        // placeOutlineColors is read with the same index, so it needs at least as many entries.
        if (pListPos >= 0 && pListPos < placeColors.Length)
        {
            posTF.color = placeColors[pListPos];
            nameTF.color = placeColors[pListPos];
            posTF.GetComponent<Outline>().effectColor = placeOutlineColors[pListPos];
            nameTF.GetComponent<Outline>().effectColor = placeOutlineColors[pListPos];
        }
        if (name == GlobalAppData.instance.playerName)
        {
            blinkAnim.enabled = true;
        }
    }

    #endregion
}
