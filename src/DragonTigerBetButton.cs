/*
 * A bet area that shows its pay rate and collects chip sprites. PlaceChip spawns a chip at a given
 * position, parents it here and tweens it to a random local point in a MaxWidth by MaxHeight box
 * centred on the area. Reset tags each current chip "Delete" and drops it 999 units, and a second
 * later destroys the tagged chips.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class DragonTigerBetButton : MonoBehaviour {

	public GameObject ChipPrefab;
	public Text TextPayRate;
	public int MaxWidth;
	public int MaxHeight;

	public int Bet;
	public float PayRate;
	// Use this for initialization
	void Start () {
		// DragonTigerChip checks this tag in its trigger callbacks to recognise a bet area.
		tag = ("BetButton");
		TextPayRate.text = "1 : " + PayRate.ToString();
	}

	public void PlaceChip(Vector2 v , int index){


		GameObject chip = Instantiate(ChipPrefab, new Vector3(v.x,v.y,0), Quaternion.identity) as GameObject;
		chip.GetComponent<DragonTigerChip>().ChangeSprite(index);
		chip.transform.SetParent(transform);
		int RandomX = Random.Range(0,MaxWidth);
		int RandomY = Random.Range(0,MaxHeight);
		// With MaxWidth 100 and RandomX 30, the chip ends at local x -20. Random.Range with int
		// bounds excludes the upper bound, so x spans -50 to 49.
		iTween.MoveTo(chip,iTween.Hash("x", - MaxWidth * 0.5f + RandomX,
		                                          "y", - MaxHeight * 0.5f + RandomY,
		                                          "z",0,
		                              "islocal" ,true,
		                              "time", 0.25f,
		                              "easetype", "linear"));
	}
	public float GetPayRate(){
		return PayRate;
	}

	public void HidePayRate(){
		TextPayRate.gameObject.SetActive(false);
	}

	public void Reset(){
		if(transform.childCount > 0){
			foreach(Transform child in transform){
				child.gameObject.tag = "Delete";
				iTween.MoveTo(child.gameObject,iTween.Hash("y", child.gameObject.transform.localPosition.y - 999,
				                                       "islocal" ,true,
				                                       "time", 0.5f,
				                                       "easetype", "linear"));
			}
			StartCoroutine(DestroyChilds());

		}
	} 

	IEnumerator DestroyChilds(){
		yield return new WaitForSeconds(1);
		foreach(Transform child in transform){
			// Only tagged chips are destroyed, so chips placed during the one-second wait stay.
			if(child.gameObject.tag == "Delete")
			 Destroy(child.gameObject);
		}
	}
}
