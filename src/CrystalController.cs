/*
 * Keeps the player's crystal balance, shows it on every linked label and stores it as a database
 * parameter, starting at 6 when nothing is saved. AddCrystals changes the balance at once while a
 * coroutine feeds the changing count to the labels and to CrystalCoroutineChanged. The ADs region
 * allows MAX_AD_COUNT rewarded ads per TIME_AD seconds: the first ad from a full set starts the
 * timer, each ad grants CRYSTALS_FOR_AD, and the count refills when the timer runs out. Awake
 * restores both records and Save writes them back.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;
using System.Collections;

public class CrystalController : Singleton<CrystalController>, ICurrencyController
{
    private int DefaultValue = 6;

    public List<Text> CrystalText;
    public int Crystals;
    public Sprite Icon;
    public Transform FlyCrystalTarget;
    private DBParametrData data;

    public CrystalController()
    {
        Instance = this;
    }

    private void WriteValue(string value)
    {
        CrystalText.ForEach(t =>
        {
            t.text = value;
        });
    }

    [Serializable]
    private class SerializedCrystals
    {
        public const string NAME = "SerializedCrystals";
        [SerializeField]
        public int Crystals;
    }

    private void Start()
    {
        WriteValue(Crystals.ToString());
    }

    public new void Awake()
    {
        data = DBController.Instance.GetParamData(ParametrTypes.CRYSTALS_IN_WALLET);
        adData = DBController.Instance.GetParamData(ParametrTypes.AD_IN_WALLET);

        if (data != null)
        {
            SetCrystals(data.IntValue);
        }
        else
        {
            SetCrystals(DefaultValue);
        }

        if (adData != null)
        {
            adAvailableCount = adData.IntValue;

            if (adAvailableCount < MAX_AD_COUNT)
            {
                currentADTimerStartTime = adData.DateTimeValue;
                // A remaining time longer than a full period means the stored start lies in the
                // future, so the count refills. With 28800 s, a start 2 hours ago leaves 21600 s
                // and the wait resumes. An expired start gives a negative remaining time, and the
                // wait coroutine refills the count during its first step.
                if ((currentADTimerStartTime.AddSeconds(TIME_AD) - DateTime.UtcNow).TotalSeconds > TIME_AD)
                {
                    saveData = true;
                    adAvailableCount = MAX_AD_COUNT;
                    return;
                }

                StartCoroutine(WaitADCoroutine((int)(currentADTimerStartTime.AddSeconds(TIME_AD) - DateTime.UtcNow).TotalSeconds));
            }
        }
        else
        {
            adAvailableCount = MAX_AD_COUNT;
        }
    }

    public void Save()
    {
        if (data == null)
        {
            data = DBController.Instance.GetParamData(ParametrTypes.CRYSTALS_IN_WALLET);
        }


        if (data == null)
        {
            data = new DBParametrData(ParametrTypes.CRYSTALS_IN_WALLET);
        }

        // The balance is written only when it differs from the stored value.
        if (data.IntValue != Crystals)
        {
            data.IntValue = Crystals;
            DBController.Instance.AddObject<DBParametrData>(data);
        }


        // Ad data is written only after the ad count or timer changed.
        if (saveData)
        {
            if (adData == null)
            {
                adData = new DBParametrData(ParametrTypes.AD_IN_WALLET);
            }

            adData.BoolValue = adAvailableCount < MAX_AD_COUNT;
            adData.DateTimeValue = currentADTimerStartTime;
            adData.IntValue = adAvailableCount;

            DBController.Instance.AddObject<DBParametrData>(adData);
        }
    }

    public void SetCrystals(int value)
    {
        Crystals = value;
        WriteValue(Crystals.ToString());
    }

    public event EventHandler<CrystalChangedArgs> CrystalCoroutineChanged;
    private Coroutine countCoroutine;

    public void AddCrystals(int value)
    {
        // Stops the previous count animation so two never fight over the label.
        if (countCoroutine != null)
        {
            StopCoroutine(countCoroutine);
        }
        int nextValue = Crystals + value;
        countCoroutine = StartCoroutine(CurrencyControllerEnumerator.Coroutine(Crystals, nextValue, s =>
        {
            WriteValue(s);
        }, m =>
        {
            RaiseEvent(CrystalCoroutineChanged, m.ToString());
        }));
        // Set before the count animation ends, so CanBuy and Save see the new balance at once.
        Crystals = nextValue;
    }

    private void RaiseEvent(EventHandler<CrystalChangedArgs> handler, string value)
    {
        if (handler != null)
        {
            handler(this, new CrystalChangedArgs { Value = value });
        }
    }

    public class CrystalChangedArgs : EventArgs
    {
        public string Value;
    }

    [Obsolete]
    public void AddCrystal(ItemBehaviour item)
    {
        item.PickupAsCrystal(item.transform.position, transform.position, this);
    }

    public bool CanBuy(int value)
    {
        return Crystals >= value;
    }

    /// <summary>
    /// Does nothing when the balance is too low.
    /// </summary>
    public void Buy(int value)
    {
        if (CanBuy(value))
        {
            AddCrystals(-value);
        }
    }

    public void NewSave()
    {
        Save();
    }

    public void Load()
    {
    }

    #region ADs

    public const int MAX_AD_COUNT = 3;
    public const int TIME_AD = 28800;
    public const int CRYSTALS_FOR_AD = 1;

    private int adAvailableCount = 0;
    private DateTime currentADTimerStartTime = new DateTime();
    private DBParametrData adData;
    private bool saveData = false;

    public bool CanShowDonatAD()
    {
        return adAvailableCount > 0;
    }

    public void OnShowAD()
    {
        if (!CanShowDonatAD())
        {
            return;
        }
        adAvailableCount -= 1;

        // The timer starts only on the first ad from a full set, and later ads keep that start
        // time: ads at 0 h and 1 h both lead to a refill of all three at 8 h.
        if (adAvailableCount == MAX_AD_COUNT - 1)
        {
            currentADTimerStartTime = DateTime.UtcNow;
        }

        // Stopping all coroutines leaves a single wait loop running.
        StopAllCoroutines();
        StartCoroutine(WaitADCoroutine(TIME_AD));
        // Added after StopAllCoroutines, which would stop the label's count animation.
        AddCrystals(CRYSTALS_FOR_AD);

        saveData = true;
    }

    /// <summary>
    /// Polls the remaining time from the stored start once per real-time second, so the time scale
    /// does not slow it. It refreshes the ad slot if the popup is showing.
    /// </summary>
    IEnumerator WaitADCoroutine(int sec)
    {
        while (GetCurrentADTimerSeconds().TotalSeconds >= 1)
        {
            yield return new WaitForSecondsRealtime(1);
        }

        adAvailableCount = MAX_AD_COUNT;
        saveData = true;

        if (DonatPopup.Instance != null && DonatPopup.Instance.gameObject.activeInHierarchy)
        {
            DonatPopup.Instance.InitADSlot();
        }
    }

    public TimeSpan GetCurrentADTimerSeconds()
    {
        return currentADTimerStartTime.AddSeconds(TIME_AD) - DateTime.UtcNow;
    }

    #endregion
}
