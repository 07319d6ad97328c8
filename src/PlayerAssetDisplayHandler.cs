/*
 * Shows exactly one object from a list by hiding all of them, then enabling the chosen index.
 */
using UnityEngine;

public class PlayerAssetDisplayHandler : MonoBehaviour
{
    [SerializeField]
    GameObject[] assets;

    public void showElement(int index)
    {
        hideAllElements();
        // The index must lie within the assets array.
        assets[index].SetActive(true);
    }

    public void hideAllElements()
    {
        for (int i = 0; i < assets.Length; i++)
        {
            assets[i].SetActive(false);
        }
    }

    void Start()
    {

    }

    void Update()
    {

    }
}
