/*
 * Holds the gold balance, restoring it from parameter 200 on Awake with a default of 500, and
 * writing it back on Save only when it changed. AddMoney and AddMoneyWithoutSound set Money and
 * raise MoneyChanged at once. The on-screen texts meanwhile count to the new value over one second
 * through CurrencyControllerEnumerator, with MoneyCoroutineChanged raised on each step. CanBuy and
 * Buy answer the currency interface on top of AddMoney, and CreateMoneyAnimation places pooled
 * floating text over the player.
 */
using UnityEngine.SocialPlatforms;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using System.Linq;

public class MoneyController : Singleton<MoneyController>, ICurrencyController
{
    [Serializable]
    private class SerializedMoney
    {
        public const string NAME = "MoneyController";
        [SerializeField]
        public int Money; 
    }

    public List<Text> MoneyText;
    public Transform FlyGoldTarget;
    public Sprite Icon;
    public GameObject moneyAnimation;
    public Transform UiCamera;
    public Canvas canvas;

    /// <summary>
    /// Starting balance when no saved record exists.
    /// </summary>
    private int DefaultValue = 500;
    private DBParametrData data;



    private List<TextMesh> moneyAnimationObjects = new List<TextMesh>();


    public MoneyController()
    {
        Singleton<MoneyController>.Instance = this;
    }

    public int Money { get; private set; }
    public event EventHandler<MoneyChangedArgs> MoneyChanged;
    public event EventHandler<MoneyChangedArgs> MoneyCoroutineChanged;

    /// <summary>
    /// Записывает любое значение валюты в интерфейс
    /// </summary>
    /// <param name="value"></param>
    private void WriteValue(string value)
    {
        MoneyText.ForEach(t => t.text = value);
    }

    private void Start()
    {
        // Writes the balance again in Start, so every text shows the value restored in Awake.
        WriteValue(Money.ToString());
    }

    public void Awake()
    {
        data = DBController.Instance.GetParamData(200);
        if (data != null)
        {
            SetMoney(data.IntValue);
        }
        else
        {
            SetMoney(DefaultValue);
        }
    }

    public void Save()
    {
        if (data == null)
        {
            data = DBController.Instance.GetParamData(200);
        }
        if (data == null)
        {
            data = new DBParametrData(200);
        }

        // No database write happens when the stored value already matches.
        if (data.IntValue == Money)
        {
            return;
        }

        data.IntValue = Money;

        DBController.Instance.AddObject<DBParametrData>(data);
    }

    /// <summary>
    /// Устанавливает баланс для валюты
    /// </summary>
    /// <param name="value"></param>
    public void SetMoney(int value)
    {
        Money = value;
        WriteValue(Money.ToString());
        RaiseEvent(MoneyChanged, Money.ToString());
    }

    /// <summary>
    /// Добавляет на счет валюту.
    /// </summary>
    /// <param name="value"></param>
    public void AddMoney(int value)
    {
        if (value > 0)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }
        // A running count animation is cut off. The new one starts from Money, which already holds
        // the previous target, so the text jumps there first.
        StopAllCoroutines();
        // The balance never goes below zero. For example, 30 minus 50 leaves 0.
        int tmpNMoney = Money + value > 0 ? Money + value : 0;
        StartCoroutine(CurrencyControllerEnumerator.Coroutine(Money, tmpNMoney, new Action<string>(s => WriteValue(s)),
            m =>
            {
                RaiseEvent(MoneyCoroutineChanged, m.ToString());
            }));
        // The coroutine already got the old balance as its start, so Money can be set to the
        // target right away.
        Money = tmpNMoney;
        RaiseEvent(MoneyChanged, Money.ToString());
        if (value > 0)
            SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET);
    }

    /// <summary>
    /// Добавляет на счет валюту.
    /// </summary>
    /// <param name="value"></param>
    public void AddMoneyWithoutSound(int value)
    {
        StopAllCoroutines();

        int tmpNMoney = Money + value > 0 ? Money + value : 0;

        if (value > 0)
        {
            AchievementEvents.OnProgressAdd.Call(AchievementConditionTypes.GET_MONEY, value);
        }

        StartCoroutine(CurrencyControllerEnumerator.Coroutine(Money, tmpNMoney, new Action<string>(s => WriteValue(s)),
                    m => {
                        RaiseEvent(MoneyCoroutineChanged, m.ToString());
                    }));
        Money = tmpNMoney;
        RaiseEvent(MoneyChanged, Money.ToString());
    }

    private void RaiseEvent(EventHandler<MoneyChangedArgs> handler, string value)
    {
        if (handler != null)
        {
            handler(this, new MoneyChangedArgs() { Value = value });
        }
    }

    public void CreateMoneyAnimation(string s)
    {
        // Inactive instances are reused, and a new one is made only when every pooled text is in
        // use.
        var anim = moneyAnimationObjects.FirstOrDefault(text1 => !text1.gameObject.activeInHierarchy);
        if (anim == null)
        {
            GameObject go = Instantiate(moneyAnimation);
            go.transform.SetParent(UiCamera);
            go.transform.localScale = new Vector3(1, 1, 1);
            anim = go.transform.GetChild(0).GetComponent<TextMesh>();
            moneyAnimationObjects.Add(anim);
        }
        // The text sits on a child, so showing and placing act on its parent.
        anim.transform.parent.gameObject.SetActive(true);

        Vector3 v = Camera.main.WorldToViewportPoint(PlayerController.Instance.transform.position);
        RectTransform r = canvas.GetComponent<RectTransform>();
        Vector3 n;
        // Viewport coordinates are turned into canvas-centered local ones. For example, x 0.75 on
        // an 800-wide canvas gives 600 − 400 = 200.
        n.x = r.rect.width * v.x - r.rect.width / 2;
        n.y = r.rect.height * v.y - r.rect.height / 2;
        n.z = 0;
        anim.transform.parent.localPosition = n;

        anim.text = s;
    }

    #region ICurrencyController Members

    /// <summary>
    /// Возможно ли купить на текущий момент какой-то предмет?
    /// </summary>
    /// <param name="value"></param>
    /// <returns></returns>
    public bool CanBuy(int value)
    {
        return Money >= value;
    }

    /// <summary>
    /// Покупка какого-то предмета
    /// </summary>
    /// <param name="value"></param>
    public void Buy(int value)
    {
        // With too little money, the purchase silently does nothing.
        if (CanBuy(value))
            AddMoney(-value);
    }

    #endregion

    public class MoneyChangedArgs : EventArgs
    {
        public string Value;
    }


    public void NewSave()
    {
        Save();
    }

    /// <summary>
    /// Reads the balance from the save again, as Awake does.
    /// </summary>
    public void Load()
    {
        Awake();
    }
}
