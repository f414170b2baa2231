using UnityEngine;
using System.Collections;

public class SicboAudioController : MonoBehaviour
{

    public static SicboAudioController Instance;
    public AudioSource SourceEffect;
    public AudioClip[] SmallBig;
    public AudioClip[] DiceNumber;
    public AudioClip[] DiceCollisionClip;
    public AudioClip WinClip;
    public AudioClip ButtonPressed;
    public AudioClip BetPlaced;
    public AudioClip PlaceBet;
    public AudioClip NoMoreBet;

    void Start()
    {
        Instance = this;
    }

    /// <summary>
    /// Voices each die 0.5 s apart. After 1 s it says small or big for totals 4 to 17, with 11 and
    /// above counting as big. Triples get no small or big call, and dice must hold at least 3 faces
    /// from 1 to 6.
    /// </summary>
    public IEnumerator VoiceResult(int[] dice)
    {
        int total = 0;
        for (int i = 0; i < dice.Length; i++)
        {
            yield return new WaitForSeconds(0.5f);
            SourceEffect.PlayOneShot(DiceNumber[dice[i]-1]);
            total += dice[i];
        }

        yield return new WaitForSeconds(1);

        if(dice[0] == dice[1] && dice[0] == dice[2])
        {
        }
        else if(total >= 4 && total <= 17)
        {
            SourceEffect.PlayOneShot(SmallBig[total >= 11 ? 1 : 0]);
        }
    }

    public void SicboPlaceBet()
    {
        SourceEffect.PlayOneShot(PlaceBet);
    }

    public void SicboNoMoreBet()
    {
        SourceEffect.PlayOneShot(NoMoreBet);
    }

    public void PlayDiceCollision()
    {
        SourceEffect.PlayOneShot(DiceCollisionClip[Random.Range(0, DiceCollisionClip.Length)]);
    }

    public void SicboWin()
    {
        SourceEffect.PlayOneShot(WinClip);
    }

    public void SicboButtonPressed()
    {
        SourceEffect.PlayOneShot(ButtonPressed);
    }

    public void SicboBetPlaced()
    {
        SourceEffect.PlayOneShot(BetPlaced);
    }
}
