/*
 * Spreads this object's children evenly on a circle, turns the ring by drag or by whole slots, and
 * lights only the icon nearest the front. Start collects the children, lays them out, may turn the
 * ring to the previous game's icon, then picks the front icon. MouseDrag and TurnButton dim the
 * front icon and disable its collider; SwipeForce snaps to a slot with iTween and calls
 * CheckMostFront on completion to re-light the new front.
 */
using UnityEngine;

public class ContentSwipe : MonoBehaviour
{

    public GameObject[] GameIcon;

    public int Range;

    public GameObject[] Button;

    float arc;
    GameObject front;

    void Start()
    {

        int n = transform.childCount;
        GameIcon = new GameObject[n];


        for (int i = 0; i < n; ++i)
        {
            GameIcon[i] = transform.GetChild(i).gameObject;
        }

        ArrangeIcon();

        // Zero means no previous game; with the holder unrotated, icon i has world y 360 - arc·i,
        // so turning the holder by arc·i carries that icon to icon 0's starting spot.
        if (MainController.Instance().previous_game != 0)
        {
            foreach (GameObject icon in GameIcon)
            {
                if (icon.GetComponent<GameIcon>().GameID == MainController.Instance().previous_game)
                {
                    transform.rotation = Quaternion.Euler(0, 360 - icon.transform.rotation.eulerAngles.y, 0);
                }
            }
        }
        front = GameIcon[0];
        CheckMostFront();
    }

    /// <summary>
    /// Dims the current front icon and disables its collider before turning that many slots.
    /// </summary>
    public void TurnButton(int slots)
    {
        front.transform.FindChild("Sprite").GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 0.25f);
        front.GetComponent<BoxCollider2D>().enabled = false;
        SwipeForce(slots);


    }

    public void SwipeForce(float force)
    {

        int n = Mathf.FloorToInt(force);
        // Rounds the current angle to the nearest slot, then subtracts floor(force) slots: with
        // arc 60 at y 125 the slot is 2, so force 1.7 gives 60 degrees, 0.4 snaps back to 120, and
        // -0.3 floors to -1 and gives 180.
        iTween.RotateTo(gameObject, iTween.Hash("y", (Mathf.RoundToInt(transform.rotation.eulerAngles.y / arc) - n) * arc,
                                                "speed", 100,
                                                "easetype", "linear",
                                                "oncomplete", "CheckMostFront"));
    }

    public void MouseDrag(float distance)
    {
        if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
        {
            transform.Rotate(0, -distance * 0.1f, 0);
        }
        else
        {
            transform.Rotate(0, -distance * 0.3f, 0);
        }
        front.transform.FindChild("Sprite").GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 0.25f);
        front.GetComponent<BoxCollider2D>().enabled = false;
    }

    void ArrangeIcon()
    {
        arc = 360.0f / GameIcon.Length;

        for (int i = 0; i < GameIcon.Length; ++i)
        {
            GameIcon[i].transform.FindChild("Sprite").GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 0.25f);
            GameIcon[i].transform.localRotation = Quaternion.Euler(0f, -arc * i, 0f);
            // Icon 0 sits at (0, 0, -Range); with 6 icons icon 1 sits at (0.87·Range, 0,
            // -0.5·Range), each turned back by its own slot angle.
            GameIcon[i].transform.localPosition = new Vector3(Mathf.Sin(Mathf.Deg2Rad * (arc * i)) * Range,
                                                           0f,
                                                           -Mathf.Cos(Mathf.Deg2Rad * (arc * i)) * Range
                                                           );

        }

    }

    void CheckMostFront()
    {

        front = GameIcon[0];
        for (int i = 0; i < GameIcon.Length; ++i)
        {
            // Lowest world z counts as front, and on a tie the earlier icon stays; every collider
            // is switched off here, so only the front icon can be clicked afterwards.
            if (GameIcon[i].transform.position.z < front.transform.position.z)
            {
                front = GameIcon[i];
            }

            GameIcon[i].GetComponent<BoxCollider2D>().enabled = false;
        }

        front.transform.FindChild("Sprite").GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        front.GetComponent<BoxCollider2D>().enabled = true;
    }

    void Rotate()
    {
        for (int i = 1; i < GameIcon.Length; ++i)
        {
            GameIcon[i].transform.FindChild("Sprite").GetComponent<SpriteRenderer>().color = new Color(0.7f, 0.7f, 0.7f, 0.25f);
        }
    }

    void Update()
    {

    }
}
