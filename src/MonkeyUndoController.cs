/*
 * Undoes one bet per press. Holding for 1 s then repeats the undo every 0.05 s until MonkeyMain's
 * undo history is empty or the press ends.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.EventSystems;

public class MonkeyUndoController : MonoBehaviour, IPointerDownHandler, IPointerUpHandler {

    public void OnPointerDown(PointerEventData eventData)
    {
        MonkeyMain.Instance().UndoBet();
        StartCoroutine("CheckLongPress");
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        StopCoroutine("CheckLongPress");
    }

    IEnumerator CheckLongPress()
    {
        yield return new WaitForSeconds(1);
        while(true)
        {
            MonkeyMain.Instance().UndoBet();
            yield return new WaitForSeconds(0.05f);
            // The check comes after each undo, so one more undo runs even if the history was
            // already empty.
            if (MonkeyMain.Instance().GetUndoHistoryLength() == 0)
                break;
        }
    }
}
