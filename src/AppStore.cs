/*
 * Keeps the App Store product catalogue and runs one purchase at a time, using native calls
 * through ServerInterface on an iPhone player and simulated results in the editor or whenever
 * debugMode is set. QueryProducts copies the AppStore product list from AppStoreManager, then
 * either sends a native price query or schedules FakingQueryProduct. The simulated path feeds
 * QueryProductSuccess, which is public so results can be delivered to it, and which parses
 * '@'-separated 'id:price:suffix' entries into each Product's LocalPrice and PriceString.
 * PurchaseItem records transactingProduct, and PurchaseSuccessful, PurchaseFailed or
 * FakingPurchase clear it. Query and purchase callbacks are one-shot: each is invoked and then set
 * to null, and the connecting dialogs are shown and hidden in pairs under "appStore/queryPrice"
 * and "appStore/purchase".
 */
using UnityEngine;
using Game;
using System.Collections.Generic;
using System.Linq;
using System;
using System.Text;
using System.Globalization;

public class AppStore : MonoBehaviour, IAppStore {

    /// <summary>
    /// Holds one store item. Price and LocalPrice both start at the integer server price, and
    /// QueryProductSuccess later overwrites LocalPrice and PriceString with the store's values.
    /// Extra attributes live in the property JSON string, and each flag getter below parses that
    /// string again on every read, so reading many flags repeats the parse.
    /// </summary>
    public class Product
    {
		private int _Num;
		private float _Price;
		private PaymentKind _PaymentType;
		private float _LocalPrice;

		public Product(string id, int num, int price, PaymentKind ePayment, string icon, string property = "{}")
		{
			_ID = id;
			_Num = num;
			_Price = price;
			_LocalPrice = price;
			_PaymentType = ePayment;
			_Icon = icon;
            this.property = property;
        }

        private string _ID = string.Empty;
        public string ID { get { return _ID; } }

        public int Num { get { return _Num; } }

		public float Price { get { return _Price; } set { _Price = value; } }

        private string _Icon = string.Empty;
        public string Icon { get { return _Icon; } }

        private string _PriceString = string.Empty;
		public string PriceString { get { return _PriceString; } set { _PriceString = value; } }

		public PaymentKind PaymentType { get { return _PaymentType; } set { _PaymentType = value; } }

		public float LocalPrice { get { return _LocalPrice; } set { _LocalPrice = value; } }

		private string property;
        /// <summary>
        /// The Is* checks turn the parsed numbers into booleans: a product is payable when its
        /// daily value is above 0, e.g. {"daily":10} gives DailyPayoff 10 and IsPayable true.
        /// </summary>
        public bool IsPayable { get { return this.DailyPayoff > 0; } }
        public bool IsFund { get { return this.FundFlag > 0; } }
        public bool IsEvent { get { return this.EventFlag > 0; } }
        public bool IsGiftBag { get { return this.GiftBagFlag > 0; } }
        public bool IsHide { get { return this.HideFlag > 0; } }
        public bool IsReward { get { return this.RewardFlag; } }

        public int PayableDays { get { return CJsonValue.Parse(this.property).Get<int>("days"); } }
        public int DailyPayoff { get { return CJsonValue.Parse(this.property).Get<int>("daily"); } }
        public int FundFlag { get { return CJsonValue.Parse(this.property).Get<int>("fund"); } }
        public int BonusPayoff { get { return CJsonValue.Parse(this.property).Get<int>("bonus"); } }
        public double BonusRatioPayoff { get { return CJsonValue.Parse(this.property).Get<double>("bonusRatio"); } }
        /// <summary>
        /// EventFlag passes 1 as the second argument to Get, where GiftBagFlag and HideFlag pass 0;
        /// RewardFlag only checks that the "reward" key exists.
        /// </summary>
        public int EventFlag { get { return CJsonValue.Parse(this.property).Get<int>("event", 1); } }
        public int GiftBagFlag { get { return CJsonValue.Parse(this.property).Get<int>("gift_bag", 0); } }
        public int HideFlag { get { return CJsonValue.Parse(this.property).Get<int>("hide", 0); } }
        public bool RewardFlag { get { return CJsonValue.Parse(this.property).Contains("reward"); } }
        /// <summary>
        /// Returns null when the property has no "reward" key, and also when the value exists but
        /// is not a Dictionary&lt;string, object&gt;, because the as cast then yields null.
        /// </summary>
        public Dictionary<string, object> Reward {
            get {
                if (!this.IsReward)
                {
                    return null;
                }

                object o = CJsonValue.Parse(this.property).Get("reward");
                Dictionary<string, object> reward = o as Dictionary<string, object>;
                return reward;
            }
        }

