/*
 * Shows recent results as a grid of 7 columns of 2 icons on a panel that slides open and shut.
 * Start builds the slots along with parallel result and icon lists. AssignResultHistory parses a
 * digit string into the results, and RefreshHistoryPanel then sets each icon's sprite. ShowHistory
 * tweens the panel's anchored y between initHistoryAnchorPosY and its negative, calling
 * MovingPanel on each update.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class DragonTigerHistoryController : MonoBehaviour {
	public GameObject HistorySheet;
	public RectTransform HistoryImage;
	public RectTransform Reference;
	public GameObject SlotPrefab;
	public Sprite[] ResultIcon;


	[SerializeField]
	private bool open ;
	private List<List<int>> result;
	private List<List<Image>> icon;

	public float initHistoryAnchorPosY;
	// Use this for initialization
	void Start () {
		open = false;
		result = new List<List<int>>();
		icon = new List<List<Image>>();
		InitHistorySlot();
	}

	public bool CloseHistoryPanel(){
		if (open == true) {
			ShowHistory();
			return true;
		} else {
			return false;
		}

	}

	public void AssignResultHistory(string r){

		print(r+ "    " + r.Length);
		if(r.Length > 0 && r != null){
			// Separators are dropped and at most 14 digits are kept, one per slot.
			string digits = r.Replace("|" , string.Empty);
			if(digits.Length > 14){
				digits = digits.Substring(0,14);
			}
			for(int i =0  ; i < digits.Length ; i ++){
				// Digits are read from the end. With result[0].Count 2, i = 3 puts the fourth
				// digit from the right into column 1, row 1.
				result[i / result[0].Count][i % result[0].Count] = int.Parse(digits.Substring(digits.Length -1 - i, 1));
			}

		}
		RefreshHistoryPanel();
	}
	public void ShowHistory(){
		float fromY = initHistoryAnchorPosY;
		float toY;
		// Opening moves from initHistoryAnchorPosY to its negative, and closing moves back.
		if(open == true ){
			fromY = -initHistoryAnchorPosY;
			toY = initHistoryAnchorPosY;
		}else {
			toY = -initHistoryAnchorPosY;
			fromY = initHistoryAnchorPosY;
		}
		open = !open;
		iTween.ValueTo(gameObject, iTween.Hash("from", fromY,
		                                       "to", toY,
		                                       "time", 0.25f,
		                                       "easetype", "linear",
		                                       "onupdate", "MovingPanel"));
	}

	void RefreshHistoryPanel(){
		for(int i = 0 ; i < result.Count ; i ++){
			for(int j = 0 ; j < result[i].Count ; j ++){
				// Result n shows ResultIcon[n-1], and 0 shows ResultIcon[3].
				if(result[i][j] != 0){
					icon[i][j].sprite = ResultIcon[result[i][j]-1];
				}
				else {
					icon[i][j].sprite = ResultIcon[3];
				}
			}
		}
	}

	void MovingPanel(float v){
		GetComponent<RectTransform>().anchoredPosition = new Vector2(GetComponent<RectTransform>().anchoredPosition.x, v);
	}

	void InitHistorySlot(){
		const int ROW = 2, COLUMN = 7; //ROW  = 2  because the row of the result diplay is 2

		for(int i = 0 ; i  < COLUMN ; i ++){

			List<int> columnResults = new List<int>();
			List<Image> columnIcons = new List<Image>();
			for(int j =0  ; j < ROW ; j ++){
				GameObject slot = Instantiate (SlotPrefab);
				slot.transform.SetParent(HistorySheet.transform);
				slot.transform.localScale = new Vector3(1,1,1);
				slot.name = "icon"+ i+ " - "+ j;
				columnIcons.Add(slot.GetComponent<Image>());
				columnResults.Add(0);
			}
			result.Add(columnResults);
			icon.Add(columnIcons);
		}

	}
}
