/*
 * Drives a six-slot battle HUD: slots 0 to 2 are the player's main character and two members, and
 * slots 3 to 5 mirror them for the enemy side. Start calls findObjects, which resolves every bar,
 * head, frame and marker by child name and binds each slot's MP bar to a pair of delegates. After
 * that, callers push HP, SP, DS and special-state values by slot index, and ShowCharState fills in
 * portraits. In PvP, updates to the player's own slots are also sent to the remote peer with the
 * index shifted by 3, so the peer draws them in its enemy slots. ChangePlayer and
 * ChangeCrossPvpPlayer swap portrait visuals between slots, and ChangePlayer also swaps special
 * states.
 */
using System;
using UnityEngine;

public class HUDPlayerState : MonoBehaviour
{
	/// <summary>
	/// Found lazily by tag in ShowCharState. ChangePlayer, ChangeCrossPvpPlayer and the deferred
	/// HUD refresh read it without a check, so ShowCharState must run before them.
	/// </summary>
	private TELRIRELMainController _pMainController;

	public delegate void OnFlaotChange(float _fValue);

	public delegate void OnIntChange(int _iValue);

	public delegate void OnIntPercentage(int _iValue, int _iMax);

	/// <summary>
	/// The chip and percentage delegates come in pairs, one pair per slot in slot order.
	/// findObjects binds them to the SetChipNumber and SetMPPercentage methods of the HUDMPBar it
	/// finds for that slot. CharSP picks the pair by StateIdx.
	/// </summary>
	public HUDPlayerState.OnIntChange OnChangeMPchip;

	public HUDPlayerState.OnIntPercentage OnChangeMPPercentage;

	public HUDPlayerState.OnIntChange OnChangeMPchip2;

	public HUDPlayerState.OnIntPercentage OnChangeMPPercentage2;

	public HUDPlayerState.OnIntChange OnChangeMPchip3;

	public HUDPlayerState.OnIntPercentage OnChangeMPPercentage3;

	public HUDPlayerState.OnIntChange OnChangeEnemyMPchip;

	public HUDPlayerState.OnIntPercentage OnChangeEnemyMPPercentage;

	public HUDPlayerState.OnIntChange OnChangeEnemyMPchip2;

	public HUDPlayerState.OnIntPercentage OnChangeEnemyMPPercentage2;

	public HUDPlayerState.OnIntChange OnChangeEnemyMPchip3;

	public HUDPlayerState.OnIntPercentage OnChangeEnemyMPPercentage3;

	/// <summary>
	/// Child object names of the six slot roots, in slot order; findObjects indexes every six-entry
	/// name array below by the same slot number.
	/// </summary>
	public string[] _HUDStateStr = new string[]
	{
		"HUD_MainPlayer",
		"HUD_Member1",
		"HUD_Member2",
		"HUD_EnemyMainPlayer",
		"HUD_EnemyMember1",
		"HUD_EnemyMember2"
	};

	/// <summary>
	/// Index 0 is the player's main portrait and index 1 the enemy's. This two-entry layout matches
	/// _spMainHead, _spMainFrame and _spMainQuality.
	/// </summary>
	public string[] _MainHeadPicStr = new string[]
	{
		"HUD_Main_Head",
		"HUD_EnemyMain_Head"
	};

	public string[] HPBarStr = new string[]
	{
		"HUD_Main_HP",
		"HUD_Member1_HP",
		"HUD_Member2_HP",
		"HUD_EnemyMain_HP",
		"HUD_EnemyMember1_HP",
		"HUD_EnemyMember2_HP"
	};

	public string[] DSBarStr = new string[]
	{
		"HUD_Main_DS",
		"HUD_Member1_DS",
		"HUD_Member2_DS",
		"HUD_EnemyMain_DS",
		"HUD_EnemyMember1_DS",
		"HUD_EnemyMember2_DS"
	};

	public string[] HPBarShellStr = new string[]
	{
		"HUD_Main_HP_shell",
		"HUD_Member1_HP_shell",
		"HUD_Member2_HP_shell",
		"HUD_EnemyMain_HP_shell",
		"HUD_EnemyMember1_HP_shell",
		"HUD_EnemyMember2_HP_shell"
	};

	public string[] DSBarShellStr = new string[]
	{
		"HUD_Main_DS_shell",
		"HUD_Member1_DS_shell",
		"HUD_Member2_DS_shell",
		"HUD_EnemyMain_DS_shell",
		"HUD_EnemyMember1_DS_shell",
		"HUD_EnemyMember2_DS_shell"
	};

	/// <summary>
	/// Amount of max SP that makes up one MP chip. With the value 1000, a max SP of 3500 shows 3
	/// chips.
	/// </summary>
	public static int unitMp = 1000;

