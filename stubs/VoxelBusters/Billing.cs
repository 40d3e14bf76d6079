// Stand-in for VoxelBusters NativePlugins' Billing (the store is not here): a product request answers
// with the products asked for; a purchase ends unpaid (FAILED) unless a test sets TestPurchasesPaid.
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
        public static event BillingProductsRequestCompletion DidFinishProductsRequestEvent;
        public static event BillingTransactionCompletion DidFinishProductPurchaseEvent;

        /// <summary>Test side only (no start or setting sets it; off by default and at each reset): a
        /// test's own call sets it to have purchases end paid, verified PURCHASED.</summary>
        public static bool TestPurchasesPaid;

        static Billing()
        {
            EngineHost.Resetting += () =>
            {
                DidFinishRequestForBillingProductsEvent = null;
                DidFinishProductsRequestEvent = null;
                DidFinishProductPurchaseEvent = null;
                TestPurchasesPaid = false;
            };
        }

        /// <summary>The store knows every product asked for and answers with them, under both of the
        /// plugin's names for the answer.</summary>
        public void RequestForBillingProducts(BillingProduct[] _products)
        {
            if (DidFinishRequestForBillingProductsEvent != null)
                DidFinishRequestForBillingProductsEvent(_products, null);
            if (DidFinishProductsRequestEvent != null)
                DidFinishProductsRequestEvent(_products, null);
        }

        public void BuyProduct(BillingProduct _product)
        {
            BillingTransaction transaction = new BillingTransaction();
            transaction.ProductIdentifier = _product.ProductIdentifier;
            transaction.TransactionState = TestPurchasesPaid ? eBillingTransactionState.PURCHASED : eBillingTransactionState.FAILED;
            transaction.VerificationState = TestPurchasesPaid ? eBillingTransactionVerificationState.SUCCESS : eBillingTransactionVerificationState.NOTCHECKED;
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
