/*
 * Sets a Text's font size once at start from the screen's shape. On screens more than twice as
 * tall as wide it uses lowerValue when positive, otherwise 80% of the current size.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontSizeAdjuster : MonoBehaviour
{
    [SerializeField]
    Text text;

    [SerializeField]
    int lowerValue = 0, higherValue = 0;

    [SerializeField]
    bool scaleDown = true;

    [SerializeField]
    float scaleDownPercentage = .80f;
    
    [SerializeField]
    bool scaleUp = true;

    [SerializeField]
    float scaleUpPercentage = 1.2f;

    void Start ()
    {
        // For example, at 1080×2400, 2400 exceeds 2160, so a size of 40 becomes 32 (the cast
        // truncates).
        if (scaleDown && Screen.height > Screen.width * 2)
        {
            if (lowerValue > 0)
            {
                text.fontSize = lowerValue;
            }
            else
            {
                text.fontSize = (int)(text.fontSize * scaleDownPercentage);
            }
        }
        if (scaleUp && Screen.height *9 < Screen.width/16 && Screen.height > Screen.width * 2)
        {
            if (higherValue > 0)
            {
                text.fontSize = higherValue;
            }
            else
            {
                text.fontSize = (int)(text.fontSize * scaleUpPercentage);
            }
        }
    }
}