	public string[] HUD_SP_BarStr = new string[]
	{
		"HUD_Main_SP_Bar",
		"HUD_Member1_SP_Bar",
		"HUD_Member2_SP_Bar",
		"HUD_EnemyMain_SP_Bar",
		"HUD_EnemyMember1_SP_Bar",
		"HUD_EnemyMember2_SP_Bar"
	};

	public string[] HUDPvpWin = new string[]
	{
		"win1",
		"win2",
		"win3"
	};

	/// <summary>
	/// Frame sprite per camp, indexed directly by the camp argument of ShowCharState, so camp must
	/// be 0 to 4. Camp 0 maps to an empty name.
	/// </summary>
	private static string[] _sCamp = new string[]
	{
		string.Empty,
		"k02_p19_1",
		"k02_p20_1",
		"k02_p21_1",
		"k02_p18_1"
	};

	public string _MainPlayerMPValue = "HUD_MP_Value";

	public string _MainPlayerMPCell = "HUD_MP_Back";

	/// <summary>
	/// Starts at 6 but is overwritten with the chip count of whichever slot CharSP handled last. It
	/// is shared state, not per slot.
	/// </summary>
	public int _MPCellUnit = 6;

	public string[] _MainBackground = new string[]
	{
		"HUD_MainBackgroud",
		"HUD_EnemyMainBackgroud"
	};

	protected UITexture[] _spMainHead = new UITexture[2];

	protected UISprite[] _spMainFrame = new UISprite[2];

	protected UISprite[] _spMainQuality = new UISprite[2];

	protected UIFilledSprite[] _fspHPBar = new UIFilledSprite[6];

	protected UIFilledSprite[] _fspDSBar = new UIFilledSprite[6];

	protected UISprite[] _fHPShell = new UISprite[6];

	protected UISprite[] _fDSShell = new UISprite[6];

	protected HUDMPBar[] _cmpUIMP = new HUDMPBar[6];

	protected UISprite[] _spPvpWin = new UISprite[6];

	protected UISprite[] _spMainBackground = new UISprite[2];

	protected HUDSpecialState[] _pState = new HUDSpecialState[6];

	/// <summary>
	/// One entry per slot, created for all six in findObjects. Only slots 1, 2, 4 and 5 get head,
	/// frame and quality components; the main slots use the _spMain arrays instead.
	/// </summary>
	internal HUDMember[] _Member = new HUDMember[6];

	internal GameObject[] _goStateObj = new GameObject[6];

	/// <summary>
	/// Returns the last fill set by CharHP for that slot, so it reflects the most recent ratio
	/// pushed, not a live character value.
	/// </summary>
	public float GetCharHPRatio(int StateIdx)
	{
		return this._fspHPBar[StateIdx].fillAmount;
	}

	public void CharHP(int iHP, int iMaxHP, int StateIdx, bool sendRemoteMessage = true)
	{
		// Only the player's own slots (0 to 2) are forwarded, and only in PvP with a live
		// controller. Index 0 arrives remotely as 3, the enemy main slot. Remote callers can pass
		// sendRemoteMessage false to avoid echoing it back.
		if (StateIdx < 3 && sendRemoteMessage && TELRIRELMainController.pvp && PvpController.Instance)
		{
			PvpController.Instance.SendRemoteMessage(string.Format("{{\"CharHP\":[{0},{1},{2}]}}", iHP, iMaxHP, StateIdx + 3), RPCMode.Others);
		}
		// Float division keeps the fraction, so 250 of 1000 HP gives a fill of 0.25.
		this._fspHPBar[StateIdx].fillAmount = iHP / (float)iMaxHP;
	}

	public float MainPlayerHPRatio
	{
		get
		{
			return this._fspHPBar[0].fillAmount;
		}
	}

