/*
 * Keeps a list of spawned card objects for one side and can destroy them all.
 */
using UnityEngine;
using System.Collections.Generic;

public class BaccaratCardController : MonoBehaviour
{
    public int Side;
    public GameObject CardPrefab;
    private int currentCard;
    private List<GameObject> cards;

    void Start ()
    {
        currentCard = 0;
        cards = new List<GameObject>();
    }

    public void DrawCard(int type, int number, bool reveal)
    {
    }

    public void RevealCard(bool t)
    {
    }

    public void RemoveAllCard()
    {
        // cards is created in Start, so a call before Start does nothing instead of throwing.
        if (cards != null)
        {
            foreach (GameObject item in cards)
            {
                Destroy(item);
            }
            cards.Clear();
            currentCard = 0;
        }
    }
}
