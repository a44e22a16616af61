/*
 * Drives an escort panel that shows the player's own cart moving along a route, the enemy carts,
 * and a state label and button that follow daily sign-up and escort periods read from
 * GameSettings. init stores the own-cart table and spawns the enemy items. When an EndTime exists,
 * it also fills in the own-cart stats, and then UpdateBtnState sorts the current server time into
 * a state. UpdateBtnState restarts a once-per-second countdown that calls UpdateBtnState again at
 * zero; during an unfinished escort it also starts a minute:second countdown and the cart
 * animation. PathInit turns the CarPath markers into cumulative length fractions, which
 * MoveSelfCar combines with NowTime/NeedTime to place the cart.
 */
using Game;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EscortPanelContents : MonoBehaviour
{
	/// <summary>
	/// Signature an enemy cart item uses to report a challenge; OnChallengeCarClick passes these
	/// arguments unchanged to OnChallengeCarDel.
	/// </summary>
	public delegate void ChallengeCarDel(int id, int maxHp, int hp, int level, int carType);

	public GameObject LeftAnchor;

	public GameObject RightAnchor;

	public UIPanel ScrollViewPanel;

	public GameObject Map;

	/// <summary>
	/// Route markers in order: segment i runs from CarPath[i] to CarPath[i + 1], so N markers give
	/// N - 1 segments.
	/// </summary>
	public GameObject[] CarPath;

	/// <summary>
	/// Parent of the own cart object; MoveSelfCar moves this transform, not the cart itself.
	/// </summary>
	public GameObject SelfCarPos;

	/// <summary>
	/// Indexed by enemy table row, so it needs at least as many entries as the enemy table has
	/// rows.
	/// </summary>
	public GameObject[] EnemyCarPos;

	public UIButton ProtectionSelectBtn;

	public UIButton InfoBtn;

	public UILabel ProtectionSelectBtnLabel;

	public UILabel StateLabel;

	public GameObject GoldBuffObj;

	public UIButton GoldBuff;

	public GameObject GoldBuffBg;

	public UILabel GoldBuffLabel;

	public UILabel GoldBuffInfoLabel;

	public GameObject SelfCarState;

	public UILabel SelfCarStateLabel;

	public UILabel SelfCarPowerLabel;

	public UILabel SelfCarPowerValueLabel;

	public UILabel SelfCarCoinLabel;

	public UILabel SelfCarCoinValueLabel;

	public UILabel SelfCarHpLabel;

	public UILabel SelfCarHpBarLabel;

	public UIPanel SelfCarHpBarPanel;

	public UIButton SelfCarBattleRecordBtn;

	public GameObject BuffSFX;

	public TweenRotation BuffTween;

	/// <summary>
	/// Length of each route segment, measured as |dx| + |dy| between neighbouring markers.
	/// </summary>
	private List<float> PathLengthList;

	/// <summary>
	/// Running fraction of TotalPathLength reached at the end of each segment; for example, segment
	/// lengths 100 and 300 give 0.25 and 1.0.
	/// </summary>
	private List<float> PathPercentageList;

	private float TotalPathLength;

	/// <summary>
	/// Seconds of escort progress; NowTime / NeedTime is the fraction of the route covered.
	/// </summary>
	private float NowTime;

	private float NeedTime;

	/// <summary>
	/// Segment the cart is currently in; stays -1 until PathInit finds a segment.
	/// </summary>
	private int NowPathIdx = -1;

	private DateTime endDateTime;

	private Coroutine countdownCor;

	private Coroutine moveSelfCarCor;

	private Coroutine nextStateCountdownCor;

	private EventDelegate.Callback battleRecordCB;

	public ChallengeCarDel OnChallengeCarDel;

	public List<EscortItem> pCarItemList;

	private JsonTable jSelfTableData;

	/// <summary>
	/// Index into the apply-period list or the guard-period list, depending on which branch of
	/// GetCountDownTime set it last.
	/// </summary>
	private int timeIdx;

	/// <summary>
	/// True while the own-cart table has an EndTime; OnGetReward clears it.
	/// </summary>
	private bool hasEndTime;

	private bool isSignUpTime;

	private bool isEscortTime;

	private int carIdx;

	private bool NoActivity => !isSignUpTime && !isEscortTime;

	public void init(JsonTable jSelfTable, JsonTable jEnemyTable, EventDelegate.Callback BattleRecordCB, ChallengeCarDel challengeCarDel)
	{
		jSelfTableData = jSelfTable;
		// Clip width is the horizontal distance between the two anchors, and the height is fixed
		// at 800.
		ScrollViewPanel.baseClipRegion = new Vector4(0f, 0f, RightAnchor.transform.localPosition.x - LeftAnchor.transform.localPosition.x, 800f);
		InitEnemyCar(jEnemyTable);
		ProtectionSelectBtn.gameObject.SetActive(value: true);
		battleRecordCB = BattleRecordCB;
		OnChallengeCarDel = challengeCarDel;
		if (GameApp.Instance.SelfData.Flags.Contains("EscortBuffOff"))
		{
			GoldBuffObj.SetActive(value: false);
		}

		// The Count check keeps row 0 from being read on an empty table.
		if (jSelfTable.Count > 0 && jSelfTable.Get<string>(0, "EndTime") != string.Empty)
		{
			hasEndTime = true;
			endDateTime = jSelfTable.Get<DateTime>(0, "EndTime");
			carIdx = jSelfTable.Get<int>(0, "CarType");
			SetSelfState(jSelfTable);
			SelfCarState.SetActive(value: true);
		}
		else
		{
			SelfCarState.SetActive(value: false);
			hasEndTime = false;
		}
		UpdateBtnState();
	}

	private void SetSelfState(JsonTable jSelfTable)
	{

        int _idx = 0;

		int MaxHP = jSelfTable.Get<int>(_idx, "MaxHP");
		int CarHP = jSelfTable.Get<int>(_idx, "CarHP");
		// A MaxHP of 0 counts as full health; for example, 300 of 400 gives 0.75.
		float hpRate = (MaxHP != 0) ? (CarHP / (float)MaxHP) : 1f;
		int carType = jSelfTable.Get<int>(_idx, "CarType");
        float[] CarHPMoneyReward = GameSettings.Instance.Get("CarHPMoneyReward").list.ToArray().Select((JSONObject i) => i.n).ToArray();
        SelfCarStateLabel.text = CommonData.Instance.TranslatedString(5067057);
        SelfCarPowerLabel.text = CommonData.Instance.TranslatedString(5067052);
        SelfCarPowerValueLabel.text = FightingFormula.CardGroupPower(GameApp.Instance.SelfData.CardGroupDataList[Pvp.EscortGroupId]).ToString(); 
        SelfCarCoinLabel.text = CommonData.Instance.TranslatedString(5067055);  
        // Coins = CarMoney × (reward[0] × hpRate + reward[1]), truncated; for example, 1000, 0.5,
        // 0.5 and hpRate 0.75 give 375 + 500 = 875.
        SelfCarCoinValueLabel.text = ((int)(GameSettings.Instance.CarMoney(carType) * CarHPMoneyReward[0] * hpRate + GameSettings.Instance.CarMoney(carType) * CarHPMoneyReward[1])).ToString();
        SelfCarHpLabel.text = CommonData.Instance.TranslatedString(5067053);
        SelfCarHpBarLabel.text = (hpRate * 100f).ToString("0.00") + "%";
		// The clip offset runs from 0 at full health to -163 at zero health, so at half health it
		// is -81.5.
		SelfCarHpBarPanel.clipOffset = new Vector2((0f - 163f) + 163f *  hpRate ,0f);
	}

	private void UpdateBtnState()
	{
		// Must run first, because it sets isSignUpTime, isEscortTime and timeIdx, which every
		// branch below reads.
		int countDownTime = GetCountDownTime();
		// Stops the previous chain so that only one next-state countdown runs at a time.
		if (nextStateCountdownCor != null)
		{
			StopCoroutine(nextStateCountdownCor);
		}
		nextStateCountdownCor = StartCoroutine(NextStateTimeCountdown(countDownTime));
		bool runFinished = false;

        string[] _time;
        string[] _timeEdit;
        DateTime _guardStartTime;
        DateTime _guardEndTime;


		if (hasEndTime)
		{
			// The run counts as finished as soon as server time reaches endDateTime, with no grace
			// period.
			runFinished = (ServerTime.Now.DateTime - endDateTime).TotalSeconds >= 0.0;
			if (runFinished)
			{
				ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067091);
				StateLabel.text = CommonData.Instance.TranslatedString(5067086);
				ProtectionSelectBtnLabel.effectColor = new Color(80f / 255f, 60f / 255f, 0f, 1f);
                // Equal values make the progress fraction 1, so PathInit picks the last segment
                // and the cart is drawn at the route's end.
                NeedTime =  NowTime = 100;
				PathInit();
				ShowSelfCar(null, carIdx);
			}
			else if (isSignUpTime)
			{
				ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067093);
				ProtectionSelectBtnLabel.effectColor = new Color(56f / 255f, 56f / 255f, 56f / 255f, 1f);
			}
			else
			{
				ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067094);
				ProtectionSelectBtnLabel.effectColor = new Color(56f / 255f, 56f / 255f, 56f / 255f, 1f);
                _time = GameSettings.Instance.CarGuardPeriod(timeIdx)[0].Split(':');
                _timeEdit = GameSettings.Instance.CarGuardPeriod(timeIdx)[1].Split(':');
                _guardStartTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_time[0]), int.Parse(_time[1]), int.Parse(_time[2]));
                _guardEndTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_timeEdit[0]), int.Parse(_timeEdit[1]), int.Parse(_timeEdit[2]));
				NeedTime = GameSettings.Instance.CarGuardTime;
				// Progress is the full guard time minus the seconds left; for example, NeedTime
				// 600 with 240 s left gives 360.
				NowTime = NeedTime - (int)(endDateTime - ServerTime.Now.DateTime).TotalSeconds;
				NowTime = ((NowTime > NeedTime) ? NeedTime : NowTime);
				PathInit();
				ShowSelfCar(null, carIdx);
				if (countdownCor != null)
				{
					StopCoroutine(countdownCor);
				}
				// The per-second minute:second display also restarts on each call, replacing any
				// earlier chain.
				countdownCor = StartCoroutine(TimeCountdown());
			}
		}
		else if (isSignUpTime)
		{
			ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067092);
			ProtectionSelectBtnLabel.effectColor = new Color(0f, 80f / 255f, 0f, 1f);
			StateLabel.text = CommonData.Instance.TranslatedString(5067087);
		}
		else if (isEscortTime)
		{
			ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067095);
			ProtectionSelectBtnLabel.effectColor = new Color(56f / 255f, 56f / 255f, 56f / 255f, 1f);
			StateLabel.text = CommonData.Instance.TranslatedString(5067090);
		}
		else
		{
            // timeIdx here comes from the no-activity search, so this is the next sign-up start;
            // its hour and minute fill the label.
            string[] _timeNextDct = GameSettings.Instance.CarApplyPeriod(timeIdx)[0].Split(':');
			ProtectionSelectBtnLabel.text = CommonData.Instance.TranslatedString(5067095);
			ProtectionSelectBtnLabel.effectColor = new Color(56f / 255f, 56f / 255f, 56f / 255f, 1f);
			StateLabel.text = string.Format(MainUIGeneral.FormatString(5067085), _timeNextDct[0], _timeNextDct[1]);
		}
		// Clickable only to collect a finished run, or to sign up when no cart exists during a
		// sign-up period.
		ProtectionSelectBtn.isEnabled = (hasEndTime && runFinished) || (!hasEndTime && isSignUpTime);
		if (hasEndTime && runFinished)
		{
			// Setting both the live sprite and normalSprite keeps the button on this sprite after
			// hover or press states reset it.
			ProtectionSelectBtn.tweenTarget.GetComponent<UISprite>().spriteName = "kf_n1_p014";
			ProtectionSelectBtn.normalSprite = "kf_n1_p014";
		}
		else if (!hasEndTime && isSignUpTime)
		{
			ProtectionSelectBtn.tweenTarget.GetComponent<UISprite>().spriteName = "kf_n1_p013";
			ProtectionSelectBtn.normalSprite = "kf_n1_p013";
		}
	}

	/// <summary>
	/// Checks, in order: sign-up periods, then escort periods, then the next sign-up start later
	/// today, then the first sign-up start tomorrow. It returns the seconds until that boundary.
	/// Each period is a pair of "H:M:S" strings placed on today's server date, and both ends are
	/// inclusive.
	/// </summary>
	private int GetCountDownTime()
	{
		int secondsToNextState = 0;
		isSignUpTime = false;
		isEscortTime = false;
		for (int i = 0; i < GameSettings.Instance.CarApplyPeriodCount(); i++)
		{
            string[] _time = GameSettings.Instance.CarApplyPeriod(i)[0].Split(':');
            string[] _timeDct = GameSettings.Instance.CarApplyPeriod(i)[1].Split(':');
            DateTime _applyStartTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_time[0]), int.Parse(_time[1]), int.Parse(_time[2]));
            DateTime _applyEndTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_timeDct[0]), int.Parse(_timeDct[1]), int.Parse(_timeDct[2]));
			TimeSpan timeSpan = ServerTime.Now.DateTime - _applyStartTime;
			TimeSpan timeSpan2 = ServerTime.Now.DateTime - _applyEndTime;
			if (timeSpan.TotalSeconds >= 0.0 && timeSpan2.TotalSeconds <= 0.0)
			{
				timeIdx = i;
				isSignUpTime = true;
				// Seconds left until this period ends; for example, an end of 12:30:00 and a time
				// of 12:10:15 give 1185.
				secondsToNextState = (int)(0.0 - timeSpan2.TotalSeconds);
				break;
			}
		}

		if (!isSignUpTime)
		{
            for (int i = 0; i < GameSettings.Instance.carGuardPeriodCount(); i++)
            {
                string[] _time = GameSettings.Instance.CarGuardPeriod(i)[0].Split(':');
                string[] _timeDct = GameSettings.Instance.CarGuardPeriod(i)[1].Split(':');
                DateTime _escortStartTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_time[0]), int.Parse(_time[1]), int.Parse(_time[2]));
                DateTime _escortEndTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_timeDct[0]), int.Parse(_timeDct[1]), int.Parse(_timeDct[2]));

				TimeSpan timeSpan3 = ServerTime.Now.DateTime - _escortStartTime;
				TimeSpan timeSpan4 = ServerTime.Now.DateTime - _escortEndTime;
				if (timeSpan3.TotalSeconds >= 0.0 && timeSpan4.TotalSeconds <= 0.0)
				{
					timeIdx = i;
					isEscortTime = true;
					secondsToNextState = (int)(0.0 - timeSpan4.TotalSeconds);
					break;
				}
			}
		}
		if (NoActivity)
		{
			bool foundLaterStart = false;
			// Takes the first period in list order whose start is still ahead today.
			for (int j = 0; j < GameSettings.Instance.CarApplyPeriodCount(); j++)
			{
				string[] _recTime = GameSettings.Instance.CarApplyPeriod(j)[0].Split(':');
                DateTime _applyTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_recTime[0]), int.Parse(_recTime[1]), int.Parse(_recTime[2]));
				TimeSpan timeSpan5 = _applyTime - ServerTime.Now.DateTime;
				if (timeSpan5.TotalSeconds >= 0.0)
				{
					timeIdx = j;
					foundLaterStart = true;
					secondsToNextState = (int)timeSpan5.TotalSeconds;
					break;
				}
			}
			if (!foundLaterStart)
			{
				string[] _recTime = GameSettings.Instance.CarApplyPeriod(0)[0].Split(':');
                DateTime _applyTime = new DateTime(ServerTime.Now.DateTime.Year, ServerTime.Now.DateTime.Month, ServerTime.Now.DateTime.Day, int.Parse(_recTime[0]), int.Parse(_recTime[1]), int.Parse(_recTime[2]));
				timeIdx = 0;
                TimeSpan timeSpan5 = _applyTime - ServerTime.Now.DateTime;
				// No start is left today, so tomorrow's first start is used; for example, a start
				// of 08:00 at 22:00 gives -50400 + 86400 = 36000.
				secondsToNextState = (int)timeSpan5.TotalSeconds + 86400;
			}
		}
		return secondsToNextState;
	}

	/// <summary>
	/// Each run waits one second and then starts a fresh instance with time - 1, keeping the newest
	/// handle so it can be stopped. At zero it calls UpdateBtnState to recompute the state. During
	/// sign-up, 3725 seconds shows as 1 hour 2 minutes.
	/// </summary>
	private IEnumerator NextStateTimeCountdown(int time)
	{
		yield return new WaitForSeconds(1f);
		if (time > 0)
		{
			nextStateCountdownCor = StartCoroutine(NextStateTimeCountdown(time - 1));
			if (isSignUpTime)
			{
				int hours = time / 3600;
				int minutes = (time - hours * 3600) / 60;
				StateLabel.text = string.Format(MainUIGeneral.FormatString(5067088), hours, minutes);
			}
		}
		else
		{
			UpdateBtnState();
		}
	}

	/// <summary>
	/// Resets progress to the start of a full guard time and finds its segment before
	/// UpdateBtnState, which replaces both values when hasEndTime is set.
	/// </summary>
	public void StartEscort(int selfCarIdx)
	{
		NeedTime = CommonData.Instance.GameSettings.CarGuardTime;
		NowTime = 0f;
		PathInit();
		UpdateBtnState();
	}

	/// <summary>
	/// Repeats once per second until endDateTime passes. TimeSpan.Minutes leaves out whole hours,
	/// so 1 h 05 min left shows as 05.
	/// </summary>
	private IEnumerator TimeCountdown()
	{
		yield return new WaitForSeconds(1f);
		if (endDateTime > ServerTime.Now.DateTime)
		{
			countdownCor = StartCoroutine(TimeCountdown());
			string[] timeLeft = new string[2]
			{
				(endDateTime - ServerTime.Now.DateTime).Minutes.ToString("00"),
				(endDateTime - ServerTime.Now.DateTime).Seconds.ToString("00")
			};
			StateLabel.text = string.Format(MainUIGeneral.FormatString(5067089), timeLeft[0], timeLeft[1]);
		}
		else
		{
			UpdateBtnState();
		}
	}

	/// <summary>
	/// Clears the own-cart state and its animation; UpdateBtnState then restarts only the
	/// next-state countdown.
	/// </summary>
	public void OnGetReward()
	{
		hasEndTime = false;
		UnityEngine.Object.Destroy(selfCarObj);
		StopAllCor();
		UpdateBtnState();
	}

	private GameObject selfCarObj;

	/// <summary>
	/// A null infoTable builds the cart from the stored own-cart table and selfCarIdx; otherwise it
	/// uses row 0 of infoTable.
	/// </summary>
	public EscortItem ShowSelfCar(JsonTable infoTable, int selfCarIdx = -1)
	{
		// Every call replaces any earlier cart object and MoveSelfCar chain with new ones, and
		// stores the new references.
		if (selfCarObj != null)
		{
			UnityEngine.Object.Destroy(selfCarObj);
		}
		if (moveSelfCarCor != null)
		{
			StopCoroutine(moveSelfCarCor);
		}
		selfCarObj =  NGUITools.AddChild(SelfCarPos, Resources.Load("UILocal/Prefabs/EscortItem") as GameObject);
		EscortItem _EscortItem = selfCarObj.GetComponent<EscortItem>();
		if (infoTable == null)
		{
            _EscortItem.InitSelfCar(gameObject, jSelfTableData, selfCarIdx);
		}
		else
		{
            _EscortItem.Init(gameObject, EscortItem.Type.Self, infoTable, 0);
		}
		moveSelfCarCor = StartCoroutine(MoveSelfCar());
        return _EscortItem;
    }

	/// <summary>
	/// Rebuilds the segment lengths and cumulative fractions from the current marker positions,
	/// then sets NowPathIdx from the current NowTime / NeedTime. Both values must already be set
	/// before calling.
	/// </summary>
	private void PathInit()
	{
		PathLengthList = new List<float>();
		PathPercentageList = new List<float>();
		TotalPathLength = 0f;
		for (int i = 0; i < CarPath.Length; i++)
		{
			if (i + 1 < CarPath.Length)
			{
				// Uses the sum of the absolute x and y differences as each segment's length.
				PathLengthList.Add(Mathf.Abs(CarPath[i].transform.localPosition.x - CarPath[i + 1].transform.localPosition.x) + Mathf.Abs(CarPath[i].transform.localPosition.y - CarPath[i + 1].transform.localPosition.y));
				TotalPathLength += PathLengthList[i];
			}
		}
		float pathFractionSoFar = 0f;
		for (int j = 0; j < PathLengthList.Count; j++)
		{
			pathFractionSoFar += PathLengthList[j] / TotalPathLength;
			PathPercentageList.Add(pathFractionSoFar);
		}
		for (int k = 0; k < PathPercentageList.Count; k++)
		{
			// Picks the first segment whose cumulative end reaches the progress; for example, with
			// fractions 0.25 and 1.0, a progress of 0.4 selects segment 1.
			if (PathPercentageList[k] >= NowTime / NeedTime)
			{
				NowPathIdx = k;
				break;
			}
		}
		// Finished progress forces the last segment even when float rounding leaves the final
		// fraction just below 1.
		if (NowTime == NeedTime)
		{
			NowPathIdx = PathPercentageList.Count - 1;
		}
	}

	/// <summary>
	/// Each enemy item is parented under the marker with the same index and set up with this
	/// panel's parent object.
	/// </summary>
	private void InitEnemyCar(JsonTable infoJTable)
	{
		pCarItemList = new List<EscortItem>();
		for (int i = 0; i < infoJTable.Count; i++)
		{
			pCarItemList.Add(NGUITools.AddChild(EnemyCarPos[i], Resources.Load("UILocal/Prefabs/EscortItem") as GameObject).GetComponent<EscortItem>());
			pCarItemList[i].Init(gameObject.transform.parent.gameObject, EscortItem.Type.Enemy, infoJTable, i);
			pCarItemList[i].OnChallengeBtnClick = OnChallengeCarClick;
		}
	}

	private void OnChallengeCarClick(int id, int maxHp, int hp, int level, int carType)
	{
		OnChallengeCarDel.Invoke(id, maxHp, hp, level, carType);
	}

	/// <summary>
	/// Places the cart by interpolating inside its current segment, then advances progress by the
	/// time actually waited and reschedules itself. The segment index is clamped to the last segment, so the
	/// cart stops at the route's end.
	/// </summary>
	private IEnumerator MoveSelfCar()
	{
		// Fraction of the way through the current segment; for example, with fractions 0.25 and
		// 1.0, a progress of 0.4 in segment 1 gives (0.4 - 0.25) / 0.75 = 0.2. A NeedTime of 0
		// places the cart at the segment's end.
		float partPercentage = ((NeedTime != 0f) ? ((NowPathIdx <= 0) ? (NowTime / NeedTime / PathPercentageList[NowPathIdx]) : ((NowTime / NeedTime - PathPercentageList[NowPathIdx - 1]) / (PathPercentageList[NowPathIdx] - PathPercentageList[NowPathIdx - 1]))) : 1f);
		Vector2 SelfLocalPos = CarPath[NowPathIdx].transform.localPosition;
		SelfLocalPos.x = SelfLocalPos.x + partPercentage * (CarPath[NowPathIdx + 1].transform.localPosition.x - CarPath[NowPathIdx].transform.localPosition.x);
		SelfLocalPos.y = SelfLocalPos.y + partPercentage * (CarPath[NowPathIdx + 1].transform.localPosition.y - CarPath[NowPathIdx].transform.localPosition.y);
		SelfCarPos.transform.localPosition = SelfLocalPos;
		// The time actually waited is measured because WaitForSeconds ends on a frame boundary,
		// usually later than 0.01 s.
		float waitStart = Time.time;
		yield return new WaitForSeconds(0.01f);
		NowTime += Time.time - waitStart;
		NowTime = ((NowTime <= NeedTime) ? NowTime : NeedTime);
		// Moves forward at most one segment per step.
		if (NowTime / NeedTime >= PathPercentageList[NowPathIdx])
		{
			NowPathIdx++;
			NowPathIdx = ((NowPathIdx < PathPercentageList.Count - 1) ? NowPathIdx : (PathPercentageList.Count - 1));
		}
		moveSelfCarCor = StartCoroutine(MoveSelfCar());
	}

	/// <summary>
	/// The handles stay set after stopping, so later calls stop them again harmlessly.
	/// </summary>
	public void StopAllCor()
	{
		if (countdownCor != null)
		{
			StopCoroutine(countdownCor);
		}
		if (moveSelfCarCor != null)
		{
			StopCoroutine(moveSelfCarCor);
		}
		if (nextStateCountdownCor != null)
		{
			StopCoroutine(nextStateCountdownCor);
		}
	}
}
