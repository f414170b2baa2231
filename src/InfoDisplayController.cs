/*
 * Shows a message and, when it is taller than its box, scrolls it up and back in an endless linear
 * loop.
 */
using UnityEngine;
using TMPro;

public class InfoDisplayController : MonoBehaviour {

	public TextMeshProUGUI InfoText;

	public void ChangeText(string text)
	{
		// Stopping any running scroll and zeroing the position first makes every new message start
		// from the top.
		iTween.Stop(InfoText.gameObject);
		InfoText.rectTransform.anchoredPosition = Vector2.zero;
		InfoText.text = text;
		// The height check runs half a second after the new text is set.
		Invoke("Check", 0.5f);
	}

	void Check()
	{
		if(InfoText.preferredHeight > InfoText.rectTransform.rect.height)
		{
			iTween.MoveTo(InfoText.gameObject, iTween.Hash("y", InfoText.transform.localPosition.y + InfoText.rectTransform.sizeDelta.y
				, "delay", 1.5f,"islocal", true ,"time", 1.5f, "easetype", "linear", "looptype", "pingpong"));
		}
	}
}
