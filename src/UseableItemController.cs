using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds useable item prefabs by GUID and keeps the beacons the dog has set on the map; saves those
/// beacons as DBDataUseableItem rows and sets them again on load.
/// </summary>
public class UseableItemController : Singleton<UseableItemController>
{
    private readonly List<BeaconBehaviour> beacons = new List<BeaconBehaviour>();
    private readonly Dictionary<BeaconBehaviour, DBDataUseableItem> beaconsData = new Dictionary<BeaconBehaviour, DBDataUseableItem>();

    public UseableItemController()
    {
        Instance = this;
    }

    public GameObject GetItem(string guid)
    {
        return Singleton<InventoryItemsController>.Instance.GetItemPrefab(guid).gameObject;
    }

    /// <summary> The live list: beacons add and remove themselves. </summary>
    public List<BeaconBehaviour> GetBeaconsList()
    {
        return beacons;
    }

    public void LoadIfPossible()
    {
        foreach (DBDataUseableItem data in Singleton<DBController>.Instance.GetObjects<DBDataUseableItem>())
        {
            GameObject clone = Instantiate(GetItem(data.Guid), new Vector3(data.PositionX, data.PositionY), Quaternion.identity);
            clone.SetActive(true);
            BeaconBehaviour beacon = clone.GetComponent<BeaconBehaviour>();
            beacons.Add(beacon);
            beaconsData.Add(beacon, data);
        }
    }

    /// <summary> Writes each set beacon and deletes the rows of beacons taken back. </summary>
    public void Save()
    {
        foreach (KeyValuePair<BeaconBehaviour, DBDataUseableItem> pair in new List<KeyValuePair<BeaconBehaviour, DBDataUseableItem>>(beaconsData))
        {
            if (!beacons.Contains(pair.Key))
            {
                Singleton<DBController>.Instance.AddToDeletableList(pair.Value);
                beaconsData.Remove(pair.Key);
            }
        }
        foreach (BeaconBehaviour beacon in beacons)
        {
            if (!beaconsData.ContainsKey(beacon))
            {
                beaconsData.Add(beacon, new DBDataUseableItem
                {
                    Guid = beacon.ItemGUID.ToString(),
                    PositionX = beacon.transform.position.x,
                    PositionY = beacon.transform.position.y
                });
                Singleton<DBController>.Instance.AddObject<DBDataUseableItem>(beaconsData[beacon]);
            }
        }
    }
}
