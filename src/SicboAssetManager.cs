/*
 * Holds shared die and chip sprites, the chip prefab and ValueInterval, published through the
 * static Instance during Awake.
 */
using UnityEngine;

public class SicboAssetManager : MonoBehaviour {

    public static SicboAssetManager Instance;

	public Sprite[] NormalDie;
	public Sprite[] RedDie;

	public GameObject ChipBoardPrefab;
	public Sprite[] Chips;

	public int [] ValueInterval;

	void Awake()
	{
		Instance = this;
	}
}