        public override string ToString()
        {
            return string.Format("[Product: ID={0}, Num={1}, Price={2}, Icon={3}, PriceString={4}, PaymentType={5}, LocalPrice={6}, IsPayable={7}, PayableDays={8}, DailyPayoff={9}, FundFlag={10}, BonusPayoff={11}, Event={12}]", ID, Num, Price, Icon, PriceString, PaymentType, LocalPrice, IsPayable, PayableDays, DailyPayoff, FundFlag, BonusPayoff, IsEvent);
        }
    }

	/// <summary>
	/// One completed purchase waiting for server verification: the store that took it, when it
	/// completed (UTC), the product, and the receipt text handed to PurchaseSuccessful.
	/// </summary>
	public class TransactionRecord
	{
		public PaymentKind platform;
		public DateTime time;//伺服器時間(UTC格式)
		public Product product;
		public string data;
	}

	/// <summary>
	/// Set to true once a price query finishes, whether products were matched or the list was
	/// empty; a failed query leaves it unchanged.
	/// </summary>
	public bool ProductQueried = false;

    /// <summary>
    /// The single live instance; Awake, OnEnable, OnDestroy and Instance keep it pointing at the
    /// one surviving component.
    /// </summary>
    private static AppStore mInstance;
    public static bool isActive { get { return mInstance != null; } }

	/// <summary>
	/// When true, queries and purchases are simulated on every platform, and QueryProductFailed
	/// falls back to simulated prices.
	/// </summary>
	public static bool debugMode = true;
    private AppStoreCallBack _CallBackSet = new AppStoreCallBack();

    /// <summary>
    /// Non-null while a purchase is in progress; PurchaseItem refuses a second purchase until a
    /// success or failure handler clears it.
    /// </summary>
    private Product transactingProduct = null;
    /// <summary>
    /// Created lazily by the first successful purchase, so it stays null until then.
    /// </summary>
    private List<TransactionRecord> nonVerifiedTransactions = null;

    private void Awake()
    {
        // The first instance survives scene loads; any later copy destroys its own GameObject so
        // that only one store handler receives callbacks.
        if(mInstance == null) {
            mInstance = this;
            DontDestroyOnLoad(this.gameObject);
        } else {
            Destroy(this.gameObject);
        }
    }

    private void OnEnable()
    {
        // Claims the static slot only when it is empty, so it never replaces an existing instance.
        if(mInstance == null) {
            mInstance = this;
        }
    }

    private void OnDestroy()
    {
        // Clears the slot only for the registered instance; destroyed duplicates leave it alone.
        if(mInstance == this) {
            mInstance = null;
        }
    }

    public static AppStore Instance
    {
        get
        {
            // Looks for an existing component before creating a persistent "__AppStore__" object,
            // so the first access may come before any scene object has run Awake.
            if (mInstance == null)
            {
                mInstance = FindObjectOfType(typeof(AppStore)) as AppStore;
                
				if (mInstance == null) {
					var singleton = new GameObject ("__AppStore__");
					DontDestroyOnLoad (singleton);

					mInstance = singleton.AddComponent<AppStore>();
				}
            }
            return mInstance;
        }
    }

	#region 屬性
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
    /// 取得產品列表
    /// </summary>
    /// <value>The product list.</value>
    public List<Product> ProductList { get; private set; }

    /// <summary>
	/// 尚未向伺服器器回報驗證的交易紀錄
	/// </summary>
    private List<TransactionRecord> NonVerifiedTransactions
    {
		get { return nonVerifiedTransactions; }
		set { nonVerifiedTransactions = value;}
    }
	#endregion
	#region API區
    public void DownloadProducts() {

    }

	/// <summary>
	/// 查詢金流錢包中特定物品的資訊
	/// </summary>
	public void QueryProducts() 
	{
        // 設定商品清單
        List<Product> products;
        // Expects AppStoreManager.DownloadProducts to have filled ServerProductListSet; a map
        // without an AppStore entry gives an empty list, which takes the empty branch below.
        this.ProductList = AppStoreManager.Instance.ServerProductListSet.TryGetValue(PaymentKind.AppStore, out products) ? products : new List<Product>();

        if (this.ProductList.Count > 0) {
            AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/queryPrice");

            // The native query runs only on an iPhone player with debugMode off. IDs are joined
            // with '@', e.g. products a, b and c become "a@b@c".
            if (debugMode == false && Application.platform == RuntimePlatform.IPhonePlayer) {
				StringBuilder productIDSet = new StringBuilder();
                for (var i = 0 ; i < this.ProductList.Count ; i++) {
                    if (i > 0) {
                        productIDSet.Append('@');
                    }
                    productIDSet.Append(this.ProductList[i].ID);
                }

                ServerInterface.QueryProduct(productIDSet.ToString());
            } else {
				// Invoke with zero delay runs the simulation later rather than inside this call.
				this.Invoke("FakingQueryProduct", 0);
			}
		} else {
			Debug.LogWarning("Empty product list");

            // An empty list still completes the query; the empty string is the same success signal
            // that QueryProductSuccess passes.
            if (this.QueryCallback != null) {
                this.QueryCallback(string.Empty);
                this.QueryCallback = null;
            }

            ProductQueried = true;
        }
	}

