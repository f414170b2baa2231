/*
 * Arranges the holder's active children on an ellipse 10 units along its forward from the main
 * camera and steps that ring one slot at a time, from a horizontal swipe or from TweenLeft and
 * TweenRight. Start picks the radii from the screen aspect, then places each item and gives it its
 * slot angle through ContentScriptAIO.SetValues. Each step shifts every item's lerpAngle by one
 * slot and sets the shared lerp flag; Update then calls Lerping on every item until one clears the
 * flag on arrival. A click released over an item selects its game.
 */
using System.Collections.Generic;
using UnityEngine;

public class ContentRotationAIO : MonoBehaviour
{
    public List<GameObject> contentHolder;
    private float angleRad;
    private float angleDeg;
    private float lerpAngle;
    /// <summary>
    /// Drag frames add five times their frame time and both mouse-up handlers reset it; a click
    /// counts only under holdTimer, so at the default 1.0 about 0.2 seconds of dragging rules it
    /// out.
    /// </summary>
    private float fakeTimer;
    private Vector3 center;
    private Camera cam;
    [HideInInspector]
    public GameSelectionScript gameSelect;
    [HideInInspector]
    public bool lerp;
    private bool hold;
    public float radiusX = 5.0f;
    public float radiusZ = 5.0f;
    public float lerpSpeed = 5.0f;
    public float holdTimer = 1.0f;
    private bool canDrag;
    private Vector2 firstPressPos;
    private Vector2 secondPressPos;
    private Vector2 currentSwipe;
    private float dragDirection;
    private float diff;

    public AudioSource audioSource;
    public AudioClip selectedClip;

    // Use this for initialization
    void Start()
    {
        gameSelect = FindObjectOfType<GameSelectionScript>();
        cam = Camera.main;
        CheckScreenRatio();
        SpawnGameHolder();
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < contentHolder.Count; i++)
        {
            Vector3 target = contentHolder[i].transform.position;
            target.z = target.z + 1;

            // Facing a point one unit further along world z keeps every item turned toward +z
            // wherever it sits on the ring.
            contentHolder[i].transform.LookAt(target);
        } // end for loop

        if (lerp)
        {
            for (int i = 0; i < contentHolder.Count; i++)
            {
                contentHolder[i].GetComponent<ContentScriptAIO>().Lerping();
            } // end for loop
        } // end if
    } // end update

    private void CheckScreenRatio()
    {
        // Aspect 1.6 splits wide screens (16:9 is about 1.78, 7-unit ring) from narrower ones (3:2
        // is 1.5, 6 units); SpawnGameHolder reads these radii, so this runs first.
        if (Camera.main.aspect >= 1.6f)
        {
            radiusX = 7.0f;
            radiusZ = 2.0f;
        }
        else
        {
            print("3:2");
            radiusX = 6.0f;
            radiusZ = 2.0f;
        } // end else
    } // end CheckScreenRatio

    private void SpawnGameHolder()
    {
        transform.position = Camera.main.transform.position + transform.forward * 10.0f;
        transform.LookAt(-Camera.main.transform.position);
        center = transform.position;

        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeSelf)
            {
                // Inactive children stay out of the ring, and found children are appended after
                // any entries already in the list.
                contentHolder.Add(transform.GetChild(i).gameObject);
            } // end if
        } // end for loop

        angleDeg = (1.0f / contentHolder.Count) * 2.0f * Mathf.PI * Mathf.Rad2Deg;
        float startAngle = 180.0f;

        for (int i = 0; i < contentHolder.Count; i++)
        {
            float t = i * 1.0f / contentHolder.Count;
            angleRad = t * Mathf.PI * 2;

            Vector3 pos = center;
            // startAngle turns the layout by 180 degrees: item 0 lands at center.z - radiusZ, and
            // with 4 items (90-degree slots) item 1 at 270 degrees lands at center.x - radiusX.
            pos.x = center.x + radiusX * Mathf.Sin(angleRad + startAngle * Mathf.Deg2Rad);
            pos.z = center.z + radiusZ * Mathf.Cos(angleRad + startAngle * Mathf.Deg2Rad);
            contentHolder[i].transform.position = pos;
            // The slot angle arrives as lerpAngle and the 180 offset as diff, so Lerping targets
            // this same point until lerpAngle changes.
            contentHolder[i].GetComponent<ContentScriptAIO>().SetValues(center, radiusX, radiusZ, contentHolder.Count, angleRad * Mathf.Rad2Deg, startAngle, lerpSpeed);
        }
    } // end SpawnGameHolder

    public void OnMouseDown()
    {
        Vector3 firstPress = Input.mousePosition;
        firstPress.z = 1.0f;
        firstPressPos = new Vector2(firstPress.x, firstPress.y);
    } // end OnMouseDown

    public void OnMouseDrag()
    {
        fakeTimer += Time.deltaTime * 5;
    } // end OnMouseDrag

    public void OnMouseUp()
    {
        if (lerp)
        {
            return;
        } // end if

        Vector3 secondPress = Input.mousePosition;
        secondPress.z = 1.0f;
        secondPressPos = new Vector2(secondPress.x, secondPress.y);

        currentSwipe = new Vector3(secondPressPos.x - firstPressPos.x, secondPressPos.y - firstPressPos.y);
        currentSwipe.Normalize();
        dragDirection = currentSwipe.x;

        // After normalizing, only direction matters: an x part beyond 0.8 in size means mostly
        // horizontal, and leftward adds a slot while rightward subtracts one.
        if (dragDirection < -0.8f)
        {
            for (int i = 0; i < contentHolder.Count; i++)
            {
                contentHolder[i].GetComponent<ContentScriptAIO>().lerpAngle += angleDeg;
            } // end for
        }
        if (dragDirection > 0.8f)
        {
            for (int i = 0; i < contentHolder.Count; i++)
            {
                contentHolder[i].GetComponent<ContentScriptAIO>().lerpAngle -= angleDeg;
            } // end for
        }

        // Between 0.5 and 0.8 in size easing starts with unchanged targets, so items just settle
        // where they already aim.
        if (dragDirection > 0.5f || dragDirection < -0.5f)
        {
            lerp = true;
        } // end if

        fakeTimer = 0.0f;
    } // end OnMouseUp

    public void OnMouseUpAsButton()
    {
        Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
        RaycastHit hit;

                if (Physics.Raycast(ray, out hit, 10.0f))
        {
            if (hit.collider.gameObject.GetComponent<ContentScriptAIO>().isActiveAndEnabled && fakeTimer < holdTimer)
            {
                gameSelect.SelectGame(hit.collider.gameObject.GetComponent<ContentScriptAIO>().gameID);
            } // end if
        } // end if

        fakeTimer = 0.0f;
    } // end OnMouseUpAsButton

    public void TweenLeft()
    {
        // Unlike a swipe, this does not wait for lerp to clear, so each call during motion adds
        // another slot (90 degrees with 4 items) to every target.
        for (int i = 0; i < contentHolder.Count; i++)
        {
            contentHolder[i].GetComponent<ContentScriptAIO>().lerpAngle += angleDeg;
        } // end for

        lerp = true;
    } // end TweenLeft

    public void TweenRight()
    {
        for (int i = 0; i < contentHolder.Count; i++)
        {
            contentHolder[i].GetComponent<ContentScriptAIO>().lerpAngle -= angleDeg;
        } // end for
        lerp = true;
    } // end TweenRight
} // end class
