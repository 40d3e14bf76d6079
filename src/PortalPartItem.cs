/*
 * Portal parts are items that add nothing to ItemBehaviour's behaviour.
 */
using UnityEngine;

public class PortalPartItem : ItemBehaviour
{

}
