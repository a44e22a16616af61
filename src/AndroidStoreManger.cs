/*
 * Bridges the game's store flow to the Android billing backends, keeping one shared instance that
 * tracks the active payment kind, its product list and any purchase in progress. SetPaymentMethod,
 * usually through Initialize, wires a backend's query and purchase events to the callback methods
 * here and sets PayWith. QueryProducts must run first, because it loads the product lists that
 * ProductList and PurchaseItem read. Query and purchase results come back through the callback
 * region, which fills in local prices, hides the connecting dialog opened for that step, and calls
 * the one-shot QueryCallback or PurchaseCallback once before clearing it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

using static AppStore;
using Game;

public class AndroidStoreManger
{
    public delegate void FnSetup(Dictionary<string, object> sParam);
    public FnSetup Setup = null;

    public delegate void FnSearchItem(string ProductID);
    public FnSearchItem SearchItem = null;

    public delegate void FnSearchItemByList(List<string> lstProductID);
    /// <summary>
    /// Points at the active backend's list query after SetPaymentMethod; when it is null on
    /// Android, QueryProducts reports success with empty data, so the prices stay as they are.
    /// </summary>
    public FnSearchItemByList SearhcItemByList = null;

    /// <summary>
    /// Enable flag for each payment kind, read by _TestPayment; a kind with no entry counts as
    /// disabled.
    /// </summary>
    public Dictionary<PaymentKind, bool> PaymentMethod = new Dictionary<PaymentKind, bool>();
    public string ProductPrefix = string.Empty;
    /// <summary>
    /// Key is the game's product ID and value is the store's ID; GetGameProductID searches it in
    /// reverse, from value to key.
    /// </summary>
    public Dictionary<string, string> ProductMapping = new Dictionary<string, string>();

    /// <summary>
    /// Null until QueryProducts copies the server's set from AppStoreManager; each list is keyed by
    /// the payment kind it belongs to.
    /// </summary>
    private Dictionary<PaymentKind, List<Product>> _ProductListSet;
    public PaymentKind PayWith = PaymentKind.Google;
    private AppStoreCallBack _CallBackSet = new AppStoreCallBack();

    /// <summary>
    /// Non-null while a purchase is pending, which blocks a second PurchaseItem; both purchase
    /// result callbacks reset it to null.
    /// </summary>
    private Product transactingProduct;
    /// <summary>
    /// Created on the first successful purchase and only ever appended to here.
    /// </summary>
    private List<TransactionRecord> nonVerifiedTransactions;

    /// <summary>
    /// Product queries still outstanding for each kind; QueryProducts sets it and
    /// QueryProductSuccess_Single counts it down.
    /// </summary>
    private Dictionary<PaymentKind, int> _QueryCount = new Dictionary<PaymentKind, int>();

    private AndroidStoreManger()
    {
    }

    private static AndroidStoreManger mInstance = null;
    public static bool isActive { get { return (mInstance != null); } }
    /// <summary>
    /// Lazily creates the shared instance on first access; the constructor is private, so this is
    /// the only way to get one.
    /// </summary>
    public static AndroidStoreManger Instance
    {
        get
        {
            if (mInstance == null) mInstance = new AndroidStoreManger();
            return mInstance;
        }
    }

    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get { return _CallBackSet.PurchaseCallback; }
        set { _CallBackSet.PurchaseCallback = value; }
    }

    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get { return _CallBackSet.QueryCallback; }
        set { _CallBackSet.QueryCallback = value; }
    }

    /// <summary>
    /// Reads or writes the list for PayWith only, so it throws if QueryProducts has not run yet or
    /// the server set has no list for that kind.
    /// </summary>
    public List<Product> ProductList
    {
        get { return _ProductListSet[PayWith]; }
        private set { _ProductListSet[PayWith] = value; }
    }

    public void QueryProducts()
    {
        // Refreshed on every call, so a server list updated since the last query is picked up
        // here.
        _ProductListSet = AppStoreManager.Instance.ServerProductListSet;
        if (!_QueryCount.ContainsKey(PayWith))
        {
            _QueryCount.Add(PayWith, 0);
        }
        // Reset to the full product count before the backend is asked, so that per-item callbacks
        // can count down to zero.
        _QueryCount[PayWith] = ProductList.Count;
        if (ProductList.Count > 0)
        {
            // Key pattern shared with the query callbacks, e.g. PaymentKind.Google gives
            // "Googleandroid/queryPrice"; the dialog is shown only if the check for that key
            // reports none open.
            string PayMethodKey = PayWith.ToString() + "android/queryPrice";
            Debug.Log(string.Format("QueryProducts ({0})", PayMethodKey));
            if (!AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
            {
                Debug.Log("QueryProducts -> Show connecting dialog: " + PayMethodKey);
                AppStoreManager.Instance.ShowConnectingDialog(true, PayMethodKey);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                List<string> lstProductID = new List<string>();
                foreach (Product product in ProductList)
                {
                    lstProductID.Add(product.ID);
                }
                if (SearhcItemByList != null)
                {
                    SearhcItemByList(lstProductID);
                }
                else
                {
                    QueryProductSuccess(PayWith, string.Empty);
                }
            }
            else
            {
                // Off device no backend exists, so success is faked with empty data: the dialog
                // closes and the products keep their server prices.
                QueryProductSuccess(PayWith, string.Empty);
            }
        }
        else
        {
            Debug.LogWarning("Empty product list android" + PayWith.ToString());
            // With no products, no dialog is opened and the query callback fires at once with an
            // empty error.
            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
        }
    }

    public void PurchaseItem(string itemID)
    {
        // Cleared for the length of the purchase; each of the three result methods below sets it
        // back to true.
        Game.GameApp.Instance.SendLeaveResumeMsg = false;
        if (transactingProduct != null)
        {
            Debug.LogWarning(string.Format("The transaction already existed"));
            if (PurchaseCallback != null)
            {
                // The same error string is sent for a purchase already in progress and for an
                // unknown item ID.
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
            return;
        }

        // Looked up only in the active kind's list, so an ID that exists only under another
        // payment kind is treated as missing.
        transactingProduct = ProductList.Find(x => x.ID == itemID);

        if (transactingProduct != null)
        {
            string PayMethodKey = PayWith.ToString() + "android/purchase";
            if (!AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
            {
                Debug.Log("PurchaseItem -> Show connecting dialog: " + PayMethodKey);
                AppStoreManager.Instance.ShowConnectingDialog(true, PayMethodKey);
            }
            if (Application.platform == RuntimePlatform.Android)
            {
                switch (PayWith)
                {
                    case PaymentKind.Google:
                        CDaemon<GooglePlayIAB>.Instance.PurchaseItem(itemID);
                        break;

                    case PaymentKind.Hami:
                        CDaemon<HamiMarket>.Instance.PurchaseItem(itemID);
                        break;

                    case PaymentKind.TWM:
                        CDaemon<TWMStoreIAP>.Instance.PurchaseItem(itemID);
                        break;

                    case PaymentKind.Tstore:
                        CDaemon<TStoreMediator>.Instance.PurchaseItem(itemID);
                        break;

                    case PaymentKind.UC:
                        // This backend receives the whole Product rather than just its ID.
                        CDaemon<UCMediator>.Instance.Purchase(transactingProduct);
                        break;

                    case PaymentKind.OneSDK:
                        break;

                    case PaymentKind.QuickSDK:
                        break;

                    case PaymentKind.TWIAP:
                        break;
                }
            }
            else
            {
                // Off device the purchase goes straight to the failure path, with the item ID
                // passed on as the error string.
                FakingPurchase(itemID);
            }
        }
        else
        {
            Debug.LogWarning(string.Format("{0} does not exist!!!", itemID));
            if (PurchaseCallback != null)
            {
                PurchaseCallback(new Dictionary<string, string>(), "5000615");
                PurchaseCallback = null;
            }
        }
    }

    /// <summary>
    /// Hides the purchase dialog that AndPurchaseSuccessful leaves open, so it should be called
    /// after verification whether or not that verification passed.
    /// </summary>
    public void OnPurchaseVerifyFinish()
    {
        Game.GameApp.Instance.SendLeaveResumeMsg = true;
        Debug.LogWarning("OnPurchaseVerifyFinish");
        string PayMethodKey = PayWith.ToString() + "android/purchase";
        if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
        {
            Debug.Log("OnPurchaseVerifyFinish -> Hide connecting dialog: " + PayMethodKey);
            AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
        }
    }

    public void FakingPurchase(string itemID)
    {
        AndPurchaseFailed(PayWith, itemID);
    }

    /// <summary>
    /// 将商店后台的商品ID转换为游戏中的商品ID（依据ProductMapping）
    /// </summary>
    /// <param name="sProductID">商店后台的商品ID</param>
    /// <returns>对应的游戏中的商品ID；找不到对应时返回原ID</returns>
    public string GetGameProductID(string sProductID)
    {
        string ProductID = sProductID;
        // Example: with prefix "pkg." and mapping {"gem_100": "pkg.gem_100"}, "pkg.gem_100"
        // returns "gem_100"; IDs without the prefix, or with no match, come back unchanged.
        if (ProductID.StartsWith(ProductPrefix, StringComparison.Ordinal)) // Test if the product is created for the game
        {
            foreach (KeyValuePair<string, string> pair in ProductMapping)
            {
                // The first mapping whose value matches wins, so duplicate values resolve to
                // whichever key the enumeration meets first.
                if (ProductID == pair.Value)
                {
                    ProductID = pair.Key;
                    break;
                }
            }
        }

        Debug.Log("GetGameProductID = " + ProductID);
        return ProductID;
    }

    #region CallBack

    public void QueryProductFail(PaymentKind payment, string data)
    {
        string PayMethodKey = payment.ToString() + "android/queryPrice";
        Debug.Log(string.Format("QueryProductFail ({0}): {1} : {2}", payment, data, PayMethodKey));
        if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
        {
            Debug.Log("QueryProductFail -> Hide connecting dialog: " + PayMethodKey);
            AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
        }
        if (QueryCallback != null)
        {
            // Only the second ':'-separated field is passed on, e.g. "1001:timeout" gives
            // "timeout"; data without ':' clears the callback without calling it.
            string[] splitData = data.Split(':');
            if (splitData.Length > 1)
            {
                QueryCallback(splitData[1]);
            }
            QueryCallback = null;
        }
    }

    /// <summary>
    /// Query Product success.
    /// data format : ProductId : localizedPrice : currency @ ProductId : localizedPrice : currency ...
    /// </summary>
    /// <param name="payment">payment type</param>
    /// <param name="data">Data.</param>
    public void QueryProductSuccess(PaymentKind payment, string data)
    {
        string PayMethodKey = payment.ToString() + "android/queryPrice";
        Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, PayMethodKey));
        if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
        {
            Debug.Log("QueryProductSuccess -> Hide connecting dialog: " + PayMethodKey);
            AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
        }

        // Records are split on '@' and fields on ':'; a record with fewer than three fields, or an
        // unknown ID, is skipped.
        string[] splitInfoSet = data.Split('@');
        foreach (string Info in splitInfoSet)
        {
            string[] splitList = Info.Split(':');
            if (splitList.Length < 3) continue;
            // Looks up the payment kind that was reported, which may differ from PayWith if it
            // changed after the query began.
            Product targetProduct = _ProductListSet[payment].Find(x => x.ID == splitList[0]);
            if (targetProduct != null)
            {
                double Price = targetProduct.Price;
                // A price of "-1" keeps the server price, and the text is built from it, e.g.
                // Price 30 and currency "TWD" give "30 TWD ".
                if (splitList[1] == "-1")
                {
                    targetProduct.LocalPrice = (float)Price;
                    targetProduct.PriceString = string.Format("{0} {1} ", Price, splitList[2]);
                }
                else
                {
                    NumberStyles style = NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign;
                    // Drops as many leading characters as the currency field is long, e.g. "NT$30"
                    // with "TWD" parses "30"; if the price is shorter than the currency, the whole
                    // string is parsed.
                    string testPriceString = splitList[1].Length >= splitList[2].Length ? splitList[1].Substring(splitList[2].Length) : splitList[1];
                    try
                    {
                        // Parsed with the current culture; on FormatException, Price keeps its
                        // server value, yet PriceString still shows the store's text.
                        Price = double.Parse(testPriceString, style);
                    }
                    catch (FormatException)
                    {
                        Debug.LogWarning(String.Format("Unable to parse '{0}' with styles {1}.", testPriceString, style.ToString()));
                    }

                    targetProduct.LocalPrice = (float)Price;
                    targetProduct.PriceString = splitList[1];
                }
            }
        }
        if (QueryCallback != null)
        {
            QueryCallback(string.Empty);
            QueryCallback = null;
        }
    }

    public void QueryProductSuccess_Single(PaymentKind payment, string data)
    {
        Debug.Log(string.Format("QueryProductSuccess_Single ({0}): {1}", payment, data));
        // Example: after a query of 3 products, the third call brings the count to 0, and only
        // then is the dialog hidden and the callback fired.
        _QueryCount[payment]--;
        // Expects the same "ID:price:currency" fields as one record of QueryProductSuccess, with
        // the same price rules.
        string[] splitList = data.Split(':');
        Product targetProduct = _ProductListSet[payment].Find(x => x.ID == splitList[0]);
        if (targetProduct != null)
        {
            double Price = targetProduct.Price;
            if (splitList[1] == "-1")
            {
                targetProduct.LocalPrice = (float)Price;
                targetProduct.PriceString = string.Format("{0} {1} ", Price, splitList[2]);
            }
            else
            {
                NumberStyles style = NumberStyles.AllowCurrencySymbol | NumberStyles.AllowDecimalPoint | NumberStyles.AllowThousands | NumberStyles.AllowLeadingSign;
                string testPriceString = splitList[1].Length >= splitList[2].Length ? splitList[1].Substring(splitList[2].Length) : splitList[1];
                try
                {
                    Price = double.Parse(testPriceString, style);
                }
                catch (FormatException)
                {
                    Debug.LogWarning(String.Format("Unable to parse '{0}' with styles {1}.", testPriceString, style.ToString()));
                }

                targetProduct.LocalPrice = (float)Price;
                targetProduct.PriceString = splitList[1];
            }
        }
        if (_QueryCount[payment] <= 0)
        {
            string PayMethodKey = payment.ToString() + "android/queryPrice";
            Debug.Log(string.Format("QueryProductSuccess ({0}): {1} : {2}", payment, data, PayMethodKey));
            if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
            {
                Debug.Log("QueryProductSuccess_Single -> Hide connecting dialog: " + PayMethodKey);
                AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
            }

            if (QueryCallback != null)
            {
                QueryCallback(string.Empty);
                QueryCallback = null;
            }
        }
    }

    /// <summary>
    /// Closes the purchase dialog, passes the error string to the one-shot callback, and clears the
    /// pending product so a new purchase can start.
    /// </summary>
    public void AndPurchaseFailed(PaymentKind payment, string errorID)
    {
        Game.GameApp.Instance.SendLeaveResumeMsg = true;
        Debug.LogWarning("Failed to errorID : " + errorID);
        string PayMethodKey = payment.ToString() + "android/purchase";
        if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
        {
            Debug.Log("AndPurchaseFailed -> Hide connecting dialog: " + PayMethodKey);
            AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
        }
        if (PurchaseCallback != null)
        {
            PurchaseCallback(new Dictionary<string, string>(), errorID);
            PurchaseCallback = null;
        }
        transactingProduct = null;
    }

    public void AndPurchaseSuccessful(PaymentKind payment, Dictionary<string, string> mapParam)
    {
        Game.GameApp.Instance.SendLeaveResumeMsg = true;
        Debug.Log("AndPurchaseSuccessful : mapParam " + MiniJSON.Json.Serialize(mapParam));

        // A "cancelpurchase" key means the user backed out, so nothing is recorded and the
        // purchase callback is neither called nor cleared.
        if (!mapParam.ContainsKey("cancelpurchase"))
        {
            TransactionRecord record = new TransactionRecord();
            record.platform = payment;
            record.time = System.DateTime.UtcNow;
            // Stores the pending product, which is null if no PurchaseItem preceded this callback.
            record.product = transactingProduct;
            record.data = string.Empty;
            if (nonVerifiedTransactions == null)
            {
                nonVerifiedTransactions = new List<TransactionRecord>();
            }
            nonVerifiedTransactions.Add(record);
            // The dialog stays open on this path until OnPurchaseVerifyFinish hides it.
            if (PurchaseCallback != null)
            {
                PurchaseCallback(mapParam, string.Empty);
                PurchaseCallback = null;
            }
        }
        else
        {
            Debug.Log("AndPurchaseSuccessful : cancelpurchase");
            string PayMethodKey = payment.ToString() + "android/purchase";
            if (AppStoreManager.Instance.CheckConnectingDialog(PayMethodKey))
            {
                Debug.Log("AndPurchaseSuccessful -> Hide connecting dialog: " + PayMethodKey);
                AppStoreManager.Instance.ShowConnectingDialog(false, PayMethodKey);
            }
        }

        transactingProduct = null;
    }

    #endregion

    #region System

    /// <summary>
    /// A kind counts as enabled only when its flag is present and true; an enabled kind is also
    /// wired as the active one.
    /// </summary>
    private bool _TestPayment(PaymentKind payment)
    {
        if (PaymentMethod.ContainsKey(payment) && PaymentMethod[payment])
        {
            SetPaymentMethod(payment);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Kinds are tried in this order, and each enabled one overwrites PayWith and the query
    /// delegates, so the last enabled kind becomes active; e.g. Google plus TWM ends on TWM. Only
    /// the Google setup receives act.
    /// </summary>
    public void Initialize(Action act)
    {
        if (_TestPayment(PaymentKind.Google))
        {
            CDaemon<GooglePlayIAB>.Instance.onEventSetupFinished = act;
            CDaemon<GooglePlayIAB>.Instance.Initialize();
        }

        _TestPayment(PaymentKind.Hami);

        _TestPayment(PaymentKind.TWM);

        _TestPayment(PaymentKind.Tstore);

        _TestPayment(PaymentKind.UC);
    }

    public void SetPaymentMethod(PaymentKind ePayment)
    {
        if (ePayment == PaymentKind.Google)
        {
            Debug.Log("AndroidStoreManager: pay with google billing");

            // Both delegates take the backend's queryProduct method group, with the overload
            // chosen by each delegate's parameter type.
            SearchItem = CDaemon<GooglePlayIAB>.Instance.queryProduct;
            SearhcItemByList = CDaemon<GooglePlayIAB>.Instance.queryProduct;

            CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<GooglePlayIAB>.Instance.OnAndPurchaseFail = AndPurchaseFailed;
            CDaemon<GooglePlayIAB>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<GooglePlayIAB>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;
            CDaemon<GooglePlayIAB>.Instance.AndQueryFailCallback = QueryProductFail;

            PayWith = PaymentKind.Google;
        }
        else if (ePayment == PaymentKind.Hami)
        {
            Debug.Log("AndroidStoreManager: pay with CHT billing");

            CDaemon<HamiMarket>.Instance.Initialize();
            SearchItem = CDaemon<HamiMarket>.Instance.QueryProduct;
            SearhcItemByList = CDaemon<HamiMarket>.Instance.QueryProduct;
            CDaemon<HamiMarket>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<HamiMarket>.Instance.OnAndPurchaseFail = AndPurchaseFailed;
            CDaemon<HamiMarket>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<HamiMarket>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;
            CDaemon<HamiMarket>.Instance.AndQueryFailCallback = QueryProductFail;

            PayWith = PaymentKind.Hami;
        }
        else if (ePayment == PaymentKind.TWM)
        {
            Debug.Log("AndroidStoreManager: pay with TWM billing");

            CDaemon<TWMStoreIAP>.Instance.Initialize();
            // Only the list query is replaced here, so SearchItem keeps whatever an earlier kind
            // assigned.
            SearhcItemByList = CDaemon<TWMStoreIAP>.Instance.QueryProduct;
            CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<TWMStoreIAP>.Instance.OnAndPurchaseFail = AndPurchaseFailed;
            CDaemon<TWMStoreIAP>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<TWMStoreIAP>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;

            PayWith = PaymentKind.TWM;
        }
        else if (ePayment == PaymentKind.Tstore)
        {
            Debug.Log("AndroidStoreManager: pay with Tstore billing");

            CDaemon<TStoreMediator>.Instance.Initialize();
            SearhcItemByList = CDaemon<TStoreMediator>.Instance.QueryProduct;
            CDaemon<TStoreMediator>.Instance.OnAndPurchaseSucceed = AndPurchaseSuccessful;
            CDaemon<TStoreMediator>.Instance.OnAndPurchaseFail = AndPurchaseFailed;
            CDaemon<TStoreMediator>.Instance.AndQueryCallback = QueryProductSuccess;
            CDaemon<TStoreMediator>.Instance.AndQueryCallback_Single = QueryProductSuccess_Single;
            CDaemon<TStoreMediator>.Instance.AndQueryFailCallback = QueryProductFail;

            PayWith = PaymentKind.Tstore;
        }
        else if (ePayment == PaymentKind.UC)
        {
            // Only PayWith changes here; the delegates and backend callbacks keep their earlier
            // wiring.
            PayWith = PaymentKind.UC;
        }
        else if (ePayment == PaymentKind.TWIAP)
        {
            PayWith = PaymentKind.TWIAP;
        }
    }

    #endregion

    #region IOS

    /// <summary>
    /// Does nothing when no single-item query has been wired.
    /// </summary>
    public void CallSearchItem(string sProductID)
    {
        string ProductID = sProductID;
        if (SearchItem != null)
        {
            SearchItem(ProductID);
        }
    }

    /// <summary>
    /// Does nothing when no list query has been wired, and unlike QueryProducts it opens no dialog
    /// and sends no fallback result.
    /// </summary>
    public void CallSearchItem(List<string> lstProductID)
    {
        if (SearhcItemByList != null)
        {
            SearhcItemByList(lstProductID);
        }
    }

    #endregion
}
