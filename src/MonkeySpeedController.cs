/*
 * Moves a racer upward in two phases of random linear iTween steps. Setup marks phase one.
 * AssignTimeComplete then plans a random share of the time and distance as 3 to 12 jittered steps,
 * and GameStart begins moving. Each finished MoveTo calls AssignSpeed again by name. When phase
 * one runs out, the stored remaining time and distance are planned as phase two and stepping
 * continues. When phase two runs out, phaseOne is set again and MonkeyMain.EndRace is called.
 */
using UnityEngine;
using System.Collections.Generic;

public class MonkeySpeedController : MonoBehaviour
{

	public int Index;
    List<float> distanceInterval;
    List<float> timeInterval;

	int currentIndex = 0;

    /// <summary>
    /// Set while planning phase one and used as the whole of phase two.
    /// </summary>
    float remainingTime;
    float remainingDistance;

    bool phaseOne = false;
    public bool Fall = false;

    int direction;
    float speed;

    void Awake()
    {
        distanceInterval = new List<float>();
        timeInterval = new List<float>();
    }

    void Update()
    {
        
    }

    public void AssignTimeComplete(float time)
    {
        if (distanceInterval == null)
        {
            distanceInterval = new List<float>();
        }
        if (timeInterval == null)
        {
            timeInterval = new List<float>();
        }

        distanceInterval.Clear();
        timeInterval.Clear();

        // The integer Random.Range excludes 13, so the number of steps is 3 to 12.
        int amount = Random.Range(3, 13);

        float t;
        
		if (phaseOne) {
			t = MonkeyMain.Instance ().AverageTime * Random.Range (0.3f, 0.6f);
			remainingTime = time - t;
		} else {
			t = remainingTime;
		}
		// In phase one the time is 30 to 60% of AverageTime and the distance is 40 to 60% of
		// Distance short of the total. The rest is stored for phase two.
		float stepTime = t / amount;

        if (phaseOne)
        {
            remainingDistance = MonkeyMain.Instance().Distance * Random.Range(0.4f, 0.6f);
        }
        float d = phaseOne ? MonkeyMain.Instance().Distance - remainingDistance : remainingDistance;
		float stepDistance = d / amount;

		for (int i = 0; i < amount; i++) {
            float x = 0;

            // Each step is jittered by ±25% around the even share, so the raw sum drifts from the
            // planned total. t and d keep the leftover.
            x = Random.Range(stepTime * 0.75f, stepTime * 1.25f);
			timeInterval.Add (x);
			t -= x;

			x = Random.Range (stepDistance * 0.75f, stepDistance * 1.25f);
			distanceInterval.Add (x);
			d -= x;
		}

		// The leftover is spread evenly so the steps add up exactly. For example, with t = 6 over
		// 3 steps of 2, draws of 1.8, 2.4 and 2.1 leave -0.3, so each step loses 0.1 and the steps
		// become 1.7, 2.3 and 2.0.
		t /= amount;
		d /= amount;

		for (int i = 0; i < amount; i++) {
			timeInterval [i] += t;
			distanceInterval [i] += d;
		}
		currentIndex = 0;
		// Phase one only plans; GameStart begins moving. Phase two is planned from inside
		// AssignSpeed, so it must start moving at once.
		if (!phaseOne)
			AssignSpeed ();
	}
	public void Ready(int stage)
	{
		switch (stage) {
		case 0:
			GetComponent<MonkeySpriteController> ().PlayAnimation ("monkey_idle");
			break;
		case 1:
			GetComponent<MonkeySpriteController> ().PlayAnimation ("monkey_ready");
			break;
		case 2:
			GetComponent<MonkeySpriteController> ().PlayAnimation ("monkey_climb");
			break;
		}
	}
	public void GameStart()
	{
		AssignSpeed ();
	}
	public void AssignSpeed()
	{
        if(currentIndex >= distanceInterval.Count)
        {
            if(!phaseOne)
            {
                phaseOne = !phaseOne;
                MonkeyMain.Instance().EndRace();
            }
            else
            {
                phaseOne = false;
                
                AssignTimeComplete(0);
            }
        }
        else
        {
            // Moves up by this step's distance from the current height over this step's time.
            // oncomplete calls AssignSpeed, which chains the steps.
            iTween.MoveTo(gameObject, iTween.Hash("y", gameObject.transform.position.y+distanceInterval[currentIndex], "time", timeInterval[currentIndex], "easetype", "linear", "oncomplete", "AssignSpeed"));
            currentIndex++;
        } 
	}
	public void RaceEnd()
	{
        MonkeyMain.Instance().EndRace();
		print ("race end!");
	}
    public void Setup()
    {
        phaseOne = true;
    }
	void OnTriggerEnter2D(Collider2D c)
	{
		// Every trigger contact reports a hit to the MonkeyBambooGenerator on the collider's root
		// object.
		c.gameObject.transform.root.GetComponent<MonkeyBambooGenerator> ().BrickHit ();

        // Only the racer whose Index matches GetEagle stops its step chain, plays the fall
        // animation and drops to y -200 at speed 20. Because its chain is stopped, it never
        // reaches EndRace.
        if (MonkeyMain.GetEagle() == Index)
        {
            c.gameObject.transform.root.GetComponent<MonkeyBambooGenerator>().TrollCloud();
            iTween.Stop(gameObject);
            GetComponent<MonkeySpriteController>().PlayAnimation("monkey_fall");
            iTween.MoveTo(gameObject, iTween.Hash("y", -200, "speed", 20, "easetype", "linear"));
        }
	}

    public void SetLoadingMoveSpeed(float moveSpeed)
    {
        speed = moveSpeed;
    }

    public void SetLoadingMoveDirection(int moveDirection)
    {
        direction = moveDirection;
    }

    public void LoadingAnimation(float delta)
    {
        // Slides sideways by direction * speed * delta, using the factors set by
        // SetLoadingMoveSpeed and SetLoadingMoveDirection.
        transform.localPosition += new Vector3(direction * speed * delta, 0, 0);
    }
}
