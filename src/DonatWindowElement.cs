/*
 * Shop list entry that fills its icon, currency sprite, localized name and description from an
 * item each time it is enabled, and buys the item through the inventory controller. Buying plays
 * the buy animation, then shows an alert for a full inventory or missing money, or plays the buy
 * sound on success. The price label comes from a billing product, which also activates the entry.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

public class DonatWindowElement : MonoBehaviour
{
    public AbstractItem item;
    public Image icon;
    public Image currency;
    public AspectRatioFitter icon_fitter;
    public AspectRatioFitter currency_fitter;
    public Animator animator;
    public Text lbl_name;
    public Text lbl_price;
    public Text lbl_descr;
    public Button elementButtonOpened;
    public float heightInCloseState;
    public float heightInOpenedState;
    public LayoutElement layoutElement;
    public UnlimEnergyBehaviour customUnlimEnergy;
    bool opened = false;
    public Sprite crystallSprite, readSprite;
    bool wasSounded;
    public float soundYPos;   
    float lastPos;
    public List<GameObject> hideObjects;
    bool hided;

    /// <summary>
    /// A null item leaves the view untouched, and an entry with customUnlimEnergy set skips filling
    /// altogether.
    /// </summary>
    public void Init(AbstractItem item)
    {
        this.item = item;

        if (item == null)
            return;

        if(customUnlimEnergy == null)
        {
            var buy = item.GetBuyAbleParams();
            icon.sprite = item.GetIcon();
            // Aspect ratio comes from the sprite bounds; e.g. 2 by 1 gives 2.
            icon_fitter.aspectRatio = icon.sprite.bounds.size.x / icon.sprite.bounds.size.y;

            if (buy.Currency == BuyAbleItem.CurrencyType.Crystal)
            {
                currency.sprite = crystallSprite;
                currency_fitter.aspectRatio = currency.sprite.bounds.size.x / currency.sprite.bounds.size.y;
            }
            else if(buy.Currency == BuyAbleItem.CurrencyType.Real)
            {
            }

            lbl_name.text = SmartLocalization.LanguageManager.Instance.GetTextValue(item.Name);
            // The localized description is a format string whose first placeholder gets the item's
            // money amount (a crystal pack's; other goods have none).
            lbl_descr.text = string.Format(SmartLocalization.LanguageManager.Instance.GetTextValue(buy.description), item is CrystalsAsGoods ? (item as CrystalsAsGoods).money : 0);
        }
    }

    private void OnEnable()
    {
        Init(item);
    }

    public void Buy()
    {
        // The animation plays before the purchase attempt, so it runs even when buying fails.
        animator.Play(opened ? "BuyOpen" : "BuyClose", 0, 0);

        try
        {
            Singleton<InventoryItemsController>.Instance.BuyItem(item);
        }
        catch (NotEnoughEmptySlotsException)
        {
            InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotSlot();
            return;
        }
        catch (NotEnoughMoneyException)
        {
            // Anything not paid in gold gets the crystal alert.
            if (item.GetBuyAbleParams().Currency == BuyAbleItem.CurrencyType.Gold)
                InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotGold(item);
            else
                InterfaceController.instance.UniversalAlertWindow.ShowAndInitAsNotCrystal();

            return;
        }
        
        SoundsController.instance.PlaySound(AudioTypes.BUY);
    }

    public void SetBillingInfo(BillingProduct regProducts)
    {
        lbl_price.text = regProducts.Price.ToString() + " " + regProducts.CurrencySymbol;
        // Activation runs OnEnable and so Init again.
        gameObject.SetActive(true); 
    }
}