	public void CharSP(int iSP, int iMaxSP, int StateIdx, bool sendRemoteMessage = true)
	{
		if (StateIdx < 3 && sendRemoteMessage && TELRIRELMainController.pvp && PvpController.Instance)
		{
			PvpController.Instance.SendRemoteMessage(string.Format("{{\"CharSP\":[{0},{1},{2}]}}", iSP, iMaxSP, StateIdx + 3), RPCMode.Others);
		}
		// Integer division drops the remainder: max SP 3500 gives 3 chips, and 800 gives 0, which
		// _MPChanged raises to 1.
		this._MPCellUnit = iMaxSP / HUDPlayerState.unitMp;
		this._MPCellUnit = iMaxSP / HUDPlayerState.unitMp;
		if (StateIdx == 0)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeMPchip, this.OnChangeMPPercentage);
		}
		else if (StateIdx == 1)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeMPchip2, this.OnChangeMPPercentage2);
		}
		else if (StateIdx == 2)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeMPchip3, this.OnChangeMPPercentage3);
		}
		else if (StateIdx == 3)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeEnemyMPchip, this.OnChangeEnemyMPPercentage);
		}
		else if (StateIdx == 4)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeEnemyMPchip2, this.OnChangeEnemyMPPercentage2);
		}
		else if (StateIdx == 5)
		{
			HUDPlayerState._MPChanged(iSP, iMaxSP, this._MPCellUnit, this.OnChangeEnemyMPchip3, this.OnChangeEnemyMPPercentage3);
		}
	}

	public void CharDS(int iDP, int iMaxDP, int StateIdx, bool sendRemoteMessage = true)
	{
		if (iMaxDP == 0)
		{
			return;
		}
		float ratio = iDP / (float)iMaxDP;
		// Unlike HP and SP, DS is only sent when the bar's current fill differs from the new
		// ratio, so repeated identical values cause no network traffic. The ratio is compared
		// before the fill is updated below.
		if (StateIdx < 3 && sendRemoteMessage && TELRIRELMainController.pvp && PvpController.Instance && this._fspDSBar[StateIdx].fillAmount != ratio)
		{
			PvpController.Instance.SendRemoteMessage(string.Format("{{\"CharDS\":[{0},{1},{2}]}}", iDP, iMaxDP, StateIdx + 3), RPCMode.Others);
		}
		// For example, 2 of 4 DS gives a fill of 0.5. A max of 0 returned earlier and left the bar
		// unchanged.
		this._fspDSBar[StateIdx].fillAmount = ratio;
	}

	public void CharSpecialState(int id, string icon, float curTime, float totalTime, int StateIdx, bool add)
	{
		// Slots whose special-state component was not found are silently ignored.
		if (this._pState[StateIdx] == null)
		{
			return;
		}
		if (add)
		{
			// Adding takes the timing values; removal matches on id and icon only.
			this._pState[StateIdx].AddState(id, icon, curTime, totalTime);
		}
		else
		{
			this._pState[StateIdx].RemoveState(id, icon);
		}
	}

	public void ShowCharState(bool b, string head_name, int camp, int quality, int StateIdx)
	{
		if (this._pMainController == null)
		{
			// Looked up only on the first call that finds the field null. Later calls reuse the
			// cached controller.
			GameObject gameObject = GameObject.FindGameObjectWithTag("main_control");
			if (gameObject)
			{
				this._pMainController = gameObject.GetComponent<TELRIRELMainController>();
			}
		}
		if (b)
		{
			this._goStateObj[StateIdx].SetActive(true);
		}
		else
		{
			this._goStateObj[StateIdx].SetActive(false);
		}
		// Main slots 0 and 3 write to the two-entry main arrays; every other index goes through
		// _Member. Each path loads the head texture by asset name and forces it to 100 by 100 at
		// unit scale.
		if (StateIdx == 0)
		{
			this._spMainHead[0].mainTexture = (this._pMainController.AssetModelObj.GetAsset(head_name) as Texture);
			this._spMainHead[0].width = 100;
			this._spMainHead[0].height = 100;
			this._spMainFrame[0].spriteName = HUDPlayerState._sCamp[camp];
			this._spMainQuality[0].spriteName = GameSettings.Instance.QualityFrameIcon(quality);
			this._spMainHead[0].transform.localScale = Vector3.one;
		}
		else if (StateIdx == 3)
		{
			this._spMainHead[1].mainTexture = (this._pMainController.AssetModelObj.GetAsset(head_name) as Texture);
			this._spMainHead[1].width = 100;
			this._spMainHead[1].height = 100;
			this._spMainFrame[1].spriteName = HUDPlayerState._sCamp[camp];
			this._spMainQuality[1].spriteName = GameSettings.Instance.QualityFrameIcon(quality);
			this._spMainHead[1].transform.localScale = Vector3.one;
		}
		else
		{
			// Each member component is null-checked before use, unlike the main-slot branches. The
			// quality sprite is written whenever the frame exists.
			if (this._Member[StateIdx]._spHead != null)
			{
				this._Member[StateIdx]._spHead.mainTexture = (this._pMainController.AssetModelObj.GetAsset(head_name) as Texture);
				this._Member[StateIdx]._spHead.width = 100;
				this._Member[StateIdx]._spHead.height = 100;
				this._Member[StateIdx]._spHead.transform.localScale = Vector3.one;
			}
			if (this._Member[StateIdx]._spFrame != null)
			{
				this._Member[StateIdx]._spFrame.spriteName = HUDPlayerState._sCamp[camp];
				this._Member[StateIdx]._spQuality.spriteName = GameSettings.Instance.QualityFrameIcon(quality);
			}
		}
	}

	/// <summary>
	/// Every part is bounds- and null-checked, so any index, including out-of-range ones, is
	/// accepted.
	/// </summary>
	public void ShowHpSpInfo(bool bShow, int index)
	{
		if (this._fspHPBar.Length > index && this._fspHPBar[index] != null)
		{
			this._fspHPBar[index].enabled = bShow;
		}
		if (this._fHPShell.Length > index && this._fHPShell[index] != null)
		{
			this._fHPShell[index].enabled = bShow;
		}
		if (this._fspDSBar.Length > index && this._fspDSBar[index] != null)
		{
			this._fspDSBar[index].enabled = bShow;
		}
		if (this._fDSShell.Length > index && this._fDSShell[index] != null)
		{
			this._fDSShell[index].enabled = bShow;
		}
		if (this._cmpUIMP.Length > index && this._cmpUIMP[index] != null)
		{
			this._cmpUIMP[index].enableMPBar = bShow;
			this._cmpUIMP[index].enableBackground = bShow;
			this._cmpUIMP[index].enableForeground = bShow;
			if (!bShow)
			{
				// Hiding resets the slot's SP display to 0 of one unit, which shows a single empty
				// chip. In PvP this reset is forwarded for own slots like any other CharSP call.
				this.CharSP(0, HUDPlayerState.unitMp, index, true);
			}
		}
	}

	public void ChangePlayer(bool IsPlayer, int steps = 1, bool sendRemoteMessage = true)
	{
		if (IsPlayer && sendRemoteMessage && TELRIRELMainController.pvp && PvpController.Instance)
		{
			// Only the step count is sent, and only for the player's side. OthersBuffered also
			// delivers it to peers that connect later.
			PvpController.Instance.SendRemoteMessage(string.Format("{{\"ChangePlayer\":{0}}}", steps), RPCMode.OthersBuffered);
		}
		int mainIdx = 0;
		int memberOffset = 0;
		// The enemy side uses main-array index 1 and member slots 4 and 5.
		if (!IsPlayer)
		{
			mainIdx = 1;
			memberOffset = 3;
		}
		// With both members present, each step rotates main -> member1 -> member2 -> main. Running
		// steps lets one call advance the lineup by more than one position, for example steps 2
		// brings member 2 to the front.
		if (this._goStateObj[1 + memberOffset].activeSelf && this._goStateObj[2 + memberOffset].activeSelf)
		{
			while (steps > 0)
			{
				// Each field is rotated through a temporary: with main A, member1 B and member2 C,
				// one step gives main B, member1 C and member2 A.
				Texture mainTexture = this._spMainHead[0 + mainIdx].mainTexture;
				this._spMainHead[0 + mainIdx].mainTexture = this._Member[1 + memberOffset]._spHead.mainTexture;
				this._Member[1 + memberOffset]._spHead.mainTexture = this._Member[2 + memberOffset]._spHead.mainTexture;
				this._Member[2 + memberOffset]._spHead.mainTexture = mainTexture;
				string tmpSprite = this._spMainFrame[0 + mainIdx].spriteName;
				this._spMainFrame[0 + mainIdx].spriteName = this._Member[1 + memberOffset]._spFrame.spriteName;
				this._Member[1 + memberOffset]._spFrame.spriteName = this._Member[2 + memberOffset]._spFrame.spriteName;
				this._Member[2 + memberOffset]._spFrame.spriteName = tmpSprite;
				tmpSprite = this._spMainQuality[0 + mainIdx].spriteName;
				this._spMainQuality[0 + mainIdx].spriteName = this._Member[1 + memberOffset]._spQuality.spriteName;
				this._Member[1 + memberOffset]._spQuality.spriteName = this._Member[2 + memberOffset]._spQuality.spriteName;
				this._Member[2 + memberOffset]._spQuality.spriteName = tmpSprite;
				this._spMainHead[0 + mainIdx].width = 100;
				this._Member[1 + memberOffset]._spHead.width = 100;
				this._Member[2 + memberOffset]._spHead.width = 100;
				this._spMainHead[0 + mainIdx].height = 100;
				this._Member[1 + memberOffset]._spHead.height = 100;
				this._Member[2 + memberOffset]._spHead.height = 100;
				this._spMainHead[0 + mainIdx].transform.localScale = new Vector3(1f, 1f, 1f);
				this._Member[1 + memberOffset]._spHead.transform.localScale = new Vector3(1f, 1f, 1f);
				this._Member[2 + memberOffset]._spHead.transform.localScale = new Vector3(1f, 1f, 1f);
				// Special states rotate the same way, slot by slot. A fresh State holds a copy of
				// the first slot's values, because SetProperty overwrites the target before the
				// last slot can read it.
				for (int i = 0; i < HUDSpecialState.iStatNum; i++)
				{
					HUDSpecialState.State state = new HUDSpecialState.State();
					state.SetProperty(this._pState[0 + memberOffset].pStates[i]);
					this._pState[0 + memberOffset].pStates[i].SetProperty(this._pState[1 + memberOffset].pStates[i]);
					this._pState[1 + memberOffset].pStates[i].SetProperty(this._pState[2 + memberOffset].pStates[i]);
					this._pState[2 + memberOffset].pStates[i].SetProperty(state);
				}
				steps--;
			}
		}
		else if (this._goStateObj[1 + memberOffset].activeSelf)
		{
			// With only member 1 shown, the main and member 1 visuals and states are swapped once,
			// whatever steps is.
			Texture mainTexture2 = this._spMainHead[0 + mainIdx].mainTexture;
			this._spMainHead[0 + mainIdx].mainTexture = this._Member[1 + memberOffset]._spHead.mainTexture;
			this._Member[1 + memberOffset]._spHead.mainTexture = mainTexture2;
			string tmpSprite2 = this._spMainFrame[0 + mainIdx].spriteName;
			this._spMainFrame[0 + mainIdx].spriteName = this._Member[1 + memberOffset]._spFrame.spriteName;
			this._Member[1 + memberOffset]._spFrame.spriteName = tmpSprite2;
			tmpSprite2 = this._spMainQuality[0 + mainIdx].spriteName;
			this._spMainQuality[0 + mainIdx].spriteName = this._Member[1 + memberOffset]._spQuality.spriteName;
			this._Member[1 + memberOffset]._spQuality.spriteName = tmpSprite2;
			this._spMainHead[0 + mainIdx].width = 100;
			this._Member[1 + memberOffset]._spHead.width = 100;
			this._spMainHead[0 + mainIdx].height = 100;
			this._Member[1 + memberOffset]._spHead.height = 100;
			this._spMainHead[0 + mainIdx].transform.localScale = new Vector3(1f, 1f, 1f);
			this._Member[1 + memberOffset]._spHead.transform.localScale = new Vector3(1f, 1f, 1f);
			for (int j = 0; j < HUDSpecialState.iStatNum; j++)
			{
				HUDSpecialState.State state2 = new HUDSpecialState.State();
				state2.SetProperty(this._pState[0 + memberOffset].pStates[j]);
				this._pState[0 + memberOffset].pStates[j].SetProperty(this._pState[1 + memberOffset].pStates[j]);
				this._pState[1 + memberOffset].pStates[j].SetProperty(state2);
			}
		}
		// The controller refresh is deferred by one frame. The controller must already be cached
		// by ShowCharState at that point.
		CDaemon.CallAfterOneFrame(delegate
		{
			this._pMainController.UpdateHUDPlayerState(true);
		});
	}

	/// <summary>
	/// Touches only the player's own member heads, slots 1 and 2: white when switching is allowed,
	/// a 0.39 gray otherwise. The main portrait is never tinted here.
	/// </summary>
	public void EnableChange(bool bEnable)
	{
		if (this._Member[1] != null)
		{
			this._Member[1]._spHead.color = ((!bEnable) ? new Color(0.39f, 0.39f, 0.39f, 1f) : Color.white);
		}
		if (this._Member[2] != null)
		{
			this._Member[2]._spHead.color = ((!bEnable) ? new Color(0.39f, 0.39f, 0.39f, 1f) : Color.white);
		}
	}

	/// <summary>
	/// Replaces the dead slot's portrait, frame and quality with those of the alternate member
	/// chosen by indexNew. The displaced visuals are handed back to that alternate member, which is
	/// then marked dead.
	/// </summary>
	public void ChangeCrossPvpPlayer(bool IsPlayer, int indexDead, int indexNew, bool sendRemoteMessage = true)
	{
		int mainIdx = 0;
		int memberOffset = 0;
		if (!IsPlayer)
		{
			mainIdx = 1;
			memberOffset = 3;
		}
		HUDAlterMember alterMember = this._pMainController._pHUDAlterPlayerState.GetAlterMember(IsPlayer, indexNew);
		// indexDead 0 means the main portrait. Any other value is a member position on that side,
		// so 1 on the enemy side is slot 4.
		if (indexDead == 0)
		{
			Texture mainTexture = this._spMainHead[0 + mainIdx].mainTexture;
			this._spMainHead[0 + mainIdx].mainTexture = alterMember._spHead.mainTexture;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberHead(alterMember, mainTexture);
			this._spMainHead[0 + mainIdx].width = 100;
			this._spMainHead[0 + mainIdx].height = 100;
			this._spMainHead[0 + mainIdx].transform.localScale = new Vector3(1f, 1f, 1f);
			string tmpSprite = this._spMainFrame[0 + mainIdx].spriteName;
			this._spMainFrame[0 + mainIdx].spriteName = alterMember._spFrame.spriteName;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberFrame(alterMember, tmpSprite);
			tmpSprite = this._spMainQuality[0 + mainIdx].spriteName;
			this._spMainQuality[0 + mainIdx].spriteName = alterMember._spQuality.spriteName;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberQuality(alterMember, tmpSprite);
		}
		else
		{
			Texture mainTexture2 = this._Member[indexDead + memberOffset]._spHead.mainTexture;
			this._Member[indexDead + memberOffset]._spHead.mainTexture = alterMember._spHead.mainTexture;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberHead(alterMember, mainTexture2);
			this._Member[indexDead + memberOffset]._spHead.width = 100;
			this._Member[indexDead + memberOffset]._spHead.height = 100;
			this._Member[indexDead + memberOffset]._spHead.transform.localScale = new Vector3(1f, 1f, 1f);
			string tmpSprite2 = this._Member[indexDead + memberOffset]._spFrame.spriteName;
			this._Member[indexDead + memberOffset]._spFrame.spriteName = alterMember._spFrame.spriteName;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberFrame(alterMember, tmpSprite2);
			tmpSprite2 = this._Member[indexDead + memberOffset]._spQuality.spriteName;
			this._Member[indexDead + memberOffset]._spQuality.spriteName = alterMember._spQuality.spriteName;
			this._pMainController._pHUDAlterPlayerState.SetAlterMemberQuality(alterMember, tmpSprite2);
		}
		this._pMainController._pHUDAlterPlayerState.SetAlterMemberDead(alterMember);
	}

	/// <summary>
	/// Applies the same 0.39 gray to head, frame and quality. It does not hide the slot or its
	/// bars.
	/// </summary>
	public void DisableHUDState(bool IsPlayer, int disableIndex)
	{
		int mainIdx = 0;
		int memberOffset = 0;
		if (!IsPlayer)
		{
			mainIdx = 1;
			memberOffset = 3;
		}
		if (disableIndex == 0)
		{
			this._spMainHead[0 + mainIdx].color = new Color(0.39f, 0.39f, 0.39f, 1f);
			this._spMainFrame[0 + mainIdx].color = new Color(0.39f, 0.39f, 0.39f, 1f);
			this._spMainQuality[0 + mainIdx].color = new Color(0.39f, 0.39f, 0.39f, 1f);
		}
		else
		{
			this._Member[disableIndex + memberOffset]._spHead.color = new Color(0.39f, 0.39f, 0.39f, 1f);
			this._Member[disableIndex + memberOffset]._spFrame.color = new Color(0.39f, 0.39f, 0.39f, 1f);
			this._Member[disableIndex + memberOffset]._spQuality.color = new Color(0.39f, 0.39f, 0.39f, 1f);
		}
	}

	public void AddPvpWin(bool pc, int winIndex)
	{
		// Enemy wins are stored after the player's three markers: winIndex 1 with pc false becomes
		// 4. Indexes outside 0 to 5 after the shift are ignored.
		winIndex += ((!pc) ? 3 : 0);
		if (winIndex < 0 || winIndex >= 6)
		{
			return;
		}
		// In cross PvP, win markers are never shown.
		if (!Pvp.IsCrossPvp)
		{
			this._spPvpWin[winIndex].enabled = true;
		}
	}

	public void Start()
	{
		// Member slots start hidden and are shown later by ShowCharState. findObjects must run
		// first so the slot objects exist.
		this.findObjects();
		this._goStateObj[1].SetActive(false);
		this._goStateObj[2].SetActive(false);
		if (Pvp.IsOneByOne || Pvp.IsMoneyMoney || Pvp.IsRealTime)
		{
			// In these modes the member portraits' colliders are disabled, so they cannot be
			// clicked.
			this._goStateObj[1].collider.enabled = (this._goStateObj[2].collider.enabled = false);
		}
		if (Pvp.IsCrossPvp)
		{
			this.ResizeCrossPvpMainInfo();
		}
	}

	private void OnDestroy()
	{
		// Every slot has a HUDMember, so each one releases its component references.
		for (int i = 0; i < this._Member.Length; i++)
		{
			if (this._Member[i] != null)
			{
				this._Member[i].OnDestroy();
			}
		}
		this._spMainHead[0] = null;
		this._spMainHead[1] = null;
		for (int j = 0; j < this._fspHPBar.Length; j++)
		{
			this._fspHPBar[j] = null;
		}
		for (int k = 0; k < this._fspDSBar.Length; k++)
		{
			this._fspDSBar[k] = null;
		}
		MRelease.ClearAllObjectPoint(this);
	}

	/// <summary>
	/// Visits all six slots and fills the per-slot arrays at the same index. bReport is passed to
	/// every lookup.
	/// </summary>
	private void findObjects()
	{
		bool bReport = true;
		for (int i = 0; i < 6; i++)
		{
			this._Member[i] = new HUDMember();
			this._goStateObj[i] = CGameObjectUtil.FindObjectWithName(base.transform, this._HUDStateStr[i]);
			CGameObjectUtil.FindComponentWithName<Type, UIFilledSprite>(this._goStateObj[i].transform, this.HPBarStr[i], typeof(UIFilledSprite), ref this._fspHPBar[i], bReport);
			CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[i].transform, this.HPBarShellStr[i], typeof(UISprite), ref this._fHPShell[i], bReport);
			CGameObjectUtil.FindComponentWithName<Type, UIFilledSprite>(this._goStateObj[i].transform, this.DSBarStr[i], typeof(UIFilledSprite), ref this._fspDSBar[i], bReport);
			CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[i].transform, this.DSBarShellStr[i], typeof(UISprite), ref this._fDSShell[i], bReport);
			// Every slot, main or member, looks for its special-state component under the same
			// child name.
			CGameObjectUtil.FindComponentWithName<Type, HUDSpecialState>(this._goStateObj[i].transform, "HUD_Special_State", typeof(HUDSpecialState), ref this._pState[i], bReport);
			if (i == 0)
			{
				CGameObjectUtil.FindComponentWithName<Type, UITexture>(this._goStateObj[0].transform, this._MainHeadPicStr[0], typeof(UITexture), ref this._spMainHead[0], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[0].transform, "HUD_Main_Frame", typeof(UISprite), ref this._spMainFrame[0], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[0].transform, "HUD_Main_front", typeof(UISprite), ref this._spMainQuality[0], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[0].transform, this._MainBackground[0], typeof(UISprite), ref this._spMainBackground[0], bReport);
			}
			else if (i == 3)
			{
				CGameObjectUtil.FindComponentWithName<Type, UITexture>(this._goStateObj[3].transform, this._MainHeadPicStr[1], typeof(UITexture), ref this._spMainHead[1], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[3].transform, "HUD_EnemyMain_Frame", typeof(UISprite), ref this._spMainFrame[1], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[3].transform, "HUD_EnemyMain_front", typeof(UISprite), ref this._spMainQuality[1], bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[3].transform, this._MainBackground[1], typeof(UISprite), ref this._spMainBackground[1], bReport);
			}
			else
			{
				CGameObjectUtil.FindComponentWithName<Type, UITexture>(this._goStateObj[i].transform, "HUD_Member_Head", typeof(UITexture), ref this._Member[i]._spHead, bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[i].transform, "HUD_Member_Frame", typeof(UISprite), ref this._Member[i]._spFrame, bReport);
				CGameObjectUtil.FindComponentWithName<Type, UISprite>(this._goStateObj[i].transform, "HUD_Member_front", typeof(UISprite), ref this._Member[i]._spQuality, bReport);
				// Outside expedition and cross PvP, member slots do not show special states. Their
				// component is hidden but kept, so CharSpecialState still updates it.
				if (!Pvp.IsExpedition && !Pvp.IsCrossPvp && this._pState[i] != null)
				{
					this._pState[i].gameObject.SetActive(false);
				}
			}
			HUDMPBar template = null;
			CGameObjectUtil.FindComponentWithName<Type, HUDMPBar>(this._goStateObj[i].transform, this.HUD_SP_BarStr[i], typeof(HUDMPBar), ref template, bReport);
			// If no MP bar is found for a slot, that slot's delegate pair stays unbound and
			// _cmpUIMP keeps its null entry.
			if (null != template)
			{
				this._cmpUIMP[i] = template;
				if (i == 0)
				{
					this.OnChangeMPchip = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeMPPercentage = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
				else if (i == 1)
				{
					this.OnChangeMPchip2 = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeMPPercentage2 = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
				else if (i == 2)
				{
					this.OnChangeMPchip3 = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeMPPercentage3 = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
				else if (i == 3)
				{
					this.OnChangeEnemyMPchip = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeEnemyMPPercentage = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
				else if (i == 4)
				{
					this.OnChangeEnemyMPchip2 = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeEnemyMPPercentage2 = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
				else if (i == 5)
				{
					this.OnChangeEnemyMPchip3 = new HUDPlayerState.OnIntChange(template.SetChipNumber);
					this.OnChangeEnemyMPPercentage3 = new HUDPlayerState.OnIntPercentage(template.SetMPPercentage);
				}
			}
		}
		// Win markers are found by fixed paths: the player's three go into indexes 0 to 2, and the
		// enemy's three go into 3 to 5 under the enemy stats object. Each one starts hidden until
		// AddPvpWin.
		for (int j = 0; j < 3; j++)
		{
			this._spPvpWin[j] = base.transform.FindChild("HUD_PvpWin/" + this.HUDPvpWin[j]).GetComponent<UISprite>();
			this._spPvpWin[j].enabled = false;
			this._spPvpWin[j + 3] = base.transform.FindChild("HUD_EnemyPlayerStats/HUD_PvpEnemyWin/" + this.HUDPvpWin[j]).GetComponent<UISprite>();
			this._spPvpWin[j + 3].enabled = false;
		}
		// Enemy slots are shown only in the modes listed here. In all other modes the three enemy
		// roots are deactivated.
		if (!Pvp.IsOneByOne && !Pvp.IsMoneyMoney && !Pvp.IsRealTime)
		{
			this._goStateObj[3].SetActive(false);
			this._goStateObj[4].SetActive(false);
			this._goStateObj[5].SetActive(false);
		}
	}

	public void UpdateStat()
	{
	}

	/// <summary>
	/// Draws the same fill on both visible member heads, so both show one shared cooldown. Inactive
	/// members are skipped.
	/// </summary>
	public void UpdatePlayerCDTime(float fillAmount)
	{
		if (this._goStateObj[1].activeSelf)
		{
			this._Member[1]._spHead.fillAmount = fillAmount;
		}
		if (this._goStateObj[2].activeSelf)
		{
			this._Member[2]._spHead.fillAmount = fillAmount;
		}
	}

	private static void _MPChanged(int iValue, int iMax, int iUnit, HUDPlayerState.OnIntChange _FunChangeMPchip, HUDPlayerState.OnIntPercentage _FunChangeMPPercentage)
	{
		// The chip count is clamped to at least 1. A negative max becomes 1, while 0 is passed
		// through unchanged.
		_FunChangeMPchip(Math.Max(1, iUnit));
		if (0 > iMax)
		{
			iMax = 1;
		}
		_FunChangeMPPercentage(iValue, iMax);
	}

	/// <summary>
	/// Shrinks the main HP, DS and MP bars of both sides with fixed scales, and pins both main
	/// backgrounds to a top-left pivot before narrowing them to 0.59 width. It relies on
	/// findObjects having filled indexes 0 and 3.
	/// </summary>
	private void ResizeCrossPvpMainInfo()
	{
		this._fspHPBar[0].transform.localScale = (this._fspHPBar[3].transform.localScale = new Vector3(0.7f, 1.3f, 1.3f));
		this._fHPShell[0].transform.localScale = (this._fHPShell[3].transform.localScale = new Vector3(0.7f, 1.3f, 1.3f));
		this._cmpUIMP[0].transform.localScale = (this._cmpUIMP[3].transform.localScale = new Vector3(0.55f, 1f, 1f));
		this._fspDSBar[0].transform.localScale = (this._fspDSBar[3].transform.localScale = new Vector3(0.55f, 1f, 1f));
		this._fDSShell[0].transform.localScale = (this._fDSShell[3].transform.localScale = new Vector3(0.44f, 0.8f, 0.8f));
		this._spMainBackground[0].pivot = (this._spMainBackground[1].pivot = UIWidget.Pivot.TopLeft);
		this._spMainBackground[0].transform.localScale = (this._spMainBackground[1].transform.localScale = new Vector3(0.59f, 1f, 1f));
	}
}
/// <summary>
/// Holds a member slot's portrait, frame and quality components, with per-slot MP sprite arrays.
/// HUDPlayerState creates one per slot and fills the first three fields in findObjects.
/// </summary>
public class HUDMember
{
	internal UITexture _spHead;

	internal UISprite _spFrame;

	internal UISprite _spQuality;

	internal UISprite[] _spMPValue = new UISprite[6];

	internal UISprite[] _spMPCell = new UISprite[6];

	/// <summary>
	/// Called from HUDPlayerState.OnDestroy. It drops every reference, including both arrays, so
	/// the member cannot be reused afterwards.
	/// </summary>
	public void OnDestroy()
	{
		this._spHead = null;
		this._spFrame = null;
		this._spQuality = null;
		this._spMPValue = null;
		this._spMPCell = null;
	}
}