	/// <summary>
	/// 模擬query
	/// </summary>
	private void FakingQueryProduct()
	{
        // Builds the same '@'-joined text that QueryProductSuccess parses, using one translated
        // string both before the price and as the third field, with LocalPrice at two decimals.
        // The parser removes as many characters as the third field holds to get back the number.
        StringBuilder productIDSet = new StringBuilder();
        for(var i = 0 ; i < this.ProductList.Count ; i++) {
            if (i > 0) {
                productIDSet.Append('@');
            }

            productIDSet.AppendFormat("{0}:" + CommonData.Instance.TranslatedString(5000612) + "{1:0.00}:" + CommonData.Instance.TranslatedString(5000612), this.ProductList[i].ID, this.ProductList[i].LocalPrice);
        }
        
		Debug.Log("FakingQueryProduct: " + productIDSet.ToString());
		this.QueryProductSuccess(productIDSet.ToString());
    }

    /// <summary>
    /// 依照ItemID進行購買
    /// </summary>
    /// <param name="itemID"></param>
    public void PurchaseItem(string itemID)
    {
        // Cleared here and set back to true by PurchaseFailed, PurchaseSuccessful and
        // OnPurchaseVerifyFinish.
        GameApp.Instance.SendLeaveResumeMsg = false;
        // Only one purchase may be open. A second request fails at once through the callback and
        // does not touch the product already in progress.
        if (this.transactingProduct != null) {
            Debug.LogWarning(string.Format("The transaction already existed"));

            if (this.PurchaseCallback != null) {
                this.PurchaseCallback(new Dictionary<string, string>(), "5000615"); // 購買失敗
                this.PurchaseCallback = null;
            }
            return;
        }

        // Looks the ID up in the list loaded by QueryProducts; an ID that is not in the list is
        // reported as a failure below.
        this.transactingProduct = this.ProductList.FirstOrDefault(x => x.ID == itemID);
        if (this.transactingProduct != null) {
            AppStoreManager.Instance.ShowConnectingDialog(true, "appStore/purchase");
            // Same platform rule as QueryProducts; on the simulated path FakingPurchase completes
            // the purchase before this call returns.
            if (debugMode == false && Application.platform == RuntimePlatform.IPhonePlayer) {
                ServerInterface.PurchaseItem(itemID);
            } else {
				this.FakingPurchase(itemID);
			}
		} else {
			Debug.LogWarning(string.Format("{0} does not exist!!!", itemID));

			if (this.PurchaseCallback != null) {
                this.PurchaseCallback(new Dictionary<string, string>(), "5000615"); // 購買失敗
                this.PurchaseCallback = null;
            }
		}
	}

    /// <summary>
    /// 後端伺服器的驗證完畢
    /// </summary>
    public void OnPurchaseVerifyFinish()
    {
        // Only restores the flag and closes the purchase dialog; transactingProduct and the
        // callback are left as they are.
        Debug.LogWarning("OnPurchaseVerifyFinish");

        GameApp.Instance.SendLeaveResumeMsg = true;
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
    }
	#endregion

	#region Callback
	/// <summary>
	/// 模擬購買成功
	/// </summary>
	public void FakingPurchase(string itemID)
	{
		// Reports success with store "editor" and the product ID in place of a receipt, then
		// clears the transaction as PurchaseSuccessful does, but records nothing in
		// nonVerifiedTransactions.
		Debug.LogWarning ("FakingPurchase");

		Dictionary<string, string> extension = new Dictionary<string, string> { { "store", "editor" }, { "productId", itemID } };
		this.PurchaseCallback(extension, string.Empty);
		this.PurchaseCallback = null;

        this.transactingProduct = null;
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
    }

    public void PurchaseFailed()
    {
		// Clears the transaction so a new PurchaseItem can start, after the error code has reached
		// the callback.
		Debug.LogWarning("Failed to purchase");

        GameApp.Instance.SendLeaveResumeMsg = true;
        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/purchase");
        if (this.PurchaseCallback != null) {
            this.PurchaseCallback(new Dictionary<string, string>(), "5000615"); // 購買失敗
            this.PurchaseCallback = null;
        }

        this.transactingProduct = null;
    }

