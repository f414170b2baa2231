/*
 * Drives a result panel. SetResult and SetPayrate activate the panel and show text. SetJackpot and
 * SetFreeMonkey are coroutines: each waits, has MonkeyMain run ShowWukong, fills a sprite from 0
 * to 1 with iTween, then flickers random digits before settling on the real number. iTween calls
 * UpdateFillAmount or UpdateFillAmountJackpot by name on each update. Disabling the panel hides
 * the result and payrate texts and both sprites.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class MonkeyResultController : MonoBehaviour
{

    public Text Result;
    public Text Payrate;
    public Image FreeMonkeySprite;
    public Text FreeMonkeyText;

    public Image JackpotSprite;
    public Text Jackpot;

    public void SetResult(string s)
    {
		gameObject.SetActive (true);
		Result.text = s;
        Result.gameObject.SetActive(true);
    }
    public void SetPayrate(string s)
    {
		gameObject.SetActive (true);
		Payrate.text = s;
        Payrate.gameObject.SetActive(true);
	}
    public IEnumerator SetJackpot(int amount)
    {
        yield return new WaitForSeconds(2);
        MonkeyMain.Instance().StartCoroutine("ShowWukong");
        yield return new WaitForSeconds(2);

        JackpotSprite.gameObject.SetActive(true);
        // The number stays hidden while the sprite fills and appears once the one-second tween has
        // ended.
        Jackpot.gameObject.SetActive(false);

        // Starting at 0 makes the fill grow from empty instead of jumping back from a previous
        // full fill.
        JackpotSprite.fillAmount = 0;

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "easetype", "linear", "onupdate", "UpdateFillAmountJackpot"));

        yield return new WaitForSeconds(1);

        Jackpot.gameObject.SetActive(true);

        // The delay grows 10% per tick from 0.1 s (0.1, 0.11, 0.121, ...). It passes 0.65 after 20
        // ticks, about 5.7 s of flicker in all.
        float delay = 0.1f;
        while (true)
        {
            // The integer Random.Range excludes its upper bound, so the shown digits run from 1 to
            // 9.
            Jackpot.text = Random.Range(1, 10).ToString();
            yield return new WaitForSeconds(delay);
            delay *= 1.1f;
            if (delay > 0.65f)
                break;
        }
        Jackpot.text = amount.ToString();
    }

    public IEnumerator SetFreeMonkey(int freeMonkey)
    {
        yield return new WaitForSeconds(2);
        MonkeyMain.Instance().StartCoroutine("ShowWukong");
        yield return new WaitForSeconds(2);

        FreeMonkeySprite.gameObject.SetActive(true);
        FreeMonkeyText.gameObject.SetActive(false);

        FreeMonkeySprite.fillAmount = 0;

        iTween.ValueTo(gameObject, iTween.Hash("from", 0, "to", 1, "time", 1, "easetype", "linear", "onupdate", "UpdateFillAmount"));

        yield return new WaitForSeconds(1);

        FreeMonkeyText.gameObject.SetActive(true);

        float delay = 0.1f;
        while(true)
        {
			// Same flicker as the jackpot, but the digits run from 1 to 6.
			FreeMonkeyText.text = Random.Range(1, 7).ToString();
			yield return new WaitForSeconds (delay);
			delay *= 1.1f;
			if (delay > 0.65f)
				break;
        }
		FreeMonkeyText.text = freeMonkey.ToString ();
    }

    void UpdateFillAmount(float value)
    {
        FreeMonkeySprite.fillAmount = value;
    }

    void UpdateFillAmountJackpot(float value)
    {
        JackpotSprite.fillAmount = value;
    }
    /// <summary>
    /// The two numeric texts are not hidden here; each coroutine hides its own text when it starts.
    /// </summary>
    void OnDisable()
    {
        Result.gameObject.SetActive(false);
		Payrate.gameObject.SetActive(false);

        FreeMonkeySprite.gameObject.SetActive(false);
        JackpotSprite.gameObject.SetActive(false);
    }
}
