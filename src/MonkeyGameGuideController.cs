using UnityEngine;

/// <summary>
/// The Monkey race's rules guide: one page shown at a time, with next and previous buttons that
/// are hidden at the ends. Page texts follow the language through their own LocaleChanger.
/// </summary>
public class MonkeyGameGuideController : MonoBehaviour {

	public GameObject[] Page;
	public GameObject ButtonNext;
	public GameObject ButtonPrevious;

	private int currentPage;

	/// <summary>
	/// Opens on the first page.
	/// </summary>
	public void Open() {
		currentPage = 0;
		NextPage(0);
	}

	/// <summary>
	/// Moves by i pages (1 next, -1 previous, 0 redraws), kept within the pages.
	/// </summary>
	public void NextPage(int i) {
		currentPage += i;
		if (currentPage > Page.Length - 1) currentPage = Page.Length - 1;
		if (currentPage < 0) currentPage = 0;
		for (int p = 0; p < Page.Length; p++) {
			Page[p].SetActive(p == currentPage);
		}
		ButtonPrevious.SetActive(currentPage > 0);
		ButtonNext.SetActive(currentPage < Page.Length - 1);
	}
}