    /// <summary>
    /// 購買成功後獲取伺服器簽署
    /// </summary>
    /// <param name="code"></param>
    public void PurchaseSuccessful(string code)
    {
		// Queues the receipt with the product and the UTC time before notifying the caller, so the
		// record already exists when the callback runs; the platform is None on anything other
		// than an iPhone player.
		Debug.Log("base4 reciept is " + code);
		
        GameApp.Instance.SendLeaveResumeMsg = true;

		TransactionRecord transaction = new TransactionRecord();
		if (Application.platform == RuntimePlatform.IPhonePlayer) {
			transaction.platform = PaymentKind.AppStore;
		} else {
			transaction.platform = PaymentKind.None;
		}
		transaction.time = DateTime.UtcNow;
		transaction.product = this.transactingProduct;
        transaction.data = code;

        if (nonVerifiedTransactions == null) {
            nonVerifiedTransactions = new List<TransactionRecord>();
        }
        nonVerifiedTransactions.Add(transaction);

        // The callback receives store "apple" and the receipt as "code"; an empty error string
        // means success.
        if (this.PurchaseCallback != null) {
            Dictionary<string, string> extension = new Dictionary<string, string> { { "store", "apple" }, { "code", code } };
		    PurchaseCallback(extension, string.Empty);
            this.PurchaseCallback = null;
        }

        this.transactingProduct = null;
	}
	#endregion

	#region iFacebook callback functions listed here
	/// <summary>
	/// 物品ID查詢成功
	/// </summary>
	/// <param name="data">string形式的JSON</param>
	public void QueryProductSuccess(string data)
	{
		// Splits the data on '@' into entries and each entry on ':'. Entries with fewer than three
		// fields, or with an ID not in ProductList, are skipped without error.
		Debug.Log ("QueryProductSuccess : " + data);

        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");
        string[] lines = data.Split(new char[] { '@' });
		foreach (string line in lines) {
			string[] splitList = line.Split (new char[]{ ':' });
			if (splitList.Length < 3) {
				continue;
			}

			// 透過ID查找本地Item資訊
			AppStore.Product product = this.ProductList.FirstOrDefault(x => x.ID == splitList[0]);
			if (product != null) {
				// 判斷本地與遠端的金額是否統一
				double localPrice = product.Price;
				NumberStyles styles = NumberStyles.Float // parse numbers in exponential notation
					| NumberStyles.AllowThousands        // parse comma
					| NumberStyles.AllowParentheses      // parse parenthesis
					| NumberStyles.AllowCurrencySymbol   // parse currency symbola
					| NumberStyles.AllowLeadingWhite     // trim space on header
					| NumberStyles.AllowTrailingWhite;   // trim space on tail
				// Removes as many leading characters from the second field as the third field
				// holds, e.g. fields "gem1", "$4.99", "$" give "4.99" and a LocalPrice of 4.99; a
				// shorter second field is parsed whole. Parsing uses the current culture, and on
				// failure LocalPrice falls back to the integer Price, while PriceString always
				// keeps the full second field.
				string priceString = splitList[1].Length >= splitList[2].Length ? splitList[1].Substring(splitList[2].Length) : splitList[1];
				try {
					localPrice = double.Parse(priceString, styles);
				} catch (FormatException) {
					Debug.LogWarning(string.Format("Unable to parse '{0}' with styles {1}.", priceString, styles.ToString()));
				}

				product.LocalPrice = (float)localPrice;
				product.PriceString = splitList [1];
			}
		}
		
		// Set even when no entry matched; the one-shot callback then receives an empty string for
		// success.
		this.ProductQueried = true;

        if (this.QueryCallback != null)
        {
            this.QueryCallback(string.Empty);
            this.QueryCallback = null;
        }
    }

	public void QueryProductFailed(string data)
	{
		// In debugMode a native failure is replaced by simulated prices, provided products exist;
		// otherwise the dialog closes and the callback receives the load-failure code.
		if (debugMode && this.ProductList.Count > 0) {
			this.FakingQueryProduct ();
			return;
		}

		Debug.Log ("AppStore QueryProductFailed : " + data);

        AppStoreManager.Instance.ShowConnectingDialog(false, "appStore/queryPrice");

        if (this.QueryCallback != null) {
            this.QueryCallback("5000617"); // 讀取物品訊息失敗
            this.QueryCallback = null;
        }
    }
	#endregion
}
