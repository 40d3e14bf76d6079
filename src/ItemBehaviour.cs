/*
 * Runs one diggable item in a Unity scene. The item starts sealed in a block with a kinematic,
 * sleeping Rigidbody2D, is freed when dug out, and is then picked up, sold or hidden. Each pickup
 * entry point stops all coroutines and starts FlyOutCoroutine. That coroutine chooses a find sound
 * and background, plays the pickup animation, flies special items to a HUD target and ends in
 * PostFlyOut, which credits the reward, removes the item from ItemsController and marks its
 * DBDateItem for deletion. Visibility depends on two flags, one for light and one for unlimited
 * energy, and both must be true before the show clip plays. The state property is where digging
 * out takes effect, and Save copies state, count and position into the database record.
 */
using Assets.Scripts.Model;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;
using UnityEngine;

[System.Serializable]
public class ItemBehaviour : MonoBehaviour, IGuidObject
{
    public string layers;

    #region Paketnot share info

    [System.NonSerialized]
    protected DBDateItem dbData;

    public DBDateItem DbData
    {
        get { return dbData; }
        set { dbData = value;  }
    }


    /// <summary>
    /// Price label shown by ToGoldCoroutine; its child named "Text" must carry a TextMesh to
    /// receive the sale amount.
    /// </summary>
    public GameObject SellAnimationCost;
    public SpriteRenderer SpriteRenderer;
    /// <summary>
    /// Child object whose ItemPickupTrigger starts pickups; the IsContainded setter turns it off
    /// while the item is sealed and on once it is free.
    /// </summary>
    public GameObject PickupTrigger;
    /// <summary>
    /// When null, CheckAndSetBackGround gives only the plain find sound and PostFlyOut raises no
    /// achievement check.
    /// </summary>
    public Collection AchievmentGroup;
    private GuidForObject guidForObject;
    #endregion

    #region Paketshare info
    public bool IsUseableItem = false;

    //set only if item is IsUseable, link to real object
    public AbstractItem useableItem;

    public int price = 0;

    /// <summary>
    /// Displayed by EnableText only when Count is above 1.
    /// </summary>
    public TextMesh countText;
    public FilledBlockController inBlock;
    #endregion

    /// <summary>
    /// Set by InitAsUseable for action scrolls; the state setter then swaps the sorting layer
    /// between "Map" while underground and "Items" otherwise.
    /// </summary>
    public bool setItemLayerWhenDig = false;

    ItemLightTrigger trigger;
    public GuidForObject GuidForObject
    {
        get
        {
            // Unity's overloaded bool test treats a destroyed component as missing too, so a stale
            // cache is fetched again.
            if (!guidForObject)
            {
                guidForObject = GetComponent<GuidForObject>();
            }
            return guidForObject;
        }
    }
    /// <summary>
    /// Runs after Awake, so Awake cannot use Animation; InitAsUseable and UniversalFlyCoroutine
    /// fetch it themselves if it is still null.
    /// </summary>
    void Start()
    {
        Animation = SpriteRenderer.GetComponent<Animation>();
           
        trigger = SpriteRenderer.gameObject.AddComponent<ItemLightTrigger>();
    }

    /// <summary>
    /// Stack size, default 1; PostFlyOut credits it as crystals or gold and Save stores it.
    /// </summary>
    int Count = 1;
    public void InitAsUseable(string guid)
    {
        // Resolves the guid through UseableItemController to an object carrying an AbstractItem,
        // then runs the overload below.
        InitAsUseable(Singleton<UseableItemController>.Instance.GetItem(guid).GetComponent<AbstractItem>());
    }

    public void SetCount(int count)
    {
        Count = count;
    }

    public void EnableText()
    {
       // With Count at 1 the text stays as it was; nothing here hides it again.
       if (countText && Count > 1)
        {
            countText.gameObject.SetActive(true);
            countText.text = Count.ToString();
        }
    }

    /// <summary>
    /// Links the useable item, shows its icon and reshapes the collider. Action scrolls whose type
    /// has the ENERGY flag follow unlimited energy: if it is already on they are hidden at once,
    /// and they subscribe to later changes.
    /// </summary>
    public void InitAsUseable(AbstractItem item)
    {
        useableItem = item;
        SpriteRenderer.sprite = item.GetIcon();

        if (item != null)
        {
            var a = item as ActionScrollBehaviour;
            // The mask test passes whenever the ENERGY bit is set, whatever other flag bits type
            // also carries.
            if (a != null && ((a.type & ActionScrollBehaviour.ActionScrollTypes.ENERGY) == ActionScrollBehaviour.ActionScrollTypes.ENERGY))
            {
                UnlimEnergyDepend = true;
                if (EnergyController.IsUnlimEnergyEnabled)
                {
                    // Clearing ShowedByEnergy first keeps ShowUniversal from revealing the item
                    // until energy stops being unlimited.
                    ShowedByEnergy = false;
                    // Fetched here because Start may not have run yet, and HideUniversal returns
                    // without doing anything when Animation is null.
                    Animation = SpriteRenderer.GetComponent<Animation>();
                    // Forced hide zeroes the sprite scale at once, so the item never appears even
                    // for the first frames of the hide clip.
                    HideUniversal(true);
                }
                // OnDestroy removes this handler when UnlimEnergyDepend is set.
                EnergyController.OnUnlimEnergyChange += OnUnlimEnergyChange;
            }
            else
            {
                UnlimEnergyDepend = true;
            }
        }
        BoxCollider2D b = GetComponent<BoxCollider2D>();
        // Unity's object-to-bool conversion is true only when the cast gives a live
        // ActionScrollBehaviour.
        if (item as ActionScrollBehaviour)
        {
            // Action scrolls keep their collider size and move its offset down to -0.04; other
            // useable items get a 0.02-high collider with zero vertical offset.
            b.offset = new Vector2(b.offset.x, -0.04f);
            setItemLayerWhenDig = true;
        }
        else
        {
            b.size = new Vector2(b.size.x, 0.02f);
            b.offset = new Vector2(b.offset.x, -0.00f);
        }
    }
    

