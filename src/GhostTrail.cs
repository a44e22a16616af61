/*
 * Builds a pool of copies of a CutModel's part object and, while playing, poses one copy like the
 * character at that moment, leaving a trail of afterimages. _Init runs once, from Awake or the
 * first Play. It takes the bone names and part object from the CutModel, fills the pool, caches
 * the character's bones by name and then destroys the CutModel. An animation event or
 * CreateGhostTrail turns its settings into a GhostGenParam and hands it to Play. Update then
 * spawns a ghost each time fGenTimeStep passes, fades each one after fAliveTime and deactivates
 * it, while Stop halts spawning and Clear also hides every ghost.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 用於產生分身樣本的系統(ver.1.0.1~)
/// 需要掛一個當作基礎組件用的GameObject的(請設定好Layer，過場時揪出來)
/// </summary>
public class GhostTrail : MonoBehaviour
{
    public class GhostGenParam
    {
		/// <summary>
		/// Most ghosts shown at once; when Update counts this many active, it removes the oldest
		/// before spawning.
		/// </summary>
		public int		iCount;				
		/// <summary>
		/// Channels on a 0-1 scale; a red channel above 1 switches to the texture shader and the
		/// part's own cached colours instead of this tint.
		/// </summary>
		public Color	color;				
		/// <summary>
		/// Seconds that must be exceeded after Play or the last spawn before the next ghost
		/// appears.
		/// </summary>
		public float	fGenTimeStep;		
		public float	fAliveTime;			
		public float	fFadeOutTime;		
		/// <summary>
		/// Multiplier on the local scale of each enabled part's transform; both callers turn 0 into
		/// 1.
		/// </summary>
		public float	fScale;				
		public float	fForwardShift;		
		/// <summary>
		/// Compared exactly with the CutModel bone names; names matching none are ignored.
		/// </summary>
		public List<string> sPart = new List<string>();						
    }
	
    public class Ghosts
    {
        public GameObject               GhostObj;				// 準備要用的分身物件
        /// <summary>
        /// Grows every frame even for an idle slot and is zeroed on reuse, so among active ghosts
        /// the largest value marks the oldest.
        /// </summary>
        public float					GhostAliveTimer = 0;	// 算時間用的
        public float					GhostFadeOutTimer = 0;	// 算消失時間用的
        public bool						bGhostFadeOut = false;	// 開始FadeOut
        /// <summary>
        /// Indexed like MeshName; an entry stays null when the copy has no child of that name.
        /// </summary>
        public SkinnedMeshRenderer[]	SkinnedMeshes;			// SKinnedMeshRenderer組
    }
	
private GhostGenParam			m_Param				= new GhostGenParam();
	
    private GameObject				GhostContainer;				// 包著分身物件的容器
    private Ghosts[]				GhostObjs;					// 分身物件群

	private string[]				MeshName;					// 各部位的名稱
    private bool[]					m_bParts;					// 各部位是否要出現
    private int						m_iPartNum;					// 一個分身要有幾個部位
    private bool					m_bGenNew			= false;// 開始產生分身
    private float					m_fGenTime			= 0f;	// 已經產生分身的時間
    private float					m_fStopTime			= 0f;	// 停止產生分身的時間
    /// <summary>
    /// Multiplies every alpha _ModifyAlpha writes; callers set it and Play leaves it alone.
    /// Example: fade fraction 0.6 with maximum 0.5 gives alpha 0.3.
    /// </summary>
    private float					m_fMaxAlpha			= 1f;
    /// <summary>
    /// Overwritten by the CutModel's value in _Init.
    /// </summary>
    public int						MaxGameObjPreCached	= 10;	// 預先準備好要用的分身Object數量上限值

    private int						iPartAlive                      = 0;	// 還存在的分身數量
    /// <summary>
    /// Set at the start of _Init, even on the path that destroys the component, so _Init never runs
    /// twice.
    /// </summary>
    private bool					m_bInit						    = false;
    /// <summary>
    /// Holds the character's live transforms, not copies, so reading them at spawn gives the pose
    /// of that moment.
    /// </summary>
    private Dictionary<string, Transform> CachedTransform;		// 預先快照主角的骨架
    /// <summary>
    /// Indexed by part, then material; used when the tint's red channel is above 1.
    /// </summary>
    private Color[][]				m_MainColor;				// 主角各部位的Main Color

// -------------------------------------------------------------------------------------------------------------------------
// 算產生的節點
void Awake()
{
	if (!m_bInit)
		_Init();
}

/// <summary>
/// 動畫事件觸發
/// </summary>
/// <param name="evt"></param>
void OnEventGhostEffect(AnimationEvent evt)
{
	BscFrameData mFrameData = new BscFrameData();
	mFrameData.Deserialize(evt.stringParameter);
		
	// An IP1 of 1 starts a run; any other value hides all ghosts and stops.
	bool	bStart	= (mFrameData.IP1 == 1	) ? true : false;
	if (bStart == false)
	{
		Clear();
		return;
	}
		
	GhostTrail.GhostGenParam param	= new GhostTrail.GhostGenParam();
	param.iCount	= mFrameData.IP2;
	if(mFrameData.SP1 != string.Empty || mFrameData.SP1 != string.Empty)
	{
		// With an empty SP1, sPart stays empty and Play enables no part, so spawned ghosts render
		// nothing.
		string[] Part	= mFrameData.SP1.Split(';');
		param.sPart.Clear();
		for (int i = 0; i < Part.Length; ++i)
		{
			param.sPart.Add(Part[i]);
		}
	}
		
	if(mFrameData.SP2 != string.Empty || mFrameData.SP2 != string.Empty)
	{
		// Integer channels on a 0-255 scale, e.g. "255;128;0;128" gives tint (1, 0.5, 0) and
		// maximum alpha about 0.5; a non-integer field makes int.Parse throw, so Play is never
		// reached.
		string[] Color	= mFrameData.SP2.Split(';');
			
		if(Color.Length == 4)
		{
			param.color	= new UnityEngine.Color(int.Parse(Color[0]) / 255.0f, int.Parse(Color[1]) / 255.0f, int.Parse(Color[2]) / 255.0f);
			m_fMaxAlpha	= int.Parse(Color[3]) / 255.0f;
		}
		else if(Color.Length == 3)
		{
			param.color	= new UnityEngine.Color(int.Parse(Color[0]) / 255.0f, int.Parse(Color[1]) / 255.0f, int.Parse(Color[2]) / 255.0f);
			m_fMaxAlpha	= 1f;
		}
		else
		{
			param.color	= UnityEngine.Color.white;
			m_fMaxAlpha	= 1f;
		}
	}
	else
	{
			// With an empty SP2, m_fMaxAlpha keeps its value from the previous run.
			param.color	= UnityEngine.Color.white;
	}
		
	param.fGenTimeStep	= mFrameData.FP1;
	param.fAliveTime	= mFrameData.FP2;
	param.fFadeOutTime	= mFrameData.FP3;
	param.fScale		= mFrameData.FP5;
	// Update counts this down; 0 means spawning never stops on its own.
	m_fStopTime			= mFrameData.FP4;
		
	param.fForwardShift	= mFrameData.FP6;
		
	if (param.fScale == 0)
		param.fScale = 1;
		
	Play(param);
}

/// <summary>
/// 腳本用的Function來產生分身
/// </summary>
/// <param name="count">數量</param>
/// <param name="parts">部位</param>
/// <param name="vColor">ghost顏色(包含透明度) xyz = rgb  w = Alpha</param>
/// <param name="scale">縮放</param>
/// <param name="timeStep">產生時間間格</param>
/// <param name="aliveTime">Alive的時間</param>
/// <param name="fadeOutTime">FadeOut的時間</param>
/// <param name="stopTime">總共該停止的時間</param>
public void CreateGhostTrail(int count, string parts, Vector4 vColor, float scale, float timeStep, float aliveTime, float fadeOutTime, float stopTime)
{
    GhostGenParam param = new GhostGenParam();
            param.iCount = count;
            if (parts != string.Empty || parts != string.Empty)
            {
                string[] Part = parts.Split(';');
                param.sPart.Clear();
                for (int i = 0; i < Part.Length; ++i)
                {
                    param.sPart.Add(Part[i]);
                }
            }

            // Only rgb is divided by 255 and w is used as given; e.g. (510, 0, 0, 1) gives red 2,
            // selecting the cached colours. fForwardShift stays 0 on this path.
            param.color = new Color(vColor.x / 255.0f, vColor.y / 255.0f, vColor.z / 255.0f);
            m_fMaxAlpha = vColor.w;

            param.fGenTimeStep = timeStep;
            param.fAliveTime = aliveTime;
            param.fFadeOutTime = fadeOutTime;
            param.fScale = scale;
            m_fStopTime = stopTime;

            if (param.fScale == 0)
                param.fScale = 1;

            Play(param);
}

private void _Init()
{
    Transform myt = this.transform;
    m_bInit	= true;

    // Without a CutModel the component removes itself; m_bInit is already true, so nothing
    // retries.
    CutModel cm = myt.GetComponent<CutModel>();
    if(cm == null)
    {
        Destroy(this);
        return;
    }
	
    MaxGameObjPreCached = cm.MaxGameObjPreCached;
		
        // 初始化操作
    GhostContainer = new GameObject(name + "_Ghost");
    GhostObjs = new Ghosts[MaxGameObjPreCached];
		
        // 產生指定數量的用途，並設定好相關資訊
    m_iPartNum = cm.CutBone.Count;              //假設呼叫這個的時候會先呼叫CutModel的Awake
    MeshName = new string[m_iPartNum];
    m_bParts = new bool[m_iPartNum];			//記錄要產生哪些部位的殘影來用
    for (int i = 0; i < m_iPartNum; ++i)
    {
        MeshName[i] = cm.CutBone[i].name;
        m_bParts[i] = false;
    }

        // 產生指定數量的Ghost來準備成Cache
    for (int i = 0; i < MaxGameObjPreCached; ++i)
    {
        GhostObjs[i] = new Ghosts();
        GhostObjs[i].GhostObj = GameObject.Instantiate(myt.GetComponent<CutModel>().PartObj) as GameObject;
        GhostObjs[i].GhostObj.name = "GhostObj";
        GhostObjs[i].GhostObj.transform.parent = GhostContainer.transform;	// 把生成的Object都丟到Container裡面
        GhostObjs[i].GhostObj.SetActive(false);

        GhostObjs[i].SkinnedMeshes = new SkinnedMeshRenderer[m_iPartNum];
        for (int j = 0; j < m_iPartNum; ++j)
        {
            // A plain name makes Find search only direct children of the copy.
            Transform trans = GhostObjs[i].GhostObj.transform.Find(MeshName[j]);
            if(trans)
            {
                GhostObjs[i].SkinnedMeshes[j] = (SkinnedMeshRenderer)trans.gameObject.renderer;
                GhostObjs[i].SkinnedMeshes[j].enabled = false;
                GhostObjs[i].SkinnedMeshes[j].gameObject.layer = LayerMask.NameToLayer("Character");
                for (int k = 0; k < GhostObjs[i].SkinnedMeshes[j].materials.Length; ++k)
                {
                    GhostObjs[i].SkinnedMeshes[j].materials[k].shader = Shader.Find("Custom/RimLightAlphaTex");
                }
            }
                
        }
    }

    m_MainColor = new Color[m_iPartNum][];
    for (int i = 0; i < m_iPartNum; ++i)
    {
        // Read from the part object itself, which must still exist here because it is destroyed at
        // the end of _Init.
        SkinnedMeshRenderer fs = (SkinnedMeshRenderer)myt.GetComponent<CutModel>().PartObj.transform.Find(MeshName[i]).renderer;
        m_MainColor[i] = new Color[fs.materials.Length];
        for (int j = 0; j < fs.materials.Length; ++j)
        {
            m_MainColor[i][j] = fs.materials[j].GetColor("_Color");
        }
    }

        // cache節點
    CachedTransform = new Dictionary<string, Transform>();
    // Requires a child named Reference on this object.
    _RecursiveChildTransform(transform.FindChild("Reference"), ref CachedTransform);

        // 殺掉原本物件上的CutModel與他的obj
    Destroy(cm.PartObj);
    Destroy(cm);
}

// ------------------------------------------------------------------------------------------------------
// 每個禎都要做的事
    void Update()
    {
		if (!m_bInit)
			return;

		m_fGenTime += Time.deltaTime;
		// Counts only when a positive stop time was given; e.g. 2 ends spawning about two seconds
		// after Play, while shown ghosts still fade.
		if (m_fStopTime > 0)
		{
			m_fStopTime -= Time.deltaTime;
			if (m_fStopTime <= 0)
			{
				Stop();
			}
		}

		// 先算出目前正在顯示的分身有幾個
		iPartAlive = 0;
		for (int i = 0; i < MaxGameObjPreCached; ++i)
		{
			if (GhostObjs[i].GhostObj.activeSelf)
				iPartAlive++;
		}

		// 檢查是否有分身需要消失
		_CheckGhostToKill();

		// 檢查是否有分身物件需要產生
		if (m_fGenTime > m_Param.fGenTimeStep && m_bGenNew)
		{
			// The oldest active ghost is removed at once, without fading; e.g. iCount 3 with a 0.1
			// s step drops the first ghost when the fourth appears.
			if (iPartAlive == m_Param.iCount)
			{
				int		iMaxIndex = -1;
				float	fMaxAlive = float.MinValue;
				for (int i = 0; i < MaxGameObjPreCached; ++i)
				{
					// 记录所有Ghost对象中，生存时间最长的一个，准备杀掉
					float fAliveTime = GhostObjs[i].GhostAliveTimer;
					if (GhostObjs[i].GhostObj.activeSelf && fAliveTime > fMaxAlive)
					{
						iMaxIndex = i;
						fMaxAlive = fAliveTime;
					}
				}

				// 杀掉生存时间最长的那个Ghost对象
				_KillGhostAt(iMaxIndex);
			}

			// The result is ignored; the timer restarts even when no slot was free.
			_GenerateOne();
			m_fGenTime = 0f;
		}
	}
	
	/// <summary>
	/// 處理目前已經存在GameObject是否超過壽命
	/// </summary>
	private void _CheckGhostToKill()
	{
		for (int i = 0; i < MaxGameObjPreCached; ++i)
		{
			GhostObjs[i].GhostAliveTimer += Time.deltaTime;
			if (GhostObjs[i].GhostObj.activeSelf && GhostObjs[i].GhostAliveTimer >= m_Param.fAliveTime)
			{// 假如存活時間已經到了，就開始fade掉
				GhostObjs[i].bGhostFadeOut = true;
			}

			if (GhostObjs[i].bGhostFadeOut)
			{
			// Remaining fraction of the fade, e.g. fFadeOutTime 0.5 after 0.2 s gives 0.6; Min
			// keeps it from going below 0.
			float fNormalizedScale	= 1.0f - (Mathf.Min(GhostObjs[i].GhostFadeOutTimer, m_Param.fFadeOutTime) / m_Param.fFadeOutTime);
			for (int j = 0; j < m_iPartNum; ++j)
			{
				_ModifyAlpha(j, GhostObjs[i].SkinnedMeshes[j], Mathf.Lerp(0f, 1f, fNormalizedScale));
			}
				
			if (GhostObjs[i].GhostFadeOutTimer >= m_Param.fFadeOutTime)
			{
				_KillGhostAt(i);
			}
			GhostObjs[i].GhostFadeOutTimer += Time.deltaTime;
		}
		}
	}
	
	/// <summary>
	/// 處理需要把目前存存的分身的消除掉
	/// </summary>
	private void _KillGhostAt(int index)
	{
		GhostObjs[index].GhostAliveTimer		= 0f;
		GhostObjs[index].GhostFadeOutTimer	= 0f;
		GhostObjs[index].bGhostFadeOut		= false;
		GhostObjs[index].GhostObj.SetActive(false);
		for (int i = 0; i < m_iPartNum; ++i)
		{
			if (GhostObjs[index].SkinnedMeshes[i])
				GhostObjs[index].SkinnedMeshes[i].enabled = false;
		}
	}

	/// <summary>
	/// 產生一個分身
	/// </summary>
	/// <returns>有沒有產生分身，因為可能集滿10個分身，所以有可能不會成功</returns>
	private bool _GenerateOne()
	{
		GameObject goalObj	= null;
		int goalIndex		= -1;
		for (int i = 0; i < GhostObjs.Length; ++i)
		{
			if (GhostObjs[i].GhostObj.activeSelf == false)
			{
				goalObj		= GhostObjs[i].GhostObj;
				goalIndex	= i;
				break;
			}
		}
		if (goalObj == null)
			return false;


		goalObj.SetActive(true);
		// Bones are posed in world space first and the root moved afterwards, so the shift carries
		// the whole posed copy along.
		_ModifyGhostTransform(goalObj.transform.FindChild("Reference"));
		goalObj.transform.position	= goalObj.transform.position + transform.forward * m_Param.fForwardShift;

		for (int i = 0; i < m_iPartNum; ++i)
		{
			if (m_bParts[i])
			{
				GhostObjs[goalIndex].SkinnedMeshes[i].enabled = true;
				// Red above 1 picks the texture shader, otherwise the plain alpha shader; unlisted
				// parts stay disabled.
				if(m_Param.color.r > 1 )
				{
					for(int j = 0; j < GhostObjs[goalIndex].SkinnedMeshes[i].materials.Length;++j)
					{
						GhostObjs[goalIndex].SkinnedMeshes[i].materials[j].shader = Shader.Find("Custom/RimLightAlphaTex");
					}
				}
				else
				{
					for(int j = 0; j < GhostObjs[goalIndex].SkinnedMeshes[i].materials.Length;++j)
					{
						GhostObjs[goalIndex].SkinnedMeshes[i].materials[j].shader = Shader.Find("Custom/RimLightAlpha");
					}
				}
				_ModifyAlpha(i, GhostObjs[goalIndex].SkinnedMeshes[i], 1f);
			}
		}
		// Needed because the age kept growing while the slot was idle.
		GhostObjs[goalIndex].GhostAliveTimer = 0f;
		return true;
	}

	/// <summary>
	/// 淡出
	/// </summary>
	/// <param name="mr">MeshRenderer</param>
	/// <param name="alpha">alpha斌值</param>
	private void _ModifyAlpha(int partNum, SkinnedMeshRenderer mr, float alpha)
	{
			Color color = mr.material.GetColor("_Color");
			color = m_Param.color;
            
			// Tint mode clamps rgb and writes one colour to every material; otherwise each
			// material gets its cached main colour by index, which lines up because ghosts and
			// cache come from the same part object.
			if(color.r <= 1 )
			{
				color.r = Mathf.Clamp(color.r, 0f, 1f);
				color.g = Mathf.Clamp(color.g, 0f, 1f);
				color.b = Mathf.Clamp(color.b, 0f, 1f);
				color.a = alpha * m_fMaxAlpha;
				for(int i = 0; i < mr.materials.Length;++i)
				{
					mr.materials[i].SetColor("_Color", color);
				}
			}
			else
			{
				for(int i = 0; i < mr.materials.Length;++i)
				{
					color = m_MainColor[partNum][i];
					color.a = alpha * m_fMaxAlpha;
					mr.materials[i].SetColor("_Color", color);
				}
			}
	}

	/// <summary>
	/// 更新分身模型(因為模型會動)
	/// </summary>
	/// <param name="ghostTrans">Ghost上的Reference節點</param>
	private void _ModifyGhostTransform(Transform ghostTrans)
	{
		List<Transform> trans = new List<Transform>();
		// Filled parent before child, so each child is placed after its parent and no later parent
		// move drags it.
		_RecursiveChildTransform(ghostTrans, ref trans);
		
		for (int i = 0; i < trans.Count; ++i)
		{
			// Ghost bones without a live counterpart of that name keep their placement.
			if(!CachedTransform.ContainsKey(trans[i].name) || CachedTransform[trans[i].name] == null)
				continue;
			trans[i].position	= CachedTransform[trans[i].name].position;
			trans[i].rotation	= CachedTransform[trans[i].name].rotation;
			trans[i].localScale	= CachedTransform[trans[i].name].localScale;

			for (int j = 0; j < m_iPartNum; ++j)
			{
				if (trans[i].name == MeshName[j] && m_bParts[j])
				{
					// E.g. fScale 1.2 on an enabled part whose copied local scale is 1 gives 1.2.
					trans[i].localScale *= m_Param.fScale;
				}
			}
		}
	}

	private void _RecursiveChildTransform(Transform t, ref List<Transform> trans)
	{
		trans.Add(t);
		for (int i = 0; i < t.childCount; ++i)
		{
			_RecursiveChildTransform(t.GetChild(i), ref trans);
		}
	}
	
	
	private void _RecursiveChildTransform(Transform t, ref Dictionary<string, Transform> trans)
	{
		// When names repeat, the transform visited last keeps the key.
		trans[t.name] = t;
		for (int i = 0; i < t.childCount; ++i)
		{
			_RecursiveChildTransform(t.GetChild(i), ref trans);
		}
	}
	
	/// <summary>
	/// 開始產生分身
	/// </summary>
	public void Play(GhostGenParam param)
	{
		// Covers a call made before Awake has run, as on an inactive object.
		if (!m_bInit)
			_Init();

		m_Param		= param;
		m_bGenNew	= true;
		// Delays the first ghost by one step after Play.
		m_fGenTime	= 0f;
		
		// Parts from an earlier run are cleared before the new names are matched.
		for (int i = 0; i < m_iPartNum; ++i)
		{
			m_bParts[i] = false;
		}
		
		for (int i = 0; i < m_iPartNum; ++i)
		{
			for (int j = 0; j < m_Param.sPart.Count; ++j)
			{
				if (m_Param.sPart[j] == MeshName[i])
				{
					m_bParts[i] = true;
				}
			}
		}
	}
	
	/// <summary>
	/// 停止產生分身
	/// </summary>
	public void Stop()
	{
		// Existing ghosts keep ageing and fading in Update.
		m_bGenNew	= false;
	}
	
	public void Reset()
	{
	}
	
	/// <summary>
	/// 清除
	/// </summary>
	public void Clear()
	{
		Stop();
		// Null when _Init has not run or stopped for lack of a CutModel.
		if (GhostObjs == null)
			return;
		for (int i = 0; i < GhostObjs.Length; ++i)
		{
			if (!GhostObjs[i].GhostObj)
				continue;
			// Hidden at once, without fading or resetting timers.
			GhostObjs[i].GhostObj.SetActive(false);
			for (int j = 0; j < m_iPartNum; ++j)
			{
				GhostObjs[i].SkinnedMeshes[j].enabled = false;
			}
		}
	}
	

	void OnEnable()
	{
	}

	void OnDisable()
	{
		// Spawning stays off afterwards until Play is called again.
		Clear();
	}
	
	void OnDestroy()
	{
		// The container was created at the scene root, not under this object, so it has to be
		// removed here.
		if (GhostContainer != null)
			Destroy(GhostContainer);
	}
}
