using UnityEngine;

/// <summary>
/// The loading overlay shared by all scenes. It lives on a persistent object of the login scene and
/// stays up while a scene loads; the next scene's Start hides it.
/// </summary>
public class LoadingController : MonoBehaviour {

	public GameObject LoadingScreen;

	private static LoadingController instance;

	public static LoadingController Instance() {
		return instance;
	}

	void Awake() {
		if (instance != null && instance != this) {
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
	}

	public void ShowLoading() {
		LoadingScreen.SetActive(true);
	}

	public void HideLoading() {
		LoadingScreen.SetActive(false);
	}
}
