/*
 * Sends HUD button presses to the main controller's current player character. Buttons 1 to 3
 * attack, dodge and use a skill, button 5 changes player, and buttons 4, 6 and 7 do nothing. Each
 * handler looks up the CharController on MainPC when the button is pressed, so it follows
 * whichever character is current.
 */
using UnityEngine;
using System.Collections.Generic;

public class TELRIRELAvgState : MonoBehaviour, IHUDControllerActor{

	/// <summary>
	/// Every HUD handler uses this without a null check, so it must hold the controller before any
	/// button is pressed.
	/// </summary>
	private TELRIRELMainController m_pMainController;
	private SmoothFollow m_pCameraController;
	
	public HUDAVG	_pHUDAVG;
	
	private AVGEntry m_pAVGInfo;
	
	private HUDGamepadButton _pHudGamePad;
	private int _iScript;
	
	//Pages
	private GameObject _pJoystic;
	private GameObject _pGamePad;
	private GameObject _pOption;
	private GameObject _pAVGHero;
	
	//Prefabs
	public GameObject _HUD_HP;
	public GameObject _HUD_SP;
	public GameObject _HUD_PCHead;
	public GameObject _HUD_MemberHead1;
	public GameObject _HUD_MemberHead2;
	public GameObject _Btn_Joystick;
	public GameObject _Btn_Switch;
	public GameObject _Btn_NormalAttack;
	public GameObject _Btn_Dodge;
	public GameObject _Btn_MainSkill;
	public GameObject _Btn_GroupSkill;
	public GameObject _Btn_LevelOption;
	public GameObject _HUD_Mission;
	public GameObject _HUD_Time;
	public GameObject _HUD_Kill;
	
	public GameObject _Btn_Fever;
	public GameObject _HUD_Camp;
	public GameObject _Btn_AutoFight;
	public GameObject _Mission_Background;
	public GameObject _HUD_Drop;
	private Dictionary<int, List<GameObject>> _vTargets = new Dictionary<int, List<GameObject>>();
	
	//--------------------------------------------------------
    //IHUDControllerActor related functions. HUD call this
    //--------------------------------------------------------
	void IHUDControllerActor.OnHCButton1()
	{
	    // GetComponent runs on every press, not once, so a character changed by button 5 is picked
	    // up.
	    CharController pMainPC = this.m_pMainController.MainPC.GetComponent<CharController>();
		pMainPC.DoAttack();
	}
    void IHUDControllerActor.OnHCButton2()
	{
	    CharController pMainPC = this.m_pMainController.MainPC.GetComponent<CharController>();
		pMainPC.DoDodge();
	}
    void IHUDControllerActor.OnHCButton3()
	{
	    CharController pMainPC = this.m_pMainController.MainPC.GetComponent<CharController>();
		pMainPC.DoSkill();
	}
    void IHUDControllerActor.OnHCButton4()
	{
	}
    void IHUDControllerActor.OnHCButton5()
	{
		// The change happens only if the controller allows it and the current character's
		// DoOutStage returns true; ChangePlayer then runs with false and 1.
		if(m_pMainController.CanChangePlayer())
		{
			CharController pMainPC = this.m_pMainController.MainPC.GetComponent<CharController>();
			if(pMainPC.DoOutStage())
			{
	            m_pMainController.ChangePlayer(false, 1);
		    }
		}
	}
    void IHUDControllerActor.OnHCButton6()
	{
	}
    void IHUDControllerActor.OnHCButton7()
	{
	}
}
