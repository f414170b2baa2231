/*
 * Swaps and plays animations on this object's Animator. For monkeys it also shows a number sprite
 * on the child named Number. Only SetMonkeyAnimator looks the Animator up, so it must run before
 * PlayAnimation or PlayBackSpeed.
 */
using UnityEngine;

public class MonkeySpriteController : MonoBehaviour {

	public RuntimeAnimatorController[] MonkeyAnimator;
    public Sprite[] Numbers;

    public bool IsMonkey = false;

	Animator animator = null;

    SpriteRenderer MonkeyNumber = null;

	public void SetMonkeyAnimator(int i)
	{
		CheckAnimator ();
		// The same index i picks both the animator controller and the number sprite, so the two
		// arrays must stay in the same order.
		animator.runtimeAnimatorController = MonkeyAnimator[i];

        if(IsMonkey)
        {
            if (MonkeyNumber == null)
                GetMonkeyNumberSprite();

            MonkeyNumber.sprite = Numbers[i];
        }
	}
	public void PlayAnimation(string animate)
	{
        // The name "stop" freezes the current animation by zeroing its speed. Any other name plays
        // that state at normal speed.
        if(animate == "stop")
        {
            animator.speed = 0;
        }
        else
        {
            animator.speed = 1;
            animator.Play(animate);
        }	
	}

    public void PlayBackSpeed(float speed)
    {
        print(speed);
        animator.speed = speed;
    }

	void CheckAnimator()
	{
		if (animator == null) {
			animator = GetComponent<Animator>();
		}
	}

    void GetMonkeyNumberSprite()
    {
        MonkeyNumber = transform.FindChild("Number").GetComponent<SpriteRenderer>();
    }
}
