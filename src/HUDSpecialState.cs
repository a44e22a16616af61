/*
 * Shows up to iStatNum short-lived status icons, each draining as a vertical fill over a gray copy
 * of the same sprite. Start builds one child object per slot, holding an icon sprite with a
 * background sprite child, and wraps each pair in a State. AddState and RemoveState find slots by
 * id. Each Update ticks every slot's timer and lays the visible icons out in a row, so gaps left
 * by expired slots close up.
 */
using UnityEngine;
using System.Collections.Generic;

///////////////////// 顯示持續性短期狀態
public class HUDSpecialState : MonoBehaviour{
	public	UIAtlas 					pAtlas;
	public	List<State>					pStates = new List<State>();
	/// <summary>
	/// Read once in Start, so changing it later neither adds nor drops slots.
	/// </summary>
	public	static	int					iStatNum = 8;
	////////////////////////////////////
	void Start(){
		for (int i = 0; i < iStatNum; i++){
			GameObject goState		= new GameObject("State_"+i);
			GameObject pb			= new GameObject("background");
			pb.transform.parent		= goState.transform;
			pb.transform.localPosition = Vector3.zero;
			pb.transform.localScale	= Vector3.one;
			State buffstate			= new State();
			buffstate.Init(goState.AddComponent<UISprite>(), pb.AddComponent<UISprite>(), pAtlas);
			goState.transform.parent= transform;
			goState.transform.localScale = Vector3.one;
			pStates.Add(buffstate);
		}
	}

	void Update(){
		UpdateIcons();
	}
	///////////////////////////////////
	public	void AddState(int id, string icon, float time, float totalTime){
		// A slot already showing this id is restarted with the new icon and time instead of being
		// duplicated. The enable flag passed to Set is this component's own enabled state.
		for (int i = 0; i < pStates.Count; i++)	{
			if (pStates[i].bEnable){
				if (pStates[i].iID == id){
					pStates[i].Set(id, icon, time, enabled);
					return;
				}
			}
		}
		// Otherwise the first hidden slot takes the state. When every slot is in use, the state is
		// dropped.
		for (int i = 0; i < pStates.Count; i++)	{
			if (pStates[i].bEnable == true){
				continue;
			}
			else{
				pStates[i].Set(id, icon, time, enabled);
				break;
			}
		}
	}
	///////////////////////////////////
	public	void RemoveState(int id, string icon){
		for (int i = 0; i < pStates.Count; i++)	{
			if (pStates[i].bEnable){
				// Time zero leaves the icon shown for now. The next UpdateIcon drives the time
				// below zero and calls Remove. If icon is not in the atlas, Set returns early and
				// the slot stays as it is.
				if (pStates[i].iID == id)
					pStates[i].Set(id, icon, 0.0f, enabled);
			}
		}
	}
	///////////////////////////////////
	public	void ClearStates(){
		for (int i = 0; i < pStates.Count; i++)	{
			pStates[i].Remove();
		}
	}


	///////////////////////////////////
	//// 更新圖示
	private	void UpdateIcons(){
		// iNum counts the shown slots up to and including this one. With slot 0 hidden and slots 1
		// and 2 shown, x comes out 95 (hidden), 130 and 165.
		int iNum = 0;
		for (int i = 0; i < pStates.Count; i++)	{
			if (pStates[i].UpdateIcon())
				iNum++;
			pStates[i].UpdatePosition(iNum);
		}
	}
	////////////////////
	public class State{
		//////////////////////
		//// UI
		private	UISprite			_pIcon;
		private	UISprite			_pBackground;
		//// 變數
		private	int					_iID;
		private	string				_sIcon			= string.Empty;
		private	float				_fTotalTime;
		private	float				_fCurTime;
		//// 傳變數
		public		int				 iID			{get{return _iID;}}
		public		string			 sIcon			{get{return _sIcon;}}
		///////////
		public		float			 fTotalTime		{get{return _fTotalTime;}}
		public		float			 fCurTime		{get{return _fCurTime;}}
		/// <summary>
		/// A slot counts as in use only while its icon sprite exists and is enabled.
		/// </summary>
		public		bool			 bEnable		{get{return _pIcon != null && _pIcon.enabled;}}
		///////////////
		/// Init
		public void Init(UISprite sprite, UISprite background, UIAtlas atlas){
			if (sprite == null) return;
			//// set icon
			_pIcon						= sprite;
			_pIcon.atlas					= atlas;
			_pIcon.type				= UIBasicSprite.Type.Filled;
			_pIcon.fillDirection		= UIBasicSprite.FillDirection.Vertical;
			_pIcon.enabled				= false;
			//// set background
			_pBackground				= background;
			_pBackground.atlas				= atlas;
			_pBackground.enabled			= false;
			_pBackground.color				= Color.gray;
			// The gray background stays full and one depth below the icon, so the icon's draining
			// fill shows against it.
			_pBackground.depth				= _pIcon.depth - 1;

		}

		////////////////////
		/// Set Ability Icon
		public	void Set(int id, string icon, float time, bool enable){
			// Icons not found in the atlas are ignored and leave the slot unchanged.
			if (!_pIcon.atlas.GetListOfSprites().Contains(icon))
				return;
			_iID						= id;
			// Remaining and total time start equal, so the fill starts at 1.
			_fCurTime			= _fTotalTime = time;
			_sIcon					= icon;
			if (_pIcon)	_pIcon.spriteName					= icon;
			if (_pIcon)	_pIcon.MakePixelPerfect();
			if (_pIcon)	_pIcon.enabled						= enable;
			if (_pBackground)	_pBackground.spriteName			= icon;
			if (_pBackground)	_pBackground.MakePixelPerfect();
			if (_pBackground)	_pBackground.enabled			= enable;
		}
		// Copy one state to this state.
		////////////////////
		public	void SetProperty(State state){
			_iID						= state.iID;
			_fCurTime			= state.fCurTime;
			_fTotalTime			= state.fTotalTime;
			_sIcon					= state.sIcon;
			if (_pIcon)	_pIcon.spriteName					= state.sIcon;
			if (_pIcon)	_pIcon.MakePixelPerfect();
			if (_pIcon)	_pIcon.enabled						= state.fCurTime > 0.0f;
			if (_pBackground)	_pBackground.spriteName			= state.sIcon;
			if (_pBackground)	_pBackground.MakePixelPerfect();
			if (_pBackground)	_pBackground.enabled			= state.fCurTime > 0.0f;
		}

		///////////////////////////////
		public	bool UpdateIcon(){
			if (!_pIcon.enabled){
				return false;
			}
			else{
				//// 更新時間
				_fCurTime		-= Time.deltaTime;
				// A zero total would divide by zero below, so it also removes the slot.
				if (_fCurTime <= 0.0f || _fTotalTime <= 0.0f){
					Remove();
					return false;
				}
				else if (_pIcon){
					// Fill is remaining over total: 2.5 of 10 seconds gives 0.25.
					_pIcon.fillAmount	    = _fCurTime / _fTotalTime;
					_pBackground.MarkAsChanged();
				}
				return true;
			}
		}

		///////////////////////////////
		public	void UpdatePosition(int index){
			_pIcon.transform.localPosition 	= new Vector3(95.0f + index * 35.0f, -100.0f, 0.0f);
		}

		/////////////////
		public	void Remove(){
			_iID				= 0;
			_fCurTime		= _fTotalTime = 0.0f;
			if (_pIcon)	_pIcon.enabled	= false;
			if (_pBackground)	_pBackground.enabled	= false;
		}
	}
}
