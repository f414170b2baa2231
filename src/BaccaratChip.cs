/*
 * A chip sprite that picks its look by index. Through 2D trigger events it records whether it
 * overlaps the collider named BetTable, and BaccaratDragChip reads that flag on drop.
 */
using UnityEngine;

public class BaccaratChip : MonoBehaviour
{
    public Sprite[] ChipSprite;
    public bool BetArea;
    public void ChangeSprite(int i)
    {
        GetComponent<SpriteRenderer>().sprite = ChipSprite[i];
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.name == "BetTable")
        {
            BetArea = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (col.name == "BetTable")
        {
            BetArea = false;
        }
    }
    
}
