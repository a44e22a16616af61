/*
 * Shows a card's head icon, camp badge and frame, and can switch all three to grayscale copies
 * when IsDefaultImage is set false. SetUp has to run first: it records the card ID, asks the
 * shared ABAssetModel to load the icon, and wires the attached UIButton to OnBtnGeneral. The load
 * callbacks then store the texture that the IsDefaultImage setter reads. Gray textures are built
 * once and kept in static caches shared by every instance: icons keyed by card ID, camps keyed by
 * camp ID, and one gray frame. A click walks to the last card in the ID run and either shows a tip
 * or opens the card info page for that card.
 */
using System.Collections.Generic;
using UnityEngine;

public class CardViewer : MonoBehaviour
{
    /// <summary>
    /// Signature of the handler that OnClicked raises with this viewer.
    /// </summary>
    public delegate void EventClicked(CardViewer cardViewer);

    public Shader m_DefaultShader;
    public Shader m_DrawGrayShader;
    public UITexture m_IconTexture;
    public UITexture m_CampTexture;
    public UITexture m_FrameTexture;
    public Texture2D m_FrameDefaultTexture;
    /// <summary>
    /// Indexed by camp ID minus one, so camp 1 uses element 0; the list needs an entry for every
    /// camp ID that the card table uses.
    /// </summary>
    public List<Texture2D> m_CampTextureList = new List<Texture2D>();
    /// <summary>
    /// Parent for the tip that OnBtnGeneral instantiates; CharacterIntroViewer.AddSlot sets it to
    /// its own game object.
    /// </summary>
    public GameObject m_MessageBoxRoot;
    public EventClicked m_EventClicked;
    private int m_LastCardID;
    private bool m_IsDefaultImage = true;
    private string m_LastLoadPath = string.Empty;

    /// <summary>
    /// One loader serves all viewers, and each viewer reads back its own icon by m_LastLoadPath
    /// when a load completes.
    /// </summary>
    private static ABAssetModel s_AssetModel = new ABAssetModel();

    public static ABAssetModel AssetModel 
    {
        get 
        { 
            return s_AssetModel; 
        }
    }

    /// <summary>
    /// These caches are static and nothing here clears them, so each card or camp is converted to
    /// gray at most once per process.
    /// </summary>
    private static Dictionary<int, Texture2D> s_IconGrayTextureBuffer = new Dictionary<int, Texture2D>();
    private static Dictionary<int, Texture2D> s_CampGrayTextureBuffer = new Dictionary<int, Texture2D>();
    private static Texture2D s_FrameGrayTexture = null;
    private Texture2D m_GrayTexture;
    private Texture2D m_CurTexture;
    /// <summary>
    /// Set by the error callback and cleared by each SetUp.
    /// </summary>
    private bool m_LoadHasError = false;
    private int m_LoadRetryCon = 0;


    /// <summary>
    /// 取得與卡片ID
    /// </summary>
    public int CardID 
    {
        get { return m_LastCardID; }
    }


