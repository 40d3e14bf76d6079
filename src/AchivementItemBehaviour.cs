/*
 * Reports an achievement item as collected when its check event fires, and saves its state and 2D
 * position to the database.
 */
using System;
using UnityEngine;

public class AchivementItemBehaviour : ItemBehaviour
{
    public AchivementItemBehaviour()
    {
        // The handler is attached per instance in the constructor, so each item reports its own
        // GUID to the collection controller.
        CheckAchievment += AchivementItemBehaviour_CheckAchievment;
    }

    public override bool IsSimple
    {
        get
        {
            return false;
        }
    }

    private void AchivementItemBehaviour_CheckAchievment(object sender, EventArgs e)
    {
        Singleton<CollectionController>.Instance.ItemCollect(this.ItemGUID, true);
    }

    public override void Save()
    {
        // The record is built once with the GUID and the achievement type. Later saves reuse it
        // and only refresh the state and the x and y position.
        if (dbData == null)
        {
            dbData = new DBDateItem();
            dbData.Guid = this.ItemGUIDString;
            dbData.ItemType = ItemsTypes.ACHIEVEMENT;
        }

        dbData.State = state;
        dbData.PositionX = transform.position.x;
        dbData.PositionY = transform.position.y;

        Singleton<DBController>.Instance.AddObject<DBDateItem>(dbData);
    }

    [System.Obsolete]
    public Sprite GetIcon()
    {
        return transform.GetChild(0).GetComponent<SpriteRenderer>().sprite;
    }
}
