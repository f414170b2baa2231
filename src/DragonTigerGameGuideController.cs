/*
 * Pages through a guide with one page visible at a time, in Chinese or another language. NextPage
 * moves by a step and sets the previous and next buttons at the first, second, second-to-last and
 * last pages. ShowPage activates the page and all its children, then hides the child for the other
 * language.
 */
using UnityEngine;

public class DragonTigerGameGuideController : MonoBehaviour {

	public GameObject[] Page;
	public GameObject ButtonNext;
	public GameObject ButtonPrevious;

	private int currentPage;
	public string language = "Chinese";
	// Use this for initialization
	void Start () {
	
	}

	public void Open() {
		currentPage = 0 ;
		ButtonNext.SetActive (Page.Length > 1);
		NextPage(0);
	}

	public void ChangeLanguage(string s){
		language = s;
		NextPage (0);

	}

	public void NextPage (int step)
	{
		currentPage += step;
		ShowPage (currentPage);
		if (currentPage == 0) {
			ButtonPrevious.SetActive (false);
		}
		if (currentPage == Page.Length-1) {
			ButtonNext.SetActive (false);
		}
		// Buttons change only on reaching these four pages. With four pages, stepping back to page
		// 2 turns Next on again, and reaching page 0 turns Previous off.
		if (currentPage == 1 && Page.Length > currentPage) {
			ButtonPrevious.SetActive (true);
		}
		if (currentPage == Page.Length - 2 && Page.Length - 1 > currentPage) {
			ButtonNext.SetActive (true);
		}

	}
	void ShowPage(int p){
		HidePages ();
		Page [p].SetActive (true);

		RectTransform[] rs = Page[p].GetComponentsInChildren<RectTransform>(true);
		foreach (RectTransform r in rs) {
			r.gameObject.SetActive(true);		
		}

		if (language == "Chinese") {
			Page [p].transform.FindChild ("eng").gameObject.SetActive (false);


				
				}

		else  {
			    Page [p].transform.FindChild ("chi").gameObject.SetActive (false);

		}
	}

	public void HidePages ()
	{
		for (int i = 0; i < Page.Length; i ++) {
			Page [i].SetActive (false);
		}
	}
		
}
