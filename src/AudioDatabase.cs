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
	/// Linear search by exact name; returns the first match, or null when no entry matches.
	/// </summary>
	public AudioClip GetAudioClip (string n) {
		int i = 0;
		int leng = Audios.Length;
		for (i=0; i<leng; ++i) {
			if (Audios[i].Name == n) {
				return Audios[i].Audio;
			}
		}
		return null;
	}
}