    public bool IsDefaultImage
    {
        get
        {
            return m_IsDefaultImage;
        }

        // Textures are reapplied on every set, not only when the value changes. The gray icon is
        // fetched or generated only when an icon has already loaded into m_CurTexture, and the
        // card must exist in CardInfoTable for the camp lookup.
        set
        {
            m_IsDefaultImage = value;

            if (m_CurTexture != null)
            {
                if (s_IconGrayTextureBuffer.ContainsKey(m_LastCardID) == true)
                {
                    m_GrayTexture = s_IconGrayTextureBuffer[m_LastCardID];
                }
                else
                {
                    s_IconGrayTextureBuffer.Add(m_LastCardID, _GenerateGrayTexture(m_CurTexture));
                    m_GrayTexture = s_IconGrayTextureBuffer[m_LastCardID];
                }
            }

            int campID = CommonData.Instance.CardInfoTable.Data[m_LastCardID].Camp;

            if (s_CampGrayTextureBuffer.ContainsKey(campID) == false)
            {
                s_CampGrayTextureBuffer.Add(campID, _GenerateGrayTexture(m_CampTextureList[campID - 1]));
            }

            // True shows the original icon, camp and frame; false shows the gray versions and
            // builds the shared gray frame the first time it is needed.
            if (value == true)
            {
                m_IconTexture.mainTexture = m_CurTexture;
                m_CampTexture.mainTexture = m_CampTextureList[campID - 1];
                m_FrameTexture.mainTexture = m_FrameDefaultTexture;
            }
            else
            {
                m_IconTexture.mainTexture = m_GrayTexture;
                m_CampTexture.mainTexture = s_CampGrayTextureBuffer[campID];

                if (s_FrameGrayTexture == null)
                {
                    s_FrameGrayTexture = _GenerateGrayTexture(m_FrameDefaultTexture);
                }
                m_FrameTexture.mainTexture = s_FrameGrayTexture;
            }
        }
    }

	// Use this for initialization
	void Start() 
    {
	}

	// Update is called once per frame
	void Update() 
    {
	}

    /// <summary>
    /// 設定cardViewer資料
    /// </summary>
    /// <param name="cardID"></param>
    public void SetUp(int cardID)
    {
        // Unknown card IDs are ignored, and the viewer keeps its previous card, path and textures.
        if (CommonData.Instance.CardAppearanceTable.Data.ContainsKey(cardID) == false)
        {
            return;
        }

        m_LastCardID = cardID;
        m_LoadHasError = false;
        // Cleared so that the previous card's icon is not treated as loaded for the new ID.
        m_CurTexture = null;
        string texPath = CommonData.Instance.CardAppearanceTable.Data[cardID].HeadIcon;
        string fullPath = "Texture/Icon/";

        // Kept as the key that the completion callback later uses to fetch the asset; for example,
        // a HeadIcon of "abc" gives "Texture/Icon/abc".
        m_LastLoadPath = fullPath + texPath;

        ABAssetModel.Listener listener = new ABAssetModel.Listener();
        listener.onLoadComplete = _LoadIconTextureComplete;
        listener.onLoadError = _LoadIconTextureError;

        List<string> loadList = new List<string>();
        loadList.Add(m_LastLoadPath);
        s_AssetModel.InceptTask(loadList, listener, false);

        UIButton uiButton = gameObject.GetComponent<UIButton>();
        // Cleared first so that repeated SetUp calls leave exactly one OnBtnGeneral handler on the
        // button.
        uiButton.onClick.Clear();
        EventDelegate.Add(uiButton.onClick, new EventDelegate.Callback(OnBtnGeneral));
    }