    /// <summary>
    /// When true, OnDestroy unsubscribes from EnergyController.OnUnlimEnergyChange.
    /// </summary>
    bool UnlimEnergyDepend;

    public Guid ItemGUID
    {
        get
        {
            return GuidForObject.ItemGUID;
        }
    }

    public string ItemGUIDString
    {
        get
        {
            return GuidForObject.ItemGUIDString;
        }
    }

    public virtual bool IsSimple
    {
        get
        {
            return true;
        }
    }

    public virtual bool IsKey
    {
        get
        {
            return false;
        }
    }


    /// <summary>
    /// Lifecycle of the item. Underground is the starting value, and the state setter treats any
    /// move away from it as the moment the item is dug out.
    /// </summary>
    public enum ItemState
    {
        Underground,
        IsDisapperaring,
        Disappeared,
        Free,
        IsFlyingToBag,
        InBag,
        IsSelling
    }

    public ItemState _state = ItemBehaviour.ItemState.Underground;
    public bool isPortalItem;
	public bool isCrystalItem;
    public bool isGoldItem;
    public bool isRollBallItem;
    public ItemState state
    {
        get
        {
            return _state;
        }
        // Only the move out of Underground wakes the body, reveals a light-hidden sprite and tells
        // LightController to stop watching the item, and only the move into Underground puts the
        // body to sleep. For example, Underground to Free does all three wake-up steps, while Free
        // to InBag just stores the value and may change the layer.
        set
        {
            if (_state == ItemState.Underground && value != ItemState.Underground)
            {
                RigidBody.WakeUp();
                // ShowByVisible sets ShowedByLight and tries to show, but ShowUniversal still
                // waits for ShowedByEnergy.
                if (!ShowedByLight)
                {
                    ShowByVisible();
                }
                
                if (Singleton<LightController>.Instance != null)
                {
                    Singleton<LightController>.Instance.StopLookOnItem(this);
                }
            }

            _state = value;

            if (setItemLayerWhenDig)
            {
                // Reads the property after the assignment above, so the layer follows the new
                // state.
                SpriteRenderer.sortingLayerName = state == ItemState.Underground ? "Map" : "Items";
            }

            if (_state == ItemState.Underground)
            {
                RigidBody.Sleep();
            }
        }
    }

    /// <summary>
    /// Sends null event args; nothing happens when there are no subscribers.
    /// </summary>
    protected void RaiseCheckAchievment()
    {
        if (CheckAchievment != null)
        {
            CheckAchievment.Invoke(this, null);
        }
    }

    /// <summary>
    /// Protected, so only this class and subclasses can subscribe to achievement checks.
    /// </summary>
    protected event EventHandler CheckAchievment;

    Rigidbody2D _rigidBody;

    private Rigidbody2D RigidBody
    {
        get
        {
            // The ?? operator tests plain reference null, not Unity's destroyed-object check, so
            // once found the body stays cached.
            return _rigidBody ?? (_rigidBody = GetComponent<Rigidbody2D>());
        }
    }

    /// <summary>
    /// Reads containment straight from isKinematic. Setting it to true sleeps the body, removes
    /// gravity, makes it kinematic and hides the pickup trigger; setting it to false reverses each
    /// of those steps.
    /// </summary>
    public bool IsContainded
    {
        get
        {
            return RigidBody.isKinematic;
        }
        private set
        {
            if (value)
            {
                RigidBody.Sleep();
                RigidBody.gravityScale = 0;
                RigidBody.isKinematic = true;
                PickupTrigger.SetActive(false);
            }
            else
            {
                RigidBody.WakeUp();
                RigidBody.gravityScale = 1;
                RigidBody.isKinematic = false;
                PickupTrigger.SetActive(true);
            }
        }
    }

    //set is containded false and wake up rigidbody if needed
    public void SetIsContainedFalse(bool wakeUpRigidbody, bool checkValue = false)
    {
        if (checkValue && !IsContainded)
        {
            return;
        }
        IsContainded = false;
        if (wakeUpRigidbody && state == ItemState.Underground)
        {
            state = ItemBehaviour.ItemState.Free;
        }
    }

    public void SetIsContainedTrue(FilledBlockController block)
    {
        IsContainded = true;
        inBlock = block;
    }

