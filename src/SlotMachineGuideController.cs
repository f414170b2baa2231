using UnityEngine;

public class SlotMachineGuideController : MonoBehaviour {

	public GameObject[] Page;
	public GameObject ButtonNext;
	public GameObject ButtonPrevious;

	int currentPage;

	public string language = "Chinese";

	// Use this for initialization
	void Start () {
	
	}

	public void Open()
	{
		currentPage = 0;
		NextPage(0);
	}

	public void ChangeLanguage(string s)
	{
		language = s;
		NextPage(0);
	}

	/// <summary>
	/// Moves by i pages, where 0 just redraws. There is no bounds check, so the buttons must keep
	/// the page within Page.
	/// </summary>
	public void NextPage(int i)
	{
		print (currentPage);
		currentPage+=i;
	
		ShowPage(currentPage);

		// Both buttons show on a middle page; the first hides Previous and the last hides Next.
		ButtonPrevious.SetActive(true);
		ButtonNext.SetActive(true);

		// Both checks run, so with a single page only the Previous button ends up showing.
		if(currentPage==0)
		{
			ButtonPrevious.SetActive(false);
			ButtonNext.SetActive(true);
		}
		if(currentPage==Page.Length-1)
		{
			ButtonNext.SetActive(false);
			ButtonPrevious.SetActive(true);
		}

	}

	void ShowPage(int p)
	{
		HidePages();
		Page[p].SetActive(true);

	}

	public void HidePages()
	{
		for(int i=0;i<Page.Length;i++)
		{
			Page[i].SetActive(false);
		}
	}
}
