/*
 * Shows six charge icons and a current-object icon through static methods that reach the instance
 * stored in Awake. The first six children are the icons. The first three show the count in
 * chargesLeft[0], and the rest show whether later entries are above zero.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class InkedUICharges : MonoBehaviour
{
    // Public/Private Field(s)
    static InkedUICharges charges;

    public Sprite[] currentObjectSprites;

    GameObject currentObject;
    GameObject[] chargesGUI = new GameObject[6];
    

    // Unity Event Method(s)
    void Awake ()
    {
        charges = this;
        for (int i = 0; i < chargesGUI.Length; ++i)
        {
            chargesGUI[i] = transform.GetChild(i).gameObject;
            chargesGUI[i].SetActive(false);
        }
        currentObject = transform.Find("CurrentObject").gameObject;
    }

    void Start()
    {
        charges.currentObject.SetActive(false);
    }

    // Object Method(s)
    static public void Refresh(int[] chargesLeft, float delay)
    {
        charges.StartCoroutine(charges.RefreshIE(chargesLeft, delay));
    }

    IEnumerator RefreshIE(int[] chargesLeft, float delay)
    {
        // Scaled time, so the delay stops while Time.timeScale is zero.
        yield return new WaitForSeconds(delay);

        for(int i = 0; i < chargesGUI.Length; ++i)
        {
            if (i < 3)
            {
                // Example: chargesLeft[0] = 2 shows icons 0 and 1 and hides icon 2.
                charges.chargesGUI[i].SetActive(chargesLeft[0] > i);
            }
            else
            {
                // i − 2 maps icons 3, 4 and 5 to entries 1, 2 and 3, so chargesLeft needs at least
                // four entries.
                charges.chargesGUI[i].SetActive(chargesLeft[i - 2] > 0);
            }
        }
    }

    static public void SetCurrentObject(int index)
    {
        charges.currentObject.SetActive(true);
        charges.currentObject.GetComponent<Image>().sprite = charges.currentObjectSprites[index];
    }

    static public Vector3 GetChargeScreenPosition(int index)
    {
        return charges.chargesGUI[index].GetComponent<Image>().rectTransform.position;
    }
}
