/*
 * Moves one item of the ContentRotationAIO ring and reacts to named trigger colliders. SetValues
 * stores its ellipse, slot angle and easing speed; each Lerping call eases it toward the ellipse
 * point for lerpAngle + diff and clears the rotation script's shared lerp flag when close.
 * Touching "FrontCollider" plays the selection clip, selects this item's game and whitens its
 * active sprites, which turn grey on exit; "SpriteCollider" fades the sprites out in 0.25 alpha
 * steps every 0.1 seconds and back in on exit.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContentScriptAIO : MonoBehaviour
{
    public int gameID;
    private float radiusX;
    private float radiusZ;
    private Vector3 center;
    private Camera cam;
    private float angleDeg;
    private int numSibling;
    [HideInInspector]
    public float lerpAngle;
    [HideInInspector]
    public float diff;
    private float transformSpeed = 5.0f;
    private ContentRotationAIO contentRotScript;

    // Use this for initialization
    void Start()
    {
        contentRotScript = FindObjectOfType<ContentRotationAIO>();
    } // end Start


    public void SetValues(Vector3 centerPoint, float radX, float radZ, int siblingCount, float startAngle, float diffAngle, float speed)
    {
        radiusX = radX;
        radiusZ = radZ;
        center = centerPoint;
        numSibling = siblingCount;
        diff = diffAngle;
        // The fifth argument becomes lerpAngle and the sixth diff; ContentRotationAIO passes the
        // slot angle and 180, so the first target is the spawn point.
        lerpAngle = startAngle;
        angleDeg = 360.0f / numSibling;
        transformSpeed = speed;
    } // end SetValues

    public void Lerping()
    {
        Vector3 lerpPos = center;
        lerpPos.x = center.x + radiusX * Mathf.Sin((lerpAngle + diff) * Mathf.Deg2Rad);
        lerpPos.z = center.z + radiusZ * Mathf.Cos((lerpAngle + diff) * Mathf.Deg2Rad);

        // Covers transformSpeed times the frame time of what remains each call, about 8 percent at
        // the default 5 and 60 frames per second, slowing as it nears.
        transform.position = Vector3.Lerp(transform.position, lerpPos, transformSpeed * Time.deltaTime);
        // A full turn changes neither sine nor cosine, so wrapping to 0 at ±360 keeps the target
        // and keeps the angle bounded.
        if (lerpAngle >= 360 || lerpAngle <= -360)
        {
            lerpAngle = 0;
        } // end if
        // Any item within 0.05 units clears the shared flag, and Update then stops calling Lerping
        // on every item from the next frame.
        if (Vector3.Distance(transform.position, lerpPos) < 0.05f)
        {
            contentRotScript.lerp = false;
        } // end if
    } // end Lerping

    private void OnTriggerEnter(Collider other)
    {
        if (other.name == "FrontCollider")
        {
            contentRotScript.audioSource.PlayOneShot(contentRotScript.selectedClip);
            contentRotScript.gameSelect.SelectGame(gameID);
            contentRotScript.gameSelect.Selected(true);
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = Color.white;
                } // end if
            } // end for
        } // end if
        if (other.name == "SpriteCollider")
        {
            // Cancelling the opposite fade first keeps the two repeating invokes apart; the new
            // one starts at once and repeats every 0.1 seconds.
            CancelInvoke("IncreaseAlpha");
            InvokeRepeating("ReduceAlpha", 0, 0.1f);
        } // end if
    } // end OnTriggerEnter

    private void OnTriggerExit(Collider other)
    {
        if (other.name == "FrontCollider")
        {
            for (int i = 0; i < transform.childCount; i++)
            {
                if (transform.GetChild(i).gameObject.activeInHierarchy)
                {
                    transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = Color.grey;
                } // end if
            } // end for
        } // end if

        if (other.name == "SpriteCollider")
        {
            CancelInvoke("ReduceAlpha");
            InvokeRepeating("IncreaseAlpha", 0, 0.1f);
        } // end if
    } // end OnTriggerExit

    IEnumerator StopInvoke(string functionName, float timer)
    {
        yield return new WaitForSeconds(timer);
        CancelInvoke(functionName);
    } // end StopInvoke
    void ReduceAlpha()
    {
        // Colour and alpha are read from the first active SpriteRenderer here or below and copied
        // to each active child's renderer; from alpha 1, four calls (0.75, 0.5, 0.25, 0) reach the
        // stop.
        Color changeColor = transform.GetComponentInChildren<SpriteRenderer>().color;
        changeColor.a -= 0.25f;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = changeColor;
            } // end if
        } // end for
        if (changeColor.a <= 0.0f)
        {
            CancelInvoke("ReduceAlpha");
        } // end if
    } // end ReduceAlpha

    void IncreaseAlpha()
    {
        Color changeColor = transform.GetComponentInChildren<SpriteRenderer>().color;
        changeColor.a += 0.25f;
        for (int i = 0; i < transform.childCount; i++)
        {
            if (transform.GetChild(i).gameObject.activeInHierarchy)
            {
                transform.GetComponentsInChildren<SpriteRenderer>(true)[i].color = changeColor;
            } // end if
        } // end for
        if (changeColor.a >= 1.0f)
        {
            CancelInvoke("IncreaseAlpha");
        } // end if
    } // end IncreaseAlpha
} // end class
