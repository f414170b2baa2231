/*
 * Holds a bet spot's value and pay rate and scatters chip sprites over it. Reset clears them with
 * a drop-out animation.
 */
using UnityEngine;
using System.Collections;

public class BaccaratBetButton : MonoBehaviour
{
    public GameObject ChipPrefab;
    public int MaxWidth;
    public int MaxHeight;
    public int Bet;
    public float PayRate;
	void Start ()
    {
	
	}

    public void PlaceChip(Vector2 start, int index)
    {
        GameObject chip = Instantiate (ChipPrefab, new Vector3(start.x, start.y, 0), Quaternion.identity) as GameObject;
        chip.GetComponent<BaccaratChip>().ChangeSprite(index);
        chip.transform.SetParent(transform);
        int x = Random.Range(0, MaxWidth);
        int y = Random.Range(0, MaxHeight);
        // The local target lies in a MaxWidth by MaxHeight box centred on the button. With
        // MaxWidth 100, x runs from -50 to 49, because the integer Random.Range excludes its upper
        // bound.
        iTween.MoveTo(chip, iTween.Hash("x", -MaxWidth * 0.5f + x, "y", -MaxHeight * 0.5f + y, "z", 0
            , "islocal", true, "time", 0.25f, "easetype", "linear"));
    }

    public float GetPayRate()
    {
        return PayRate;
    }

    public void Reset()
    {
        if (transform.childCount > 0)
        {
            foreach (Transform child in transform)
            {
                // The tag marks only chips present now, so DestroyChilds, one second later, spares
                // chips placed during the slide-out.
                child.gameObject.tag = "Delete";
                iTween.MoveTo(child.gameObject, iTween.Hash("y", child.gameObject.transform.localPosition.y - 999, "islocal", true, "time", 0.5f, "easetype", "linear"));
            }
            StartCoroutine(DestroyChilds());
        }
    }

    IEnumerator DestroyChilds()
    {
        yield return new WaitForSeconds(1);
        foreach (Transform child in transform)
        {
            if (child.gameObject.tag == "Delete")
            {
                Destroy(child.gameObject);
            }
        }
    }
}
