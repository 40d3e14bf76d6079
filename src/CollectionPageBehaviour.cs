/*
 * Fills a page of up to three collection panels and activates the matching picture; UpdatePage
 * refreshes the collected state of items on all three panels.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class CollectionPageBehaviour : MonoBehaviour
{

    public CollectionPanelBehaviour Panel1;
    public CollectionPanelBehaviour Panel2;
    public CollectionPanelBehaviour Panel3;
    public Transform pictures;

    public void SetPage(int page, params IEnumerable<AchivementItemBehaviour>[] items)
    {
        // More than three groups cannot fit the three panels, so they are rejected.
        if(items.Length > 3)
            throw new IndexOutOfRangeException();
        int iter = 0;
        foreach (var collection in items)
            GetPanel(iter++).SetPanel(collection);
        // Leftover panels get null, which SetPanel treats as empty. For example, two groups fill
        // Panel1 and Panel2 and disable Panel3's title.
        while (iter < 3)
            GetPanel(iter++).SetPanel(null);
        // Only children named after the page number are activated; the others keep their current
        // state.
        foreach (Transform transform in pictures)
        {
            var target = transform.gameObject;
            if (target.name.Equals(page.ToString()))
                target.SetActive(true);
        }
    }

    public void UpdatePage(ICollection<Guid> guids)
    {
        Panel1.UpdateItemsState(guids);
        Panel2.UpdateItemsState(guids);
        Panel3.UpdateItemsState(guids);
    }

    private CollectionPanelBehaviour GetPanel(int iter)
    {
        switch (iter)
        {
            case 0:
                return Panel1;
            case 1:
                return Panel2;
            case 2:
                return Panel3;
        }
        return null;
    }
}
