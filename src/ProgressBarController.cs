/*
 * Timed progress bar: when enabled with fillInside, FixedUpdate fills the image over waitTime
 * seconds while a Timer coroutine waits the same time. Timer then fires the UnityEvent and
 * onAction, hides the bar and, if RegisterAction is set, registers an action with the auto-sleep
 * controller. A death event or an application pause deactivates the whole object, and OnDisable
 * stops the timer.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class ProgressBarController : MonoBehaviour
{
    public GameObject progressBar;
	public CanvasGroup group;
    public Image progressBarImage;
    public Boolean isButtonProgressBar;

    public UnityEvent action;

	public System.Action onAction;
	public bool disableOnStart = true;
	public bool fillInside = true;
    public float waitTime = 1f;
	public float delayTimeSeconds = 0;
    public bool RegisterAction = true;

	public bool debug = false;

	private float currentProgress = 0;

	// Use this for initialization
	void Start()
	{
		if (disableOnStart)
		{
			SetProgressBarActive (false);
		}
        // Enlarges the object 1.5 times, once per Start.
        transform.localScale = transform.localScale * 1.5f;
	}

	void OnEnable()
	{
		if (fillInside) 
		{
			StartCoroutine(Timer ());
		}

		DeathContoller.onDeath += OnDeath;
	}


	private void InstanceOnOnSleep()
	{
		gameObject.SetActive (false);
	}

	void OnDeath ()
	{
		OnApplicationPause(true);
	}

    public void SetProgressBarActive(bool value)
    {
		if (value == true && LoadingScreen.IS_LOADING_NOW) {
			return;
		}

        progressBar.SetActive(value);
		// With a start delay, the bar starts invisible and SetProgressBarValue fades it in.
		if (delayTimeSeconds != 0) {
			group.alpha = 0;
				}
    }

	private void OnDisable()
	{
		StopAllCoroutines();
		DeathContoller.onDeath -= OnDeath;
		SleepController.OnSleep -= InstanceOnOnSleep;
	}

    /// <summary>
    /// With maxVal given and a delay set, the fill is shifted back by delay/maxVal. For example,
    /// with a delay of 0.5, waitTime 2 and 1 s elapsed, 0.5 − 0.25 gives 0.25; alpha rises once the
    /// passed value exceeds delay/waitTime (0.25).
    /// </summary>
    public void SetProgressBarValue(float val, float maxVal = -1)
    {
        //if set maxVal need normalize progress 
		if (delayTimeSeconds != 0) {
			if(val > delayTimeSeconds / waitTime && group.alpha != 1)
			{
				group.alpha += Mathf.Lerp (group.alpha, 1f, 0.001f);
			}
				}
		if (maxVal != -1) {
			if (delayTimeSeconds != 0) {
				 
				val -= delayTimeSeconds/maxVal;
			}
				}
		
        progressBarImage.fillAmount = val;
    }

	void FixedUpdate ()
	{
		if (fillInside) {
			currentProgress +=  Time.deltaTime;
			SetProgressBarValue (currentProgress/waitTime, waitTime);
		}
	}

	protected virtual void InvokeMethod ()
	{
        action.Invoke();
		if (onAction != null) {
						onAction ();
				}
	}

	public IEnumerator Timer()
	{
		currentProgress = 0f;
		yield return new WaitForSeconds(waitTime);

        // Checked after the wait, so the actions fire only while this object is active in the
        // hierarchy.
        if (gameObject.activeInHierarchy)
        {
            InvokeMethod();
            SetProgressBarActive(false);

            if (RegisterAction)
            {
                VegetableAutoSleepController.instance.RegisterAction(false);
            }
        }
	}

	public void OnApplicationPause (bool pause)
	{
        gameObject.SetActive(false);
	}
}
