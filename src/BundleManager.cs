using UnityEngine;
using System.Collections;

/// <summary>
/// Fetches a game that is not built into the player from the game server, then opens its scene.
/// </summary>
public class BundleManager : MonoBehaviour {

	private static BundleManager instance;

	/// <summary>
	/// Created on first use on its own persistent object.
	/// </summary>
	public static BundleManager Instance {
		get {
			if (instance == null) {
				instance = new GameObject("Bundle Manager").AddComponent<BundleManager>();
				DontDestroyOnLoad(instance.gameObject);
			}
			return instance;
		}
	}

	/// <summary>
	/// Downloads the bundle named bundleName from the server's "bundles" folder and then loads
	/// sceneName. A failed download hides the loading overlay and shows the error instead.
	/// </summary>
	public IEnumerator LoadScene(string bundleName, string sceneName) {
		WWW www = new WWW(MainController.GetServerAdd() + "/bundles/" + bundleName);
		yield return www;

		if (!string.IsNullOrEmpty(www.error)) {
			Debug.Log(www.error);
			LoadingController.Instance().HideLoading();
			ErrorNoticeController.Instance.DisplayError("Unable to download the game. " + www.error);
			www.Dispose();
			yield break;
		}

		www.Dispose();
		Application.LoadLevelAsync(sceneName);
	}
}
