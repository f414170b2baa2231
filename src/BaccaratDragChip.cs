/*
 * Lets the player drag a chip from a UI toggle onto the table. A drag spawns a chip object that
 * follows the pointer. On release, a chip over the bet table places a bet with the Bet value of
 * the nearest BetButton-tagged object. The dragged chip is destroyed at the end whether or not a
 * bet was placed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class BaccaratDragChip : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public GameObject ChipPrefab;
    public int ChipIndex;
    private GameObject chip;
    void Start ()
    {
	}
	
	public void OnBeginDrag(PointerEventData eventData)
    {
        if (!GetComponent<UnityEngine.UI.Toggle>().isOn)
        {
            // Dragging a chip also selects its toggle.
            GetComponent<UnityEngine.UI.Toggle>().isOn = true;
        }
        chip = Instantiate(ChipPrefab);
        chip.GetComponent<BaccaratChip>().ChangeSprite(ChipIndex);
        chip.transform.localScale = new Vector3(1.25f, 1.25f, 1.0f);
        chip.name = "chip";
        print("start drag");
    }

    public void OnDrag(PointerEventData eventData)
    {
        Vector3 pos = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x, eventData.position.y, 0));
        // Offset by half a unit so the chip sits up and to the right of the pointer; the chip's
        // own z is kept.
        chip.transform.position = new Vector3(pos.x + 0.5f, pos.y + 0.5f, chip.transform.position.z);
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        print("end drag");
        if (chip.GetComponent<BaccaratChip>().BetArea == true)
        {
            GameObject[] betButtons = GameObject.FindGameObjectsWithTag("BetButton");
            if (betButtons.Length > 0)
            {
                BaccaratBetButton closest = betButtons[0].GetComponent<BaccaratBetButton>();
                float dist = 0;
                Vector2 position = new Vector2(chip.transform.position.x, chip.transform.position.y);
                // Picks the nearest button by 2D distance. With buttons at distances 3, 1 and 2,
                // dist goes from 3 to 1 and index 1 wins, since 2 is not smaller.
                for (int i = 0; i < betButtons.Length; i++)
                {
                    // dist 0 marks no distance yet, so betButtons[0] is measured first; a chip exactly on
                    // a later button can still make that button the new start.
                    if (dist == 0)
                    {
                        dist = Vector2.Distance(position, new Vector2(betButtons[i].transform.position.x, betButtons[i].transform.position.y));
                    }
                    else
                    {
                        float temp = Vector2.Distance(position, new Vector2(betButtons[i].transform.position.x, betButtons[i].transform.position.y));
                        if (temp < dist)
                        {
                            dist = temp;
                            closest = betButtons[i].GetComponent<BaccaratBetButton>();
                        }
                    }
                }
                BaccaratMain.Instance().PlaceBet(closest.Bet);
            }
        }
        GameObject.Destroy(chip);
        chip = null;
    }
}
