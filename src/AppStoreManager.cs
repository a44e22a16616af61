/*
 * A lazily created singleton that sets up the payment channels for the current platform, downloads
 * the server product catalogue and shows or hides connecting dialogs by id. Initialize runs once,
 * choosing AppStore alone on iOS or the operator's configured list elsewhere, and hands each
 * Android channel to AndroidStoreManger. DownloadProducts stores the server's per-channel product
 * map, which AppStore.QueryProducts reads, and then starts a query. The product list, the
 * callbacks, and the query and purchase calls are all forwarded to AndroidStoreManger.
 */
using UnityEngine;
using System.Collections.Generic;
using Game;

public class AppStoreManager {

    private bool mInitialized;
    /// <summary>
    /// The last requested visibility for each dialog id, recorded only when a message handler
    /// exists.
    /// </summary>
    private Dictionary<string, bool> mapConnectingDialogStatus;
    private static AppStoreManager mInstance = null;

    private AppStoreManager()
    {
        if (mapConnectingDialogStatus == null) {
            mapConnectingDialogStatus = new Dictionary<string, bool>();
        }
    }

    public bool Initialized
    {
        get { return mInitialized; }
        set { mInitialized = value; }
    }

    public static AppStoreManager Instance
    {
        get
        {
            if (mInstance == null)
            {
                mInstance = new AppStoreManager();
            }
            return mInstance;
        }
    }

    /// <summary>
    /// Null until Initialize runs.
    /// </summary>
    public List<PaymentKind> PaymentSet { get; private set; }

    /// <summary>
    /// Null until the DownloadProducts response arrives; AppStore.QueryProducts reads its AppStore
    /// entry.
    /// </summary>
    public Dictionary<PaymentKind, List<AppStore.Product>> ServerProductListSet { get; private set; }

    /// <summary>
    /// 顯示或隱藏連線中對話框
    /// </summary>
    public void ShowConnectingDialog(bool show, string id)
    {
        // Without a message handler nothing is shown and the status map is not updated, so
        // CheckConnectingDialog keeps giving its previous answer.
        if (GameApp.Instance.MsgHandler != null) {
            if (show) {
                mapConnectingDialogStatus[id] = true;
                GameApp.Instance.MsgHandler.ShowConnectingDialog(id);
            } else {
                mapConnectingDialogStatus[id] = false;
                GameApp.Instance.MsgHandler.HideConnectingDialog(id);
            }
        }
    }

    public bool CheckConnectingDialog(string id)
    {
        // Ids that were never shown or hidden report false.
        if (mapConnectingDialogStatus.ContainsKey(id)) {
            return mapConnectingDialogStatus[id];
        }
        return false;
    }

    public List<AppStore.Product> ProductList
    {
        get { return AndroidStoreManger.Instance.ProductList; }
    }

    public AppStoreCallBack.PurchaseHanlder PurchaseCallback
    {
        get { return AndroidStoreManger.Instance.PurchaseCallback; }
        set { AndroidStoreManger.Instance.PurchaseCallback = value; }
    }

    public AppStoreCallBack.QueryHanlder QueryCallback
    {
        get { return AndroidStoreManger.Instance.QueryCallback; }
        set { AndroidStoreManger.Instance.QueryCallback = value; }
    }

    public void Initialize()
    {
        // Runs once. Setting Initialized back to false allows another pass, which configures each
        // channel again.
        if (!mInitialized) {
            if (GameApp.Instance.Platform == PlatformKind.iOS) {
                PaymentSet = new List<PaymentKind>();
                PaymentSet.Add(PaymentKind.AppStore);
            } else {
                PaymentSet = CommonData.Instance.GameSettings.OperatorPayments(GameApp.Instance.Operator, GameApp.Instance.Platform);
            }

            foreach (PaymentKind payment in PaymentSet) {
                _InitMode(payment);
            }

            mInitialized = true;
        }
    }

    /// <summary>
    /// Marked Conditional on UNITY_EDITOR, so calls to it are removed from builds where that symbol
    /// is not defined.
    /// </summary>
    [System.Diagnostics.Conditional("UNITY_EDITOR")]
    private void DebugPayment()
    {
        string[] names = new string[PaymentSet.Count];
        for (int i = 0; i < names.Length; i++) {
            names[i] = PaymentSet[i].ToString();
        }
        Debug.Log("AppStoreManager.Init payments = " + string.Join(", ", names));
    }

    private void _InitMode(PaymentKind payment)
    {
        Debug.Log(string.Format("AppStoreManager._InitMode mode = {0}", payment));

        // Each Android channel is flagged in PaymentMethod, made the current method and
        // initialized. PaymentKind values without a case, including AppStore, do nothing here.
        switch (payment) {
            case PaymentKind.Google:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Google] = true;
                // Google is the only case that also sets a public key, copied from
                // GooglePlay.PublicKey.
                GooglePlayIAB.PublicKey = GooglePlay.PublicKey;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Google);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.Hami:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Hami] = true;
                // Sets a fixed product key prefix for this channel.
                HamiMarket.PreProductKey = "com.Hami.AceWarriors";
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Hami);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.TWM:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.TWM] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.TWM);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.Tstore:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.Tstore] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.Tstore);
                AndroidStoreManger.Instance.Initialize(null);
                break;
            case PaymentKind.UC:
                AndroidStoreManger.Instance.PaymentMethod[PaymentKind.UC] = true;
                AndroidStoreManger.Instance.SetPaymentMethod(PaymentKind.UC);
                AndroidStoreManger.Instance.Initialize(null);
                break;
        }
    }

    /// <summary>
    /// 向伺服器下載商品清單
    /// </summary>
    public void DownloadProducts()
    {
        // Registering replaces any earlier handler. When the response comes, the handler stores
        // the product map and starts a price query at once.
        GameApp.Instance.MsgHandler.Listener.OnGetAppStoreProducts = new MsgListener.Callback((WebMsg msg) => {
            AppStoreProductsMsg productsMsg = msg as AppStoreProductsMsg;
            this.ServerProductListSet = productsMsg.m_mapProductList;
            this.QueryProducts();
        });
        GameApp.Instance.MsgHandler.GetAppStoreProducts();
    }

    public void SetPaymentMethod(PaymentKind kind)
    {
        AndroidStoreManger.Instance.SetPaymentMethod(kind);
    }

    /// <summary>
    /// Queries go through AndroidStoreManger, not through the AppStore component.
    /// </summary>
    public void QueryProducts()
    {
        AndroidStoreManger.Instance.QueryProducts();
    }

    public void PurchaseItem(string itemID)
    {
        AndroidStoreManger.Instance.PurchaseItem(itemID);
    }

    public void OnPurchaseVerifyFinish()
    {
        AndroidStoreManger.Instance.OnPurchaseVerifyFinish();
    }
}
