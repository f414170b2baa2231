/*
 * Maps names to audio clips set in the inspector, and Start publishes the component as Instance.
 */
using UnityEngine;

public class AudioDatabase : MonoBehaviour {
	[System.Serializable]
	public struct AudioProperties {
		public string Name;
		public AudioClip Audio;
	}
	public AudioProperties[] Audios;
	public static AudioDatabase Instance;
	// Use this for initialization
	void Start () {
		Instance = this;
	}
	
	/// <summary>
	/// Searches linearly and returns the first entry whose Name matches, or null if none does.
	/// </summary>
	public AudioClip GetAudioClip (string clipName) {
		int leng = Audios.Length;
		for (int i=0; i<leng; ++i) {
			if (Audios[i].Name == clipName) {
				return Audios[i].Audio;
			}
		}
		return null;
	}
}
