/*
 * A chip sprite that records the Bet of the bet area it overlaps, returning to -1 only on leaving
 * that same area.
 */
using UnityEngine;

public class DragonTigerChip : MonoBehaviour {

	public Sprite[] ChipSprite;

	public int BetArea = -1;

	public void ChangeSprite(int i){
		GetComponent<SpriteRenderer>().sprite = ChipSprite[i];
	}

	void OnTriggerEnter2D(Collider2D col){
		if(col.tag == "BetButton"){
			BetArea = col.GetComponent<DragonTigerBetButton>().Bet;
		}
	}
	void OnTriggerExit2D(Collider2D col){
		if(col.tag == "BetButton" && BetArea == col.GetComponent<DragonTigerBetButton>().Bet){
			BetArea = -1;
		}
	}
}
