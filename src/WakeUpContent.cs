/*
 * Holds inspector references for the awakening screen and has no behavior of its own: the card
 * being awakened, material slots and counts, silver cost, the replacement name and skill icons,
 * and a scrollable skill window with bonus labels.
 */
using UnityEngine;
using System.Collections.Generic;

public class WakeUpContent : MonoBehaviour {

	//*****************************************************************
	// 基本介面變化
	// 覺醒介面
	public GameObject Contents;
	public CardButton WakeupCardButton;
	public UIButton CloseButton;
	public UIButton WakeButton;
	public List<GameObject> materialCardBtns;
	public GameObject materialCardGrid;
	public GameObject materialAmountGrid;
	public List<GameObject> materialLabels;
	public UILabel SilverCost;
	public List<GameObject> WakeupPoint;
	public GameObject TipPos;

	// 取代角色介面
	public UILabel Name;
	public List<WakeupSkillIcon> SkillIconList;

	// 技能介面
	public GameObject SkillWindow;
	public UILabel []SkillMatAmount;
	public UIButton SkillWindowCloseButton;
	public UIScrollBar SkillWindowScrollBar;
	public UILabel[] PlusStatusLabels;
	public GameObject[] PlusStatusMasks;

	public GameObject NameBar;
	public UILabel TipLabel;
	public UILabel WakeupCountLabel;
	public UILabel NewStarupCountLabel;
}
