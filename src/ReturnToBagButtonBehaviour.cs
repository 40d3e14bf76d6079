/*
 * Button that plays show and hide clips and, when clicked, asks the parent's IReturableToBag
 * component to return to the bag.
 */
using UnityEngine;

public class ReturnToBagButtonBehaviour : MonoBehaviour
{
    IReturableToBag _returnableObject;

    public Animation buttonAnim;
    IReturableToBag returnableObject
    {
        // Looks up the parent's component on first access and keeps it; a missing component is
        // looked up again on each access.
        get { return _returnableObject = _returnableObject ?? transform.parent.GetComponent<IReturableToBag>(); }
    }

    public void Show()
    {
        buttonAnim.Play("ShowBeaconAnim");
    }

    public void Hide()
    {
        buttonAnim.Play("HideBeaconAnim");
    }

    public void OnMouseDown()
    {
        Debug.LogError("MOUSE DOWN");
        if (returnableObject != null)
        {
            // Clicking does nothing if the parent has no IReturableToBag component.
            returnableObject.ReturnToBag();
        }
    }
}
