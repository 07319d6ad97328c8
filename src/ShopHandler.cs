/*
 * Pages through shop sections one at a time, with ShopTexts giving each section's header at the
 * same index. Next and previous hide the current section, move the index and call refresh. Refresh
 * shows the new section, disables the button at either end and records a shop visit for analytics.
 */
using UnityEngine;
using UnityEngine.UI;

public class ShopHandler : MonoBehaviour
{
    [SerializeField]
    Text HeaderTF;

    [SerializeField]
    GameObject[] ShopElements;

    [SerializeField]
    string[] ShopTexts;

    [SerializeField]
    Button prevButton, nextButton;

    [SerializeField]
    GameObject AssetHolder;

    [SerializeField]
    PlayerAssetDisplayHandler[] playerAssetDisplayHandler;

    int shopElementActive;


    void OnEnable()
    {
        refreshElements();
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void showNextElement()
    {
        ShopElements[shopElementActive].SetActive(false);
        shopElementActive++;
        refreshElements();
    }
    public void showPreviousElement()
    {
        Debug.Log("showPreviousElement");
        ShopElements[shopElementActive].SetActive(false);
        shopElementActive--;
        refreshElements();
    }

    void refreshElements()
    {
        HeaderTF.text = ShopTexts[shopElementActive];
        prevButton.interactable = (shopElementActive == 0) ? false : true;
        // Disabling previous at index 0 and next at the last index stops the UI from stepping the
        // index out of range.
        nextButton.interactable = (shopElementActive == ShopElements.Length-1) ? false : true;
        ShopElements[shopElementActive].SetActive(true);
        AssetHolder.SetActive((shopElementActive == 0) ? true : false);
        GlobalAppData.instance.TrackAnalytics("visitedShop");
    }

    public void showAsset(int index)
    {
        playerAssetDisplayHandler[0].showElement(index);
    }
}
