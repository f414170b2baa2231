/*
 * Lets the player drag a chip from a toggle onto the table to bet. Starting a drag turns the
 * toggle on and spawns a chip. Each drag event moves the chip to the pointer, offset by half a
 * unit. On release, the chip's BetArea, if set, goes to PlaceBet, and the chip is always
 * destroyed.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragonTigerDragChip : MonoBehaviour , IBeginDragHandler, IDragHandler, IEndDragHandler{

	public GameObject ChipPrefab;
	public int ChipIndex;
	GameObject chip;

	// Use this for initialization
	void Start () {

	}
	public void OnBeginDrag (PointerEventData eventData){
		if(!GetComponent<UnityEngine.UI.Toggle>().isOn) {
			GetComponent<UnityEngine.UI.Toggle>().isOn = true;
		}
		chip = Instantiate(ChipPrefab);
		chip.GetComponent<DragonTigerChip>().ChangeSprite(ChipIndex);
		chip.GetComponent<DragonTigerChip>().BetArea = -1;
		chip.transform.localScale = new Vector3(1.25f,1.25f,1);
		chip.name = "chip";
		print("start drag");
	}
	public void OnDrag (PointerEventData eventData){
		Vector3 v = Camera.main.ScreenToWorldPoint(new Vector3(eventData.position.x,eventData.position.y, 0));
		chip.transform.position = new Vector3(v.x + 0.5f, v.y +0.5f, chip.transform.position.z);
	}
	public void OnEndDrag (PointerEventData eventData){
		print("end drag");
		if (chip.GetComponent<DragonTigerChip> ().BetArea != -1) {
			DragonTigerMain.Instance ().PlaceBet (chip.GetComponent<DragonTigerChip> ().BetArea);
		}
		Destroy (chip);
		chip = null;
	}
}
