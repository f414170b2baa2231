using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A notice panel shared by all scenes: it shows a message until the player closes it with its
/// button. It lives on a persistent object of the login scene, so a notice raised just before a
/// scene change stays up in the next scene.
/// </summary>
public class ErrorNoticeController : MonoBehaviour {

	public GameObject Notice;
	public Text Message;

	private static ErrorNoticeController instance;

	public static ErrorNoticeController Instance {
		get { return instance; }
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	/// <summary>
	/// A later message replaces the one shown.
	/// </summary>
	public void DisplayError(string message) {
		Message.text = message;
		Notice.SetActive(true);
	}

	/// <summary>
	/// The notice's close button.
	/// </summary>
	public void Close() {
		Notice.SetActive(false);
	}
}