    /// <summary>
    /// Set by the background builders. Once true, CheckAndSetBackGround gives only the plain find
    /// sound and SetAchievBackground returns early.
    /// </summary>
    public bool haveBg = false;

    /// <summary>
    /// Picks the find sound and background for a pickup. Items that already have a background,
    /// special items, keys and items without an AchievmentGroup get OBJECT_FIND. A registered item
    /// not yet in the collection gets the collection background. Otherwise portal items get the
    /// portal background, and any other item gets NEW_OBJECT_FIND. The portal branch is reached
    /// only when AchievmentGroup is set.
    /// </summary>
    private void CheckAndSetBackGround()
    {
        if (haveBg || IsUseableItem ||isCrystalItem||isRollBallItem || isGoldItem)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        if (this is KeyBehaviour)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        if (AchievmentGroup == null)
        {
            SoundsController.instance.PlaySound(AudioTypes.OBJECT_FIND, false);
            return;
        }

        // True when any registered item, this one included if it is listed, has the same guid
        // string.
        if (Singleton<ItemsController>.Instance.items.Any((ItemBehaviour behaviour) => behaviour.ItemGUIDString.Equals(ItemGUIDString)) 
            && !Singleton<CollectionController>.Instance.IsItemCollected(ItemGUIDString))
        {
            SetAchievBackground();
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
            return;
        }

        if (isPortalItem)
        {
            SetPortalBackground();
        }
        else
        {
            SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        }
    }

    #region Save

    /// <summary>
    /// The first call builds a record whose guid comes from the useable item or from this object.
    /// State and Count are copied in on every call, but if the position matches the stored
    /// coordinates the method returns before DBController.AddObject is reached.
    /// </summary>
    public virtual void Save()
    {
        if (dbData == null)
        {
            dbData = new DBDateItem();
            dbData.Guid = IsUseableItem ? useableItem.ItemGUID.ToString() : ItemGUIDString;
            dbData.ItemType = IsUseableItem ? ItemsTypes.Useable : ItemsTypes.Normal;
            dbData.State = state;
        }
        dbData.State = state;

        dbData.Count = Count;
        if (transform.position.x == dbData.PositionX && transform.position.y == dbData.PositionY)
        {
            return;
        }
        dbData.PositionX = transform.position.x;
        dbData.PositionY = transform.position.y;
        Singleton<DBController>.Instance.AddObject<DBDateItem>(dbData, false);
    }

    #endregion
    /// <summary>
    /// Every object made by a background builder, kept so DisableBg can deactivate them; bg holds
    /// the root that BGScaleChangeCoroutine scales.
    /// </summary>
    List<GameObject> bgGoList; 
    Transform bg;
    /// <summary>
    /// Builds a three-level chain from ItemsController prefabs: bg under the sprite, top under bg
    /// and top2 under top. Because bg starts at zero scale the whole group is invisible until it is
    /// grown. This builder plays NEW_OBJECT_FIND itself.
    /// </summary>
    private void SetPortalBackground()
    {
        haveBg = true;
        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        bg = Instantiate(Singleton<ItemsController>.Instance.specialTeleport).transform;
        Transform top = Instantiate(Singleton<ItemsController>.Instance.specialTeleportTop).transform;
        Transform top2 = Instantiate(Singleton<ItemsController>.Instance.specialTeleportTopText).transform; 
        bg.SetParent(SpriteRenderer.transform);
        top.SetParent(bg.transform);
        top2.SetParent(top);
        // Child scales are relative to bg, so this one zero hides top and top2 as well.
        bg.localScale = Vector3.zero;
        top.localScale = new Vector3(1, 1, 1);
        top2.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        bg.localPosition = new Vector3(0, 0, 0);
        top.localPosition = new Vector3(0, 0.45f, 0);
        top2.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        top.localRotation = Quaternion.Euler(Vector3.zero);
        top2.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(top.gameObject);
        bgGoList.Add(top2.gameObject);
    }

    /// <summary>
    /// Linear scale change over 0.2 s, with t rising by deltaTime/0.2 each frame; at 60 fps that is
    /// about 12 frames. Vector3.Lerp clamps t, so the last frame lands exactly on end.
    /// </summary>
    IEnumerator BGScaleChangeCoroutine(Vector3 start, Vector3 end)
    {
        float t = 0;
        float time = 0.2f;

        while (t < 1)
        {
            t += Time.deltaTime / time;

            bg.localScale = Vector3.Lerp(start, end, t);

            // A boxed float yields exactly one frame, the same as null.
            yield return 0f;
        }
    }

    /// <summary>
    /// Same hierarchy, offsets and sound as the portal builder, built from the quest prefabs.
    /// </summary>
    private void SetQuestBackground()
    {
        haveBg = true;
        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);

