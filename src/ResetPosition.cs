/*
 * Snaps this UI element back to its anchored origin each time it is enabled.
 */
using UnityEngine;

public class ResetPosition : MonoBehaviour {
    void OnEnable()
    {
        this.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
    }
}
