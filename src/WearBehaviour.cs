using System;

/// <summary>
/// A piece of wear for the dog: the skeleton slots and attachments it sets, where it moves on
/// death, jetpack and revive, the slots it hides, and the buff it gives while worn.
/// </summary>
public class WearBehaviour : AbstractItem
{
    [Serializable]
    public class SlotEntry
    {
        public string slot;
        public string backSlot;
    }

    public BuffType buff;
    public SlotEntry slot;
    public bool overrideSlot;
    public string overridedSlot;
    public string attach;
    public string defaultSlotAttach;
    public bool haveBackSprite;
    public string backAttach;
    public string[] disableIfUsing = new string[0];
    public bool disableEars;
    public bool disableOnDig;
    public bool enableOnDeath;
    public string deathAttachSlot;
    public bool enableOnJetpack;
    public string jetAttachSlot;
    public bool enableOnRevive;
    public string reviveSlot;

    /// <summary>
    /// Won wear is bought and put on at once.
    /// </summary>
    public override void OnGetByRoll(int count, bool fromRoll = false, UnityEngine.Vector2 position = default(UnityEngine.Vector2))
    {
        Singleton<WearController>.Instance.SetWearAsBoughtAndPutOn(this);
    }
}