        bg = Instantiate(Singleton<ItemsController>.Instance.specialQuest).transform;
        Transform top = Instantiate(Singleton<ItemsController>.Instance.specialQuestTop).transform;
        Transform top2 = Instantiate(Singleton<ItemsController>.Instance.specialQuestTopText).transform;
        bg.SetParent(SpriteRenderer.transform);
        top.SetParent(bg.transform);
        top2.SetParent(top);
        bg.localScale = Vector3.zero;
        top.localScale = new Vector3(1, 1, 1);
        top2.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        bg.localPosition = new Vector3(0, 0, 0);
        top.localPosition = new Vector3(0, 0.45f, 0);
        top2.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        top.localRotation = Quaternion.Euler(Vector3.zero);
        top2.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(top.gameObject);
        bgGoList.Add(top2.gameObject);
    }

    /// <summary>
    /// The only builder that checks haveBg first, so a second call adds nothing.
    /// </summary>
    private void SetAchievBackground()
    {
        if (haveBg)
        {
            return;
        }
        if (bgGoList == null)
        {
            bgGoList = new List<GameObject>();
        }
        SoundsController.instance.PlaySound(AudioTypes.NEW_OBJECT_FIND, false);
        haveBg = true;

        bg = Instantiate(Singleton<ItemsController>.Instance.specialCollection).transform;
        Transform top = Instantiate(Singleton<ItemsController>.Instance.specialCollectionTop).transform;
        Transform top2 = Instantiate(Singleton<ItemsController>.Instance.specialCollectionTopText).transform;
        bg.SetParent(SpriteRenderer.transform);
        top.SetParent(bg.transform);
        top2.SetParent(top);
        bg.localScale = Vector3.zero;
        top.localScale = new Vector3(1, 1, 1);
        top2.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        bg.localPosition = new Vector3(0, 0, 0);
        top.localPosition = new Vector3(0, 0.45f, 0);
        top2.localPosition = new Vector3(0.012f, -0.019f, 0);

        bg.localRotation = Quaternion.Euler(Vector3.zero);
        top.localRotation = Quaternion.Euler(Vector3.zero);
        top2.localRotation = Quaternion.Euler(Vector3.zero);

        bgGoList.Add(bg.gameObject);
        bgGoList.Add(top.gameObject);
        bgGoList.Add(top2.gameObject);
    }

    /// <summary>
    /// Starts every item sealed: frozen physics and a hidden pickup trigger. It also fixes the sort
    /// order and, when there is a BoxCollider2D, the collider size and continuous collision
    /// detection. Without a collider it returns before the Rigidbody2D settings.
    /// </summary>
    private void Awake()
    {
        IsContainded = true;
        SpriteRenderer.sortingOrder = 27;
        var col = GetComponent<BoxCollider2D>();
        if (col == null)
        {
            return;
        }
        col.size = new Vector2(0.5f, 0.1f);
        RigidBody.collisionDetectionMode = CollisionDetectionMode2D.Continuous;
        if (!RigidBody.isKinematic)
        {
            RigidBody.isKinematic = true;
            RigidBody.isKinematic = false;
        }
    }

    /// <summary>
    /// The event is reached through the type name, so it outlives this object; removing the handler
    /// stops calls into a destroyed item.
    /// </summary>
    private void OnDestroy()
    {
        if (UnlimEnergyDepend)
        {
            EnergyController.OnUnlimEnergyChange -= OnUnlimEnergyChange;
        }
    }

    private void OnDisable()
    {

    }

    [Obsolete]
    IEnumerator DisappearCoroutine()
    {
        state = ItemState.IsDisapperaring;
        float scale = transform.localScale.x;

        while (scale != 0)
        {
            scale = Mathf.Max(0, scale - 0.05f);
            transform.localScale = new Vector3(scale, scale, 1);
            yield return null;
        }

        state = ItemState.Disappeared;
    }

    public void SetState(ItemState state)
    {
        this.state = state;
    }

    /// <summary>
    /// Runs a whole pickup. It marks the item as flying, picks a background and grows it, attaches
    /// an ItemBehaviourAnimationTrigger linked to this item, and waits for the pickup animation. It
    /// then flies special items to their HUD target, checked in the order gold, crystal, roll ball,
    /// portal, key, and finishes in PostFlyOut.
    /// </summary>
    IEnumerator FlyOutCoroutine(Vector2 start, Vector2 end, float cbhValue, CrystalController crystals = null, bool questItem = false)
    {

        state = ItemState.IsFlyingToBag;
        // Kept only for the flight; PostFlyOut sets it back to zero.
        bagBarValue = cbhValue;

        CheckAndSetBackGround();

        if (haveBg && bg != null)
        {
            this.StartCoroutine(BGScaleChangeCoroutine(Vector3.zero, new Vector3(1f, 1f, 1f)));
        }



        if (this is KeyBehaviour || isCrystalItem || isRollBallItem || isGoldItem)
        {
            SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        }


        // Each pickup adds a new trigger component to the sprite object; none is removed here.
        SpriteRenderer.gameObject.AddComponent<ItemBehaviourAnimationTrigger>().itemBehaviour = this;


        yield return StartCoroutine(UniversalFlyCoroutine());


        if (isGoldItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<MoneyController>.Instance.FlyGoldTarget, new Vector3(0.05f, -0.25f)));
        }
        else if (isCrystalItem)
        {
            yield return StartCoroutine(FlyToQuestStickerCoroutine(Singleton<CrystalController>.Instance.FlyCrystalTarget, new Vector3(0.05f, -0.25f)));
        }
        else if (isRollBallItem)
        {
            RollController.instance.sticker.gameObject.SetActive(true);
            yield return StartCoroutine(FlyToQuestStickerCoroutine(RollController.instance.sticker.transform, new Vector3(0.05f, -0.2f)));
        }
        else if (isPortalItem)
        {
            yield return StartCoroutine(FlyToPortalStickerCoroutine());
        }
        else if (this is KeyBehaviour)
        {
            yield return StartCoroutine(FlyToKeyStickerCoroutine());
        }

        PostFlyOut(cbhValue, crystals, questItem);
    }


    /// <summary>
    /// Flies the item to the portal sticker at 8 units per second. The duration is recalculated
    /// every frame from the current distance to the sticker, so a moving sticker changes the speed;
    /// a distance of 4 gives 0.5 s. The item scale moves from the sticker's own scale to a third of
    /// it.
    /// </summary>
    IEnumerator FlyToPortalStickerCoroutine()
    {
        if (isPortalItem)
        {
            PortalController.instance.EnableSticker();
        }
        SoundsController.instance.PlaySoundSecondary(AudioTypes.NEW_OBJECT_FLY);
        animBlock = true;
        GameObject go = PortalController.instance.sticker.gameObject;
        var end = go.transform;
        var start = transform.position;
        var startScale = go.transform.localScale;
     
        var endScale = go.transform.localScale / 3f;

        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0;
        // This first value is replaced inside the loop before it is used.
        float t = Vector3.Distance(start, end.position) / 8f;
        while (time < 1f)
        {
            t = Vector3.Distance(start, end.position) / 8f;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, end.position + offsetFly, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            yield return null;
        }
    }

    /// <summary>
    /// Same flight and scaling as the portal version, aimed at the key sticker, which is then asked
    /// to show the key.
    /// </summary>
    protected IEnumerator FlyToKeyStickerCoroutine()
    {
        animBlock = true;
        GameObject go = Singleton<InventoryItemsController>.Instance.keySticker.gameObject;
        var end = go.transform;
        var start = transform.position;
        var startScale = go.transform.localScale;
        var endScale = go.transform.localScale / 3f;

        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0;
        float t = Vector3.Distance(start, end.position) / 8f;
        while (time < 1f)
        {
            t = Vector3.Distance(start, end.position) / 8f;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, end.position + offsetFly, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            yield return null;
        }
        
        Singleton<InventoryItemsController>.Instance.keySticker.TryShowKey();
    }

   /// <summary>
   /// A Vector2 converted to Vector3 with z 0; every item shares it for the portal and key flights.
   /// </summary>
   static Vector3 offsetFly = new Vector2(0, -0.25f);

    /// <summary>
    /// Flies to a caller-given target plus offset at 6 units per second and shrinks the item to a
    /// fifth of its own scale; a distance of 3 takes 0.5 s. The break ends the loop on arrival
    /// without one more frame.
    /// </summary>
    IEnumerator FlyToQuestStickerCoroutine(Transform target, Vector3 offset)
    {
        animBlock = true;
        var start = transform.position;
        Vector3 startScale = transform.localScale;
        var endScale = transform.localScale / 5;

        SpriteRenderer.sortingLayerName = "UI";
        SpriteRenderer.sortingOrder = 40;
        float time = 0;
        float t = Vector3.Distance(start, target.position) / 6f;
        while (time < 1f)
        {
            t = Vector3.Distance(start, target.position) / 6f;
            time += Time.deltaTime / t;
            transform.position = Vector3.Lerp(start, target.position + offset, time);
            transform.localScale = Vector3.Lerp(startScale, endScale, time);
            if (time >= 1f)
            {
                break;
            }
            yield return null;
        }
    }

    //at the center of the bag
    public void OnCenterFlyAnimation()
    {
        wasCenterAnimation = true;
    }

    const int FLYOUT_FRAME_COUNT = 225;
    const float FLYOUT_TIME = 0.5f;
    float bagBarValue;

    bool wasCenterAnimation;

    bool animBlock;

    /// <summary>
    /// Resets the transform, plays GetItemAnim and polls once per frame. When the centre flag
    /// arrives, the background shrinks back, and portal, key, crystal, gold and ball items stop the
    /// clip there so their sticker flight can begin. Other items play the clip to the end, after
    /// which their sprite object is turned off.
    /// </summary>
    IEnumerator UniversalFlyCoroutine()
    {
        animBlock = true;


        this.transform.localScale = new Vector3(1, 1, 1);
        this.transform.localRotation = Quaternion.Euler(0, 0, 0);

        if (Animation == null)
        {
            Animation = SpriteRenderer.GetComponent<Animation>();
        }

        Animation.Play("GetItemAnim");

        // The do-while checks the flag before the first isPlaying test and yields on every pass,
        // so the clip has one frame to start.
        do
        {
            if (wasCenterAnimation)
            {
                wasCenterAnimation = false;
                if (haveBg && bg != null)
                {
                    this.StartCoroutine(BGScaleChangeCoroutine(new Vector3(1f, 1f, 1f), Vector3.zero));
                }

                if (isPortalItem || this is KeyBehaviour || isCrystalItem || isGoldItem || isRollBallItem)
                {
                    Animation.Stop();
                    break;
                }
            }
            yield return null;
        } while (Animation.isPlaying);

        if (!isPortalItem && !(this is KeyBehaviour) && !isGoldItem && !isCrystalItem && !isRollBallItem)
        {
            Animation.gameObject.SetActive(false);
        }

        yield break;
    }

    /// <summary>
    /// Finishes a pickup; the first matching branch returns. Crystal, gold and ball items credit
    /// their reward, mark the record deletable, leave ItemsController.Items and are destroyed.
    /// Useable items are bought, portal parts are collected and keys are simply destroyed. Ordinary
    /// items end up InBag, with their record marked deletable and an achievement check raised.
    /// </summary>
    void PostFlyOut(float cbhValue, CrystalController crystals, bool questItem)
    {
        PickupTrigger.GetComponent<ItemPickupTrigger>().SetValue(false);

        if (isCrystalItem)
        {
            Singleton<CrystalController>.Instance.AddCrystals(Count);
            bagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            Destroy(gameObject);
            return;
        }

        if (isGoldItem)
        {
            Singleton<MoneyController>.Instance.AddMoney(Count);
            bagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            Destroy(gameObject);
            return;
        }

        if (isRollBallItem)
        {
            RollController.instance.OnGetBall();
            bagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<LightController>.Instance.StopLookOnItem(this);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Destroy(gameObject);
            return;
        }


        // Portal items skip StopLookOnItem, which the crystal, gold and ball branches do.
        if (isPortalItem)
        {
            PortalController.instance.CollectPart(this);
            bagBarValue = 0;
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Singleton<ItemsController>.Instance.Items.Remove(this);
            Destroy(gameObject);
            return;
        }

        if (IsUseableItem)
        {
            bagBarValue = 0;
            (useableItem as IBuyAble).OnBuy(true);
            Singleton<ItemsController>.Instance.useableItemsBehaviour.Remove(this);
            Singleton<DBController>.Instance.AddToDeletableList(dbData);
            Destroy(gameObject);
            return;
        }

        if (this is KeyBehaviour)
        {
            Destroy(gameObject);
            return;
        }

        if (crystals != null)
        {
            // Destroy takes effect after the current frame, so the state change and deletion
            // marking below still run for this object.
            crystals.AddCrystals(1);
            Destroy(gameObject);
        }
        else if (!questItem)
        {
            // The bag is refreshed before the object is hidden; quest items stay active.
            Singleton<BagController>.Instance.UpdateBag();
            gameObject.SetActive(false);
        }

       

        state = ItemState.InBag;
        Singleton<DBController>.Instance.AddToDeletableList(dbData);

        if (this is KeyBehaviour)
        {
            Destroy(gameObject);
            return;
        }

        if (AchievmentGroup != null)
        {
            RaiseCheckAchievment();
        }

        bagBarValue = 0;
    }

    /// <summary>
    /// Scale peaks at 1 at the halfway point and falls off on both sides. For a total distance of 4
    /// (half 2), d=4 gives 0.5, d=3 gives 2/3, d=2 gives 1, d=1 gives 0.5 and d=0 gives 0. It stops
    /// once the state leaves IsFlyingToBag.
    /// </summary>
    IEnumerator FlyOutScaleCoroutine(Vector3 start, Vector3 end)
    {
        float distance = (start - end).magnitude;
        float halfDistance = distance * 0.5f;

        while (state == ItemState.IsFlyingToBag)
        {
            float d = (this.transform.position - end).magnitude;
            float scale = 0;
            if (d < halfDistance)
            {
                scale = d / halfDistance;
            }
            else
            {
                scale = halfDistance / d;
            }
            this.transform.localScale = new Vector3(scale, scale, scale);
            yield return null;
        }
    }

    const float TOGOLD_FLYUP_TIME = 0.15f;
    const float TOGOLD_SCALE_TIME = 0.15f;
    public Animation Animation;

    bool sellAnim = false;

    static Action<GameObject> abz;
    /// <summary>
    /// Sale animation starting at the dog. The item rises at a speed that would reach end+0.3 in
    /// 0.15 s but stops at end+0.1, falls at half speed to end, then rises at half speed to
    /// end+0.1. It then shows the price label, waits 0.5 s, pays out and destroys itself.
    /// </summary>
    IEnumerator ToGoldCoroutine()
    {
        state = ItemState.IsSelling;
        var start = DogBehaviour.instance.transform.position;
        
        Vector3 end = start + Vector3.up / 2;

        if (SoundsController.instance != null)
        {
            SoundsController.instance.PlaySoundUI(AudioTypes.GOLD_GET, 0f);
        }
        
        if (SpriteRenderer != null)
        {
            SpriteRenderer.gameObject.SetActive(true);
            SpriteRenderer.color = Color.white;
            SpriteRenderer.transform.localPosition = Vector3.zero;
            SpriteRenderer.transform.localScale = Vector3.one;
            SpriteRenderer.sortingLayerName = "Player";
            SpriteRenderer.sortingOrder = -1;
        }
        else
        {
            // Logged rather than thrown, so the coroutine keeps going.
            Debug.LogException(new NullReferenceException("ToGoldCoroutine null sprite " + gameObject));
        }
        transform.localScale = new Vector3(0.6f, 0.6f, 0.6f);
        transform.rotation = Quaternion.identity;
        transform.position = start;

        float bounceEndY = end.y + 0.3f;
        // With end half a unit above start, bounceEndY is start+0.8 and speed is about 5.33
        // units/s, so the first 0.6 rise takes about 0.11 s.
        float speed = (bounceEndY - start.y) / TOGOLD_FLYUP_TIME;
        float startTime = Time.time;
        float startY = transform.position.y;

        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + speed * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;
        while (transform.position.y > end.y)
        {
            transform.position = new Vector2(transform.position.x, startY - speed / 2f * (Time.time - startTime));
            yield return null;
        }

        startTime = Time.time;
        startY = transform.position.y;
        while (transform.position.y < end.y + 0.1f)
        {
            transform.position = new Vector2(transform.position.x, startY + speed / 2f * (Time.time - startTime));
            yield return null;
        }
        int cost = Singleton<MapController>.Instance.GetCostForItem(this);

        if (SellAnimationCost != null)
        {
            SellAnimationCost.SetActive(true);
            SellAnimationCost.transform.position = this.transform.position;
            SellAnimationCost.transform.localScale = Vector3.zero;
            // A missing "Text" child or TextMesh is logged, and the label still shows without
            // updated text.
            try
            {
                SellAnimationCost.transform.Search("Text").gameObject.GetComponent<TextMesh>().text = ((int)(cost * Singleton<BuffController>.Instance.GetSellItemGoldModify())).ToString();
            }
            catch (Exception)
            {
                Debug.LogException(new NullReferenceException("Text Component null sprite " + gameObject));
            }
        }
        else
        {
            Debug.LogException(new NullReferenceException("SellAnimationCost null sprite " + gameObject));
        }

        float scaleSpeed = 7;

        startTime = Time.time;
        // Without a cost label the loop is skipped; the label grows at 7 per second, reaching 1.5
        // after about 0.21 s while the sprite shrinks twice as fast to zero.
        while (SellAnimationCost != null && SellAnimationCost.transform.localScale.x < 1.5)
        {
            float calcScale = scaleSpeed * (Time.time - startTime);
            float revScale = 1.5f - scaleSpeed * 2 * (Time.time - startTime);
            if (revScale <= 0)
            {
                revScale = 0;
            }
            SpriteRenderer.transform.localScale = new Vector3(revScale, revScale, revScale);
            SellAnimationCost.transform.localScale = new Vector3(calcScale, calcScale, calcScale);
            yield return null;
        }

        yield return new WaitForSeconds(0.5f);

        if (SellAnimationCost != null)
        {
            SellAnimationCost.SetActive(false);
        }
        // The int cast truncates, so a cost of 10 with a 1.25 modifier pays 12, the same figure as
        // the label.
        Singleton<MoneyController>.Instance.AddMoneyWithoutSound((int)(cost * Singleton<BuffController>.Instance.GetSellItemGoldModify()));

        Destroy(gameObject);
    }

    public void OnSellEnd()
    {
        sellAnim = false;
    }

    /// <summary>
    /// Marks the item Free and bobs the sprite ±0.02 around its starting local position, following
    /// sin(5t) with a period of about 1.26 s. It updates every 0.1 s and runs until
    /// StopAllCoroutines is called.
    /// </summary>
    IEnumerator WaitForPickupCoroutine()
    {
        state = ItemState.Free;
        transform.localScale = Vector3.one;
        transform.localRotation = Quaternion.identity;
        Vector3 defaultPosition = SpriteRenderer.transform.localPosition;
        Vector3 currentPosition = SpriteRenderer.transform.localPosition;

        while (true)
        {
            float delta = Mathf.Sin(Time.time * 5) * 0.02f;
            currentPosition.y = defaultPosition.y + delta;
            SpriteRenderer.transform.localPosition = currentPosition;
            yield return new WaitForSeconds(0.1f);
        }
    }


    /// <summary>
    /// A short hop from the zeroed sprite position: up 0.2 over 0.15 s at about 1.33 units/s, then
    /// back down, then a snap to the start position before the bob resumes.
    /// </summary>
    IEnumerator NoSpaceInBagCoroutine()
    {
        transform.localScale = Vector3.one;
        SpriteRenderer.transform.localPosition = Vector3.zero;
        float startTime = Time.time;
        float speed = NOSPACE_UP_DELTA / (NOSPACE_JUMP_TIME / 2);
        float endTime = startTime + NOSPACE_JUMP_TIME / 2;
        Vector3 position = SpriteRenderer.transform.localPosition;
        while (Time.time < endTime)
        {
            Vector3 pos = position;
            pos.y += speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }
        startTime = Time.time;
        endTime = startTime + NOSPACE_JUMP_TIME / 2;
        Vector3 position2 = SpriteRenderer.transform.localPosition;
        while (Time.time < endTime)
        {
            Vector3 pos = position2;
            pos.y -= speed * (Time.time - startTime);
            SpriteRenderer.transform.localPosition = pos;
            yield return null;
        }
        SpriteRenderer.transform.localPosition = position;
        StartCoroutine(WaitForPickupCoroutine());
    }

    private float NOSPACE_JUMP_TIME = 0.3f;
    private float NOSPACE_UP_DELTA = 0.2f;
    /// <summary>
    /// StopAllCoroutines ends any bobbing or flight before the hop starts.
    /// </summary>
    public void NoSpaceInBag()
    {
        SoundsController.instance.PlaySoundSecondary(AudioTypes.FULL_BAG);
        StatsController.instance.ShowBag();
        StopAllCoroutines();
        StartCoroutine(NoSpaceInBagCoroutine());
    }

    public void WaitForPickup()
    {
        StopAllCoroutines();
        StartCoroutine(WaitForPickupCoroutine());
    }

    public void Disappear()
    {
        StopAllCoroutines();
        // Only the state changes; the object stays active and visible.
        state = ItemState.Disappeared;
    }

    /// <summary>
    /// The object must be active before StartCoroutine, because Unity cannot start coroutines on an
    /// inactive GameObject. Setting IsContainded freezes physics and hides the trigger for the
    /// flight.
    /// </summary>
    public void PickupAsItem(Vector2 start, Vector2 end, BagController bag, float bagBarValue)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, bagBarValue));
    }

    /// <summary>
    /// Passing crystals makes PostFlyOut add one crystal and destroy the item.
    /// </summary>
    public void PickupAsCrystal(Vector2 start, Vector2 end, CrystalController crystals)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0, crystals));
    }

    /// <summary>
    /// Fly on sticker
    /// </summary>
    /// <param name="start"></param>
    /// <param name="end"></param>
    public void PickupAsQuest(Vector2 start, Vector2 end)
    {
        gameObject.SetActive(true);
        IsContainded = true;
        StopAllCoroutines();
        StartCoroutine(FlyOutCoroutine(start, end, 0, null, false));
    }

    /// <summary>
    /// Returns the sale routine without starting it; the caller must run it.
    /// </summary>
    public IEnumerator ToGoldAsCoroutine()
    {
        gameObject.SetActive(true);
        StopAllCoroutines();
        return ToGoldCoroutine();
    }

    //return true if player flew out
    public bool PickupAndDisableTrigger()
    {
        var ipt = PickupTrigger.GetComponent<ItemPickupTrigger>();
        PickupTrigger.SetActive(false);
        if (ipt != null)
        {
            return ipt.OnTriggerBool();
        }
        else
        {
            return false;
        }
    }


    /// <summary>
    /// Deactivates the background objects rather than destroying them, so they stay attached to the
    /// sprite.
    /// </summary>
    public void DisableBg()
    {
        if (haveBg)
        {
            haveBg = false;
            bgGoList.ForEach((GameObject o) => { o.SetActive(false); });
        }
    }

    public int GetCount()
    {
        return Count;
    }

    public void HideByVisible()
    {
        ShowedByLight = false;
        HideUniversal();
    }

    public void ShowByVisible()
    {
        ShowedByLight = true;
        ShowUniversal();
    }

    /// <summary>
    /// b is true when unlimited energy is on, and ShowedByEnergy is set to its opposite. The early
    /// return skips calls that would not change the flag; for example, with ShowedByEnergy true,
    /// b=false returns, while b=true hides the item.
    /// </summary>
    void OnUnlimEnergyChange(bool b)
    {
        if (ShowedByEnergy != b)
        {
            return;
        }
        ShowedByEnergy = !b;
        if (ShowedByEnergy)
        {
            ShowUniversal();
        }
        else
        {
            HideUniversal();
        }
    }

    /// <summary>
    /// Returns if the item is already hidden or has no Animation. Force zeroes the sprite scale
    /// immediately, and the hide clip is added from ItemsController the first time it is needed.
    /// </summary>
    void HideUniversal(bool force = false)
    {
        if (!Showed)
        {
            return;
        }
        if (Animation == null)
        {
            return;
        }

        if (force)
        {
            Showed = false;
            SpriteRenderer.transform.localScale = Vector3.zero;
        }

        if (Animation["HideByLight"] == null)
        {
            Animation.AddClip(Singleton<ItemsController>.Instance.hideByLightAnim, "HideByLight");
        }

        Animation.clip = Animation["HideByLight"].clip;
        Animation.Play();
        Showed = false;
    }

    /// <summary>
    /// Shows the item only when both ShowedByLight and ShowedByEnergy are true. Without an
    /// Animation it only tells LightController to stop watching the item, and the show clip is
    /// added on first use.
    /// </summary>
    void ShowUniversal()
    {
        if (Showed)
        {
            return;
        }
        if (!ShowedByLight || !ShowedByEnergy)
        {
            return;
        }
        if (Animation == null)
        {
            Singleton<LightController>.Instance.StopLookOnItem(this);
            return;
        }
        if (Animation["ShowByLight"] == null)
        {
            Animation.AddClip(Singleton<ItemsController>.Instance.showByLightAnim, "ShowByLight");
        }
        Animation.clip = Animation["ShowByLight"].clip;
        Animation.Play();
        Showed = true;
    }

    /// <summary>
    /// Whether the last clip played was the show clip; HideUniversal and ShowUniversal use it to
    /// skip repeat calls.
    /// </summary>
    public bool Showed = true;
    public bool ShowedByLight = true;
    public bool ShowedByEnergy = true;
}