    /// <summary>
    /// 卡片按了一下
    /// </summary>
    private void OnBtnGeneral()
    {
        bool backToWeaponPage = false;
        int testID = m_LastCardID;

        // Walks forward from the current ID through at most 100 consecutive IDs present in
        // CardInfoTable and keeps the last one. With 1001–1003 present and 1004 absent, testID
        // ends as 1003; if m_LastCardID itself is absent, testID stays unchanged.
        for (int i = 0; i < 100; i++)
        {
            int nextWeaponID = m_LastCardID + i;

            if (!CommonData.Instance.CardInfoTable.Data.ContainsKey(nextWeaponID))
            {
                break;
            }
            testID = nextWeaponID;
        }

        // The info page opens only when that card has a collection entry with a nonzero
        // Version_series; otherwise a translated tip appears under m_MessageBoxRoot.
        if (CommonData.Instance.CollectionDataTable.Data.ContainsKey(testID) && CommonData.Instance.CollectionDataTable.Data[testID].Version_series != 0)
        {
            backToWeaponPage = true;
        }

        if (!backToWeaponPage)
        {
            GameObject TipTextPrefab = Resources.Load("UILocal/Prefabs/AllTipLabel") as GameObject;
            AllTip TipText = (Instantiate(TipTextPrefab) as GameObject).GetComponent<AllTip>();
            TipText.ShowTip(CommonData.Instance.TranslatedString(5066431));

            TipText.gameObject.transform.parent = m_MessageBoxRoot.transform;
            TipText.gameObject.transform.localPosition = Vector3.zero;
            TipText.gameObject.transform.localRotation = new Quaternion(0.0f, 0.0f, 0.0f, 1.0f);
            TipText.gameObject.transform.localScale = Vector3.one;

            return;
        }

        // Needs a UICardInfoPage object named "UICardInfoPage(Clone)" in the scene. That page is
        // hidden, the top page is popped, and the page is then refilled with a generated default
        // card for testID whose SurpassTimes sits ten above the player's WakeupStarLimit.
        UICardInfoPage cardInfoPage = GameObject.Find("UICardInfoPage(Clone)").GetComponent<UICardInfoPage>();
        if (cardInfoPage != null)
        {
            cardInfoPage.FakeHiding();
        }

        Main.Instance.PageManager.PopPage();

        Game.Card card = MainUIGeneral.GenerateDefaultCard(testID, true);
        card.SurpassTimes = Game.GameApp.Instance.SelfData.WakeupStarLimit + 10;
        cardInfoPage.AtlasCardInfo(card, false, false);
    }

    /// <summary>
    /// 載入內容完成
    /// </summary>
    /// <param name="index"></param>
    private void _LoadIconTextureComplete(int index)
    {
        // While an error has been recorded and m_LoadRetryCon is positive, each completion is
        // consumed and decrements the counter instead of applying the icon.
        if (m_LoadHasError && m_LoadRetryCon > 0)
        {
            m_LoadRetryCon--;
            return;
        }

        // The icon is read back from the shared model by path, not by index, and is applied only
        // when it is a Texture2D.
        Texture2D tex = s_AssetModel.GetAsset(m_LastLoadPath) as Texture2D;
        if (tex != null)
        {
            m_IconTexture.mainTexture = tex;
            m_CurTexture = tex;
        }
    }

    private void _LoadIconTextureError(int index, string error)
    {
        // Only records the failure; the icon keeps whatever texture it already had.
        m_LoadHasError = true;
    }

    /// <summary>
    /// 將圖片切換成灰階
    /// </summary>
    /// <param name="srcTexture"></param>
    /// <returns></returns>
    private Texture2D _GenerateGrayTexture(Texture2D srcTexture)
    {
        Texture2D tex = null;
        // Each pixel becomes r = g = b = 0.299R + 0.587G + 0.114B, truncated to a byte, and keeps
        // its alpha; pure red (255,0,0) gives 76. The index j + i*width writes pixels in the same
        // order GetPixels32 returns them, so the copy has the source's layout and wrap mode.
        Color32[] pixels = srcTexture.GetPixels32();
        tex = new Texture2D(srcTexture.width, srcTexture.height);
        tex.wrapMode = srcTexture.wrapMode;
        Color32[] param = new Color32[srcTexture.width * srcTexture.height];

        for (int i = 0; i < srcTexture.height; ++i)
        {
            for (int j = 0; j < srcTexture.width; j++)
            {
                int index = (j + (i * srcTexture.width));
                byte gray = (byte)(0.299f * pixels[index].r +
                    0.587f * pixels[index].g +
                    0.114f * pixels[index].b);

                param[index].r = gray;
                param[index].g = gray;
                param[index].b = gray;
                param[index].a = pixels[index].a;
            }
        }

        tex.SetPixels32(param);
        tex.Apply();

        return tex;
    }

    /// <summary>
    /// 點選了
    /// </summary>
    public void OnClicked()
    {
        // Raises m_EventClicked only when a handler is set; CharacterIntroSlot sets it so that
        // viewer clicks become slot clicks.
        if (m_EventClicked != null)
        {
            m_EventClicked(this);
        }
    }
}
