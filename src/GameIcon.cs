/*
 * Lets one ring icon be clicked or dragged: a short press selects and loads its game, a drag past
 * MaxDrag turns the ContentSwipe ring directly, and a release throws it by speed.
 */
using UnityEngine;

public class GameIcon : MonoBehaviour
{

    public int GameID;

    public ContentSwipe p;

    public GameSelectionScript Game;

    public float MaxDrag;

    bool drag;

    float current_drag, position_x, force;

    float timer;

    bool as_button;

    void OnMouseDown()
    {
        drag = false;
        current_drag = 0;
        position_x = Input.mousePosition.x;
        as_button = false;

    }

    void OnMouseUpAsButton()
    {
        // A drag past MaxDrag only turns the ring, even when it ends over this icon.
        if (Mathf.Abs(current_drag) > MaxDrag)
        {
            return;
        }
        as_button = true;
        Game.SelectGame(GameID);
        Game.LoadGame();
    }

    void OnMouseUp()
    {
        if (as_button)
        {
            return;
        }
        // position_x and timer hold the last drag frame, so force is that movement times the time
        // since: 30 pixels after 0.05 seconds gives 1.5, one slot, and a pause over one second
        // gives 0, a plain snap.
        float distance = Input.mousePosition.x - position_x;
        float elapsed = Time.realtimeSinceStartup - timer;
        if (elapsed > 1)
        {
            elapsed = 0;
        }
        p.SwipeForce(distance * elapsed);
    }

    void OnMouseDrag()
    {
        if (Mathf.Abs(current_drag) > MaxDrag)
        {
            p.MouseDrag(Input.mousePosition.x - position_x);
        }
        else
        {
            current_drag += Input.mousePosition.x - position_x;
        }
        position_x = Input.mousePosition.x;

        timer = Time.realtimeSinceStartup;
    }

}
