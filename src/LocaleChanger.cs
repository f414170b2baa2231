/*
 * Sets a UI element's text or sprite to match MainController's current language. Each array holds
 * one entry per MainController.Language value and is indexed by that value as an int. Start checks
 * that the array for CurrentSource has that many entries; if not, it logs an error and skips the
 * first update. ChangeLanguage can be called later to reapply. Text goes to a Text or
 * TextMeshProUGUI component and sprites go to an Image or SpriteRenderer; when press is set, the
 * button's pressed sprite changes too.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using TMPro;

public class LocaleChanger : MonoBehaviour {

	[TextArea(3,6)]
	public string[] Text;
	public Sprite[] Image;
	public Sprite[] ImagePress;//only for image that have button component

	public enum SourceType {
		Text,
		Image
	}
	public SourceType CurrentSource;
   
    public bool press = false;
    // Use this for initialization
    void Start () {
        bool stop = false;
		if (CurrentSource == SourceType.Text)
        {
            if (Text.Length != Enum.GetValues(typeof(MainController.Language)).Length)
            {
                Debug.LogError("LOCALE : Text size not same with language length");
                stop = true;
            }
        }
        else if (CurrentSource == SourceType.Image)
        {
            if (Image.Length != Enum.GetValues(typeof(MainController.Language)).Length)
            {
                Debug.LogError("LOCALE : Image size not same with language length");
                stop = true;
            }
        }
        if (!stop)
        {
            ChangeLanguage();
        }
    }

    public void ChangeLanguage()
    {
        if (CurrentSource == SourceType.Text)
        {
            ChangeText();
        }
        else if (CurrentSource == SourceType.Image)
        {
            ChangeImage();
            if (press)
            {
                ChangePressImage();
            }
        }
    }
	void ChangeText() {
		if (GetComponent<Text> ()) {
			GetComponent<Text> ().text = Text [(int)MainController.Instance ().CurrentLanguage];
		} else if (GetComponent<TextMeshProUGUI> ()) {
			GetComponent<TextMeshProUGUI> ().text = Text [(int)MainController.Instance ().CurrentLanguage];
		}
	}

	void ChangeImage() {
		if (GetComponent<Image> ()) {
			GetComponent<Image> ().sprite = Image [(int)MainController.Instance ().CurrentLanguage];
		} else if (GetComponent<SpriteRenderer> ()) {
			GetComponent<SpriteRenderer> ().sprite = Image [(int)MainController.Instance ().CurrentLanguage];
		}
	}

    void ChangePressImage()
    {
        // Only buttons using sprite-swap transitions get a pressed sprite, and the new SpriteState
        // leaves the other states empty.
        if (GetComponent<Button>().transition == Selectable.Transition.SpriteSwap)
        {
            SpriteState _spriteState = new SpriteState();
            _spriteState.pressedSprite = ImagePress[(int)MainController.Instance().CurrentLanguage];
            GetComponent<Button>().spriteState = _spriteState;
        }
    }
}
