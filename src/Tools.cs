using UnityEngine;

/// <summary>
/// Helpers about the view.
/// </summary>
public static class Tools {

	/// <summary>
	/// World height seen by the main (orthographic) camera.
	/// </summary>
	public static float GetCameraHeight() {
		return 2f * Camera.main.orthographicSize;
	}

	/// <summary>
	/// World width seen by the main camera: its height times the screen's aspect.
	/// </summary>
	public static float GetCameraWidth() {
		return GetCameraHeight() * Camera.main.aspect;
	}
}
