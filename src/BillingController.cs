/*
 * Wraps the native billing plugin: it fetches product info at start, sells items by identifier and
 * reports completed purchases to the donation popup. OnEnable subscribes to the plugin's product
 * and purchase events before Start sends the first product request. The product-list callback
 * stores the returned products, which the buy, restore and popup-filling calls then read. A static
 * PurchaseNow flag, with a change event, is raised while a purchase is in flight. It is cleared at
 * the end of the frame after the transaction callback, or at once if the item is unknown.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using VoxelBusters.NativePlugins;
using System;

public class BillingController : MonoBehaviour {

    /// <summary>
    /// Set in Start to the last started instance; other code reaches the controller through it.
    /// </summary>
    public static BillingController instance = null;

    /// <summary>
    /// Products returned by the store; stays null until a product request comes back with a
    /// non-null list.
    /// </summary>
    BillingProduct[] products;

    private int m_productIter;
    /// <summary>
    /// Product definitions from the plugin settings, used for the initial and manual price
    /// requests.
    /// </summary>
    private BillingProduct[] m_products;
    private bool m_productRequestFinished;

    NPBinding bingBinding;
    
    /// <summary>
    /// Raised on every assignment to PurchaseNow, even when the value does not change.
    /// </summary>
    public static Action<bool> OnChangePurchaisenowProperty;
    public static bool _PurchaseNow;
	// Use this for initialization
	void Start ()
    {
        instance = this;

        m_products = NPSettings.Billing.Products;

        m_productRequestFinished = false;


        RequestBillingPrice(m_products);

    }

    public void Restore()
    {
        // Does nothing until a product request has succeeded at least once.
        if (products == null || !products.Any())
        {
            return;
        }

        // Re-requests store info for the products already received; the results arrive through
        // OnDidFinishProductsRequest.
        NPBinding.Billing.RequestForBillingProducts(products);
    }

    void OnEnable()
    {
        Billing.DidFinishRequestForBillingProductsEvent += OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent += OnDidFinishTransaction;
    }
    void OnDisable()
    {
        Billing.DidFinishRequestForBillingProductsEvent -= OnDidFinishProductsRequest;
        Billing.DidFinishProductPurchaseEvent -= OnDidFinishTransaction;
    }

    public void RequestBillingPrice()
    {
        RequestBillingPrice(m_products);
    }

	public void RequestBillingPrice(BillingProduct[] _products)
    {
        LogOutputHandler.HandleLog("Request billing info " + VoxelBusters.NativePlugins.NPSettings.Billing.Products.Count(), LogType.Exception);

        try
        {
            // Failures from the plugin are logged rather than thrown, so Start and callers
            // continue.
            NPBinding.Billing.RequestForBillingProducts(_products);
        }
        catch (System.Exception ex)
        {
            LogOutputHandler.HandleLog("Request billing info ex" + ex.Message, LogType.Exception);
        }
    }

    public void FillDonatSettings(DonatPopup popup)
    {
        if(products != null && products.Any())
        {
            popup.FillBillingProducts(products);
        }
    }

    void OnDidFinishProductsRequest(BillingProduct[] _regProductsList, string _error)
    {
        LogOutputHandler.HandleLog("OnDidFinishProductsRequest " + (_regProductsList == null ? "null " : _regProductsList.Count().ToString()), LogType.Exception);


        // A null list, for example on error, keeps the previously received products.
        if (_regProductsList != null) {
            m_productRequestFinished = true;
            products = _regProductsList;
        }
    }

    public static bool PurchaseNow {
        get {
            return _PurchaseNow;
        }
        set {
            _PurchaseNow = value;
            if (OnChangePurchaisenowProperty != null)
                OnChangePurchaisenowProperty(value);
        }
    }

    public void BuyItem(string item)
    {
        // Cancels a pending LatePurchaseDisable from an earlier transaction so it cannot clear the
        // flag for this new purchase.
        StopAllCoroutines();
        PurchaseNow = true;

        // Looks the product up by identifier; an unknown id or no products yet ends the purchase
        // at once and clears the flag.
        var product = products == null ? null : products.FirstOrDefault((BillingProduct billingProduct) => billingProduct.ProductIdentifier == item);
        if(product == null)
        {
            PurchaseNow = false;
            return;
        }

        NPBinding.Billing.BuyProduct(product);
    }

    private void OnDidFinishTransaction(BillingTransaction _eachTransaction)
    {
        try {
            // Only verified transactions count, and only PURCHASED ones are handed to DonatPopup;
            // restored ones get no action here.
            if (_eachTransaction.VerificationState == eBillingTransactionVerificationState.SUCCESS) {

                if (_eachTransaction.TransactionState == eBillingTransactionState.PURCHASED) {
                    DonatPopup.FinishBuy(_eachTransaction.ProductIdentifier);
                }
                else if (_eachTransaction.TransactionState == eBillingTransactionState.RESTORED) {
                }
            }
        }
        catch (Exception ex) {
            Debug.LogException(ex);
        }

        // Runs whether the handling above succeeded or threw, so PurchaseNow is always reset after
        // a transaction event.
        StartCoroutine(LatePurchaseDisable());
    }

    IEnumerator LatePurchaseDisable() {
        yield return new WaitForEndOfFrame();
        PurchaseNow = false;
    }

    bool IsTransactionWasUsed(string id)
    {
        return false;
    }
    void SaveUsedTransaction(string id)
    {
        
    }

}
