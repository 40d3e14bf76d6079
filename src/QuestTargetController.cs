/*
 * Displays one quest target: an item sprite looked up by GUID, a count text, and a switch between
 * a completed mark and the count background.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestTargetController : MonoBehaviour
{
    public Text Text;
    public GameObject CountBg;
    public Image Image;
    public GameObject Completed;

	// Use this for initialization
	void Start()
    {
	    // Throws in Start when Text or Image is unassigned.
	    if (Text == null)
	    {
	        throw new global::System.NullReferenceException("Text");
	    }
        if (Image == null)
        {
            throw new global::System.NullReferenceException("Image");
        }
	}
	
    public void SetSprite(System.Guid type)
    {
        Image.sprite = Singleton<ItemsController>.Instance.SearchByGUID(type).GetComponent<ItemBehaviour>().SpriteRenderer.sprite;
        var aspectComponent = Image.GetComponent<AspectRatioFitter>();
        if (aspectComponent != null)
        {
            // Keeps the image proportional to the sprite: a sprite twice as wide as it is tall
            // gives an aspect ratio of 2.
            aspectComponent.aspectRatio = Image.sprite.bounds.size.x/Image.sprite.bounds.size.y;
        }
    }

    public void SetText(string str)
    {
        Text.text = str;
    }

    public void SetToCompleted()
    {
        Completed.SetActive(true);
        CountBg.SetActive(false);
    }

    public void SetToUncompleted()
    {
        Completed.SetActive(false);
        CountBg.SetActive(true);
    }

}
