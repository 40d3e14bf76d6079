/*
 * Builds one collection panel by cloning ItemSample for each achievement item, keyed by GUID, and
 * titles it with the group's name and crystal reward. UpdateItemsState marks each slot collected
 * when its GUID is in the given set. PassCollection clears all slots and takes the collection's
 * reward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class CollectionPanelBehaviour : MonoBehaviour
{
    public CollectionPanelTitleBerhaviour Title;
    public CollectionItemBehaviour ItemSample;
    public HorizontalLayoutGroup HLG;
    public RewardPanel rewardPanel;
    public Collection collection;

    /// <summary>
    /// Sorted by GUID, so updates walk the slots in GUID order rather than layout order; a
    /// duplicate GUID makes Add throw.
    /// </summary>
    private SortedDictionary<Guid, CollectionItemBehaviour> items;

    public CollectionPanelBehaviour()
    {
        items = new SortedDictionary<Guid, CollectionItemBehaviour>();
    }

    public void SetPanel(IEnumerable<AchivementItemBehaviour> items)
    {
        if (items == null)
        {
            DisablePanel();
            return;
        }
        int iter = 0;
        Collection col = null;
        foreach (var item in items)
        {
            iter++;
            var obj = Instantiate(ItemSample.gameObject);
            var beh = obj.GetComponent<CollectionItemBehaviour>();
            beh.SetItem(item.SpriteRenderer.sprite, item.ItemGUID);
            col = item.AchievmentGroup;
            obj.SetActive(true);
            beh.transform.SetParent(HLG.transform, false);
            this.items.Add(beh.Guid, beh);
        }
        // An empty sequence disables the title just as a null one does.
        if (iter == 0)
        {
            DisablePanel();
        }
        // col holds the group of the last item, so the title and reward come from that item's
        // collection.
        if (col)
        {
            rewardPanel.Init(col.crystalReward);
            Title.SetTile(col.Name);
        }
    }

    public void UpdateItemsState(ICollection<Guid> items)
    {
        foreach (var pair in this.items)
        {
            pair.Value.Collected = items.Contains(pair.Key);
        }
    }

    void CheckHasAllItems()
    {
        var itemsList = items.Values.ToList();
        var hasAll = itemsList.All(i => i.Collected);
        rewardPanel.gameObject.SetActive(hasAll);
        if (hasAll)
        {
            itemsList.ForEach(i => i.Light.SetActive(true));
        }
    }

    void DisablePanel()
    {
        Title.Disable();
    }

    public void PassCollection()
    {
        items.Values.ToList().ForEach(c => c.Collected = false);
        collection.TakeReward();
    }
}
