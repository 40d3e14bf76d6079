/*
 * Tracks portal parts through three stages and drives the matching scene objects: spawned in the
 * field (createdParts), picked up and carried (partsInBag, as GUID strings), and placed on the
 * portal (collectedParts). Awake runs Load, which rebuilds this state from the PORTAL parameter
 * record; CollectPart, CreateNextPart, SpawnFreeItem and the placing coroutine set the save flag,
 * and Save writes the carried and placed lists back only when that flag is set. OnTrigger moves
 * carried parts onto the ground one at a time with effects and then refreshes the cloud, and a
 * fully placed portal switches to the full-portal sprite and effects.
 */
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PortalController : MonoBehaviour
{
    #region Properties

    /// <summary>
    /// Set in Awake; the cloud and the trigger in this code read portal state through it.
    /// </summary>
    public static PortalController instance;

    //all prefabs. set only in inspector
    public List<ItemBehaviour> partsPrefabs;
    //all parts on ground. set only in inspector
    public GameObject[] PartsOnGround;

    public GameObject notFullPortalPlace;
    // all parts collected
    private List<String> collectedParts;
    //all found parts
    private List<ItemBehaviour> createdParts;
    //parts showing on screen
    private List<String> partsInBag;

    public Animation animation;

    public ParticleSystem startParticles1;
    public ParticleSystem startParticles2;

    public GameObject[] fullPortalEffects;

    public PortalCloudBehaviour portalCloudBehaviour;

    #endregion

    #region DB

    /// <summary>
    /// True while the placing coroutine runs, so repeated OnTrigger calls don't start a second one.
    /// </summary>
    private bool settingOnGroundNow;

    public Animation sticker;

    Coroutine coroutine;

    public GameObject fullPortalSprite;

    public OnGroundCharacterController man;

    DBParametrData paramData;
    /// <summary>
    /// Dirty flag: Save returns at once unless something has set it since the last save.
    /// </summary>
    private bool save;

    DBDataPortal data;

    #endregion

    #region pubil methods

    //sets in pocket portal parts, should be called when met with human
    public void CollectPart(ItemBehaviour part)
    {
        save = true;
        partsInBag.Add(part.ItemGUIDString);
        createdParts.Remove(part);
    }

    //sets on ground portal part when dog digs hole and portal part is needed
    public void OnTrigger()
    {

        if (partsInBag.Any() && !settingOnGroundNow)
        {
            coroutine = StartCoroutine(SetOnGroundPartsCoroutine());
        }
        else if (AllPartsCollected())
        {
            Singleton<DonatPopup>.Instance.Show(DonatType.END_GAME);
        }
    }

    /// <summary>
    /// Starts placing without the settingOnGroundNow guard that OnTrigger applies.
    /// </summary>
    public void SetPartsForce()
    {
        StartCoroutine(SetOnGroundPartsCoroutine());
    }

    private IEnumerator SetOnGroundPartsCoroutine()
    {
        // Evaluated before the loop adds anything, so it is true only when no part has ever been
        // placed.
        bool showFirstPartComics =  !collectedParts.Any();
        settingOnGroundNow = true;

        var comicsIsShowed = false;
        // On the first placement, if the "comics_3" pref is absent, comic 2 is shown and flagged
        // as a portal-part comic. All coroutines on this object then stop, leaving the bag
        // unchanged and settingOnGroundNow true, so only SetPartsForce can start placing again.
        if (showFirstPartComics && !PlayerPrefs.HasKey("comics_3"))
        {
            comicsIsShowed = true;
            ComicsController.instance.ShowComics(2);

            UniversalComics comics = ComicsController.instance.comics as UniversalComics;
            if (comics != null)
            {
                comics.SetPortalPart = true;
            }
        }
        //for some reason comics shows before part was created and I should wait
        if (comicsIsShowed)
        {
            StopAllCoroutines();
            yield break;
        }
        // Each pass moves the oldest carried GUID from partsInBag to collectedParts and switches
        // on the ground object at the matching prefab index; the 0.2 s wait spaces out the
        // placements.
        while (partsInBag.Any())
        {
            if (IngameTutorial.instance != null)
            {
                IngameTutorial.instance.FinishPortalTutorial();
            }
            String part = partsInBag[0];
            partsInBag.RemoveAt(0);
            collectedParts.Add(part);
            PartsOnGround[partsPrefabs.FindIndex(delegate(ItemBehaviour behaviour) { return behaviour.ItemGUIDString.Equals(part); })].SetActive(true);

            SoundsController.instance.PlaySoundSecondary(AudioTypes.PORTAL_DETAIL_PLACE);
            // Animation, particles, reward sound and the happy pose start only when the animation
            // is idle, so parts placed while it plays add just the placement sound.
            if (!animation.isPlaying)
            {
                animation.Play("SetPartOfTeleportAnim");
                startParticles1.Clear(true);
                startParticles2.Clear(true);
                startParticles1.Play();
                startParticles2.Play();
                SoundsController.instance.PlaySoundUI(AudioTypes.GET_REWARD, 0f);
                man.anim.AnimationName = "Happy";
            }
            yield return new WaitForSeconds(0.2f);
            
        }
        settingOnGroundNow = false;
        sticker.gameObject.SetActive(false);
        yield return new WaitForSeconds(0.5f);
        // Compares placed plus carried parts with the number of ground slots: for example, 4 + 0
        // against 4 slots shows comic 4, unless the full portal sprite is already active.
        if ((collectedParts.Count + partsInBag.Count) == PartsOnGround.Length && !fullPortalSprite.activeInHierarchy)
        {
            ComicsController.instance.ShowComics(4);

            UniversalComics comics = ComicsController.instance.comics as UniversalComics;
            if (comics != null)
            {
                comics.SetPortalPart = true;
            }
        }
        portalCloudBehaviour.OnSetParts();
        save = true;
    }

    /// <summary>
    /// Swaps the partial portal for the full one by deactivating each partsPrefabs entry, turning
    /// on every effect and the full sprite, and hiding notFullPortalPlace; it returns early when
    /// the full sprite is already active.
    /// </summary>
    public void EnablePortalEffect()
    {
        if (fullPortalSprite.activeInHierarchy)
        {
            return;
        }
        partsPrefabs.ForEach(delegate(ItemBehaviour behaviour) { behaviour.gameObject.SetActive(false); });
        foreach (GameObject effect in fullPortalEffects)
        {
            effect.SetActive(true);
        }

        fullPortalSprite.SetActive(true);
        notFullPortalPlace.SetActive(false);
    }

    /// <summary>
    /// Instantiates the prefab whose GUID string matches and records it as a field part; Load uses
    /// this to restore saved field parts. Unlike SpawnFreeItem, it sets no position or parent.
    /// </summary>
    public void CreatePart(string guid)
    {
        GameObject part = Instantiate(partsPrefabs.FirstOrDefault((behaviour => behaviour.ItemGUIDString.Equals(guid))).gameObject);
        if (part != null)
        {
            createdParts.Add(part.GetComponent<ItemBehaviour>());
            save = true;
        }
    }

    /// <summary>
    /// Spawns the next part in prefab order: with 1 part placed and 1 carried, it spawns
    /// partsPrefabs[2]. The sum of placed and carried parts must be less than partsPrefabs.Count.
    /// </summary>
    public GameObject CreateNextPart(Vector2 pos)
    {
        save = true;
        return SpawnFreeItem(partsPrefabs[collectedParts.Count + partsInBag.Count].gameObject, pos).gameObject;
    }

    #endregion

    #region private methods

    void Awake()
    {
        #region DB
        instance = this;
        Load();
        #endregion
    }

    #region DB

    #region getting

    public void Load()
    {

        // With no saved record, a fresh one is created and data stays null, which leads into the
        // empty-state branch below.
        paramData = Singleton<DBController>.Instance.GetParamData((int)SaveParamType.PORTAL);

        if (paramData == null)
        {
            paramData = new DBParametrData((int)SaveParamType.PORTAL);
        }
        else
        {
            data = (DBDataPortal)paramData.ObjectValue;
        }

        // Empty state: all three lists start new, every ground slot is hidden, and the new data
        // object is attached to the record.
        if (data == null)
        {
            data = new DBDataPortal();
            createdParts = new List<ItemBehaviour>();
            collectedParts = new List<string>();
            partsInBag = new List<string>();
            PartsOnGround.ToList().ForEach(delegate(GameObject o) { o.SetActive(false); });
            paramData.SetObjectContinedObject(data, typeof (DBDataPortal).ToString());
        }
        else
        {
            if (data.CREATED_PARTS_PARAM_ID != null)
            {
                // CreatePart adds each part to the new list.
                createdParts = new List<ItemBehaviour>();
                data.CREATED_PARTS_PARAM_ID.ToList().ForEach(CreatePart);
            }
            else
            {
                createdParts = new List<ItemBehaviour>();
            }
            if (data.COLLECTED_PARTS_PARAM_ID != null)
            {
                collectedParts = data.COLLECTED_PARTS_PARAM_ID.ToList();
            }
            else
            {
                collectedParts = new List<string>();
            }
            if (!collectedParts.Any())
            {
                PartsOnGround.ToList().ForEach(delegate(GameObject o) { o.SetActive(false); });

            }
            else
            {
               
                // Ground slot i shows only when prefab i's GUID is among the placed parts, so the
                // order of the saved array doesn't matter.
                for (int i = 0; i < PartsOnGround.Length; i++)
                {
                    PartsOnGround[i].gameObject.SetActive(collectedParts.Contains(partsPrefabs[i].ItemGUIDString));
                }

            }

            if (data.PARTS_IN_BAG_PARAM_ID != null)
            {
                partsInBag = data.PARTS_IN_BAG_PARAM_ID.ToList();
            }
            else
            {
                partsInBag = new List<string>();
            }

            // Carried parts switch the sticker on; the placing coroutine switches it off once the
            // bag is empty.
            if (partsInBag.Any())
            {
                EnableSticker();
            }
        }
        // On load, the full portal requires an empty bag and a placed count equal to the prefab
        // count.
        if (!partsInBag.Any() && collectedParts.Count == partsPrefabs.Count)
        {
            EnablePortalEffect();
        }
    }

    #endregion

    #endregion
    /// <summary>
    /// Clones a prefab into the ItemsController field container at the given position, registers it
    /// as a field part and marks the state dirty; a null prefab only logs a warning and returns
    /// null.
    /// </summary>
    private ItemBehaviour SpawnFreeItem(GameObject prefab, Vector2 position)
    {
        if (prefab == null)
        {
            Debug.LogWarning("Prefab not found.");
            return null;
        }

        GameObject item = Instantiate(prefab);
        item.transform.position = position;
        item.transform.parent = Singleton<ItemsController>.Instance.ItemsInField;

        ItemBehaviour behaviour = item.GetComponent<ItemBehaviour>();
        behaviour.SetIsContainedFalse(true, false);
        createdParts.Add(behaviour);
        item.SetActive(true);
        save = true;

        return behaviour;
    }

    #region DB methods
    /// <summary>
    /// Copies the placed and carried GUIDs into data as arrays and stores the record through
    /// DBController.
    /// </summary>
    public void Save()
    {
        if (!save)
        {
            return;
        }
        save = false;
        if (paramData == null)
        {
            paramData = new DBParametrData((int)SaveParamType.PORTAL);
        }
        // A record without an object value resets all lists and hides every ground slot before the
        // arrays are copied, so the lists that get saved are empty.
        if (paramData.ObjectValue == null)
        {
            createdParts = new List<ItemBehaviour>();
            collectedParts = new List<string>();
            partsInBag = new List<string>();
            PartsOnGround.ToList().ForEach(delegate(GameObject o) { o.SetActive(false); });
            paramData.SetObjectContinedObject(data, typeof (DBDataPortal).ToString());
        }
        if (data == null)
        {
            data = new DBDataPortal();
     
        }
        if (collectedParts == null)
        {
            collectedParts = new List<string>();
        }
  
        if (partsInBag == null)
        {
            partsInBag = new List<string>();
        }
        data.COLLECTED_PARTS_PARAM_ID = collectedParts.ToArray();

        data.PARTS_IN_BAG_PARAM_ID = partsInBag.ToArray();
        paramData.SetObjectContinedObject(data, typeof (DBDataPortal).ToString());
        Singleton<DBController>.Instance.AddObject<DBParametrData>(paramData, false);

    }
    #endregion

    public void EnableSticker()
    {
        sticker.gameObject.SetActive(true);
        sticker.Sample();
    }

    /// <summary>
    /// True once any part has been carried or placed; the cloud uses this to leave the question
    /// state.
    /// </summary>
    public bool PartWasDigged()
    {
        return partsInBag.Any() || collectedParts.Any();
    }

    /// <summary>
    /// Counts only placed parts against the prefab count; carried parts don't count.
    /// </summary>
    public bool AllPartsCollected()
    {
        return collectedParts.Count == partsPrefabs.Count;
    }

    public bool IsHavePartsInBag()
    {
        return partsInBag.Any();
    }
   
    #endregion
}
