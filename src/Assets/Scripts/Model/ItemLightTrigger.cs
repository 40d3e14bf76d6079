using UnityEngine;

namespace Assets.Scripts.Model
{
    /// <summary>
    /// Put on an item's sprite when the item starts: a buried item is handed to LightController,
    /// which shows it while it lies inside a light and hides it outside.
    /// </summary>
    public class ItemLightTrigger : MonoBehaviour
    {
        void Start()
        {
            ItemBehaviour item = GetComponentInParent<ItemBehaviour>();
            if (item.state == ItemBehaviour.ItemState.Underground)
            {
                Singleton<LightController>.Instance.StartLookOnItem(item);
            }
        }
    }
}
