// Stand-in for VoxelBusters NativePlugins' Billing (the store is not here): a product request answers
// with the products asked for; a purchase ends unpaid (FAILED, not verified) and is logged.
using UnityEngine;

namespace VoxelBusters.NativePlugins
{
    public delegate void BillingProductsRequestCompletion(BillingProduct[] _products, string _error);

    public delegate void BillingTransactionCompletion(BillingTransaction _transaction);

    public enum eBillingTransactionState
    {
        PURCHASED,
        FAILED,
        RESTORED
    }

    public enum eBillingTransactionVerificationState
    {
        SUCCESS,
        NOTCHECKED
    }

    public class Billing
    {
        public static event BillingProductsRequestCompletion DidFinishRequestForBillingProductsEvent;
        public static event BillingTransactionCompletion DidFinishProductPurchaseEvent;

        static Billing()
        {
            EngineHost.Resetting += () =>
            {
                DidFinishRequestForBillingProductsEvent = null;
                DidFinishProductPurchaseEvent = null;
            };
        }

        /// <summary>The store knows every product asked for and answers with them.</summary>
        public void RequestForBillingProducts(BillingProduct[] _products)
        {
            if (DidFinishRequestForBillingProductsEvent != null)
                DidFinishRequestForBillingProductsEvent(_products, null);
        }

        public void BuyProduct(BillingProduct _product)
        {
            // The purchase event fires before BuyProduct returns and with no store involved; in
            // the real plugin the store handles the purchase and the event comes later.
            BillingTransaction transaction = new BillingTransaction();
            transaction.ProductIdentifier = _product.ProductIdentifier;
            transaction.TransactionState = eBillingTransactionState.FAILED;
            transaction.VerificationState = eBillingTransactionVerificationState.NOTCHECKED;
            Debug.Log("Billing: the purchase of " + _product.ProductIdentifier + " ends unpaid");
            if (DidFinishProductPurchaseEvent != null)
                DidFinishProductPurchaseEvent(transaction);
        }
    }

    public class BillingProduct
    {
        public string ProductIdentifier { get; set; }
        public float Price { get; set; }
        public string CurrencySymbol { get; set; }
    }

    public class BillingTransaction
    {
        public string ProductIdentifier { get; set; }
        public eBillingTransactionState TransactionState { get; set; }
        public eBillingTransactionVerificationState VerificationState { get; set; }
    }
}
