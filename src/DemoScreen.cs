/*
 * Spawns a demo menu under a given parent, fills its button labels, and turns each button press
 * into a canned battle launch. Every launcher coroutine follows the same path: refuse if a launch
 * has begun, show a keyed loading box, make sure CommonData's cached data is loaded, and store a
 * BattleInputData under "BattleData" in the cross-scene table. PvP launchers also fill static Pvp
 * settings and an opponent. The coroutine then arms a loading texture whose callback fades the
 * camera out and loads the FightingPage scene. The private demo flag is the only state the
 * launchers share, and Escape reports back to the handler passed to Show.
 */
using UnityEngine;
using System.Collections;
using Game;

public class DemoScreen : MonoBehaviour
{
	private string _username = string.Empty;
	private string _password = string.Empty;
	
	public string Username { get { return _username; } }
	public string Password { get { return _password; } }
	
	/// <summary>
	/// Each label object is optional: SetupLabels skips any that is unassigned or has no UILabel
	/// component.
	/// </summary>
	[SerializeField]private GameObject titleLabel;
	[SerializeField]private GameObject accInput;
	[SerializeField]private GameObject accLabel;
	[SerializeField]private GameObject passInput;
	[SerializeField]private GameObject passLabel;
	[SerializeField]private GameObject okBtnLabel;
	[SerializeField]private GameObject cancelLabel;
	[SerializeField]private GameObject registerLabel;
	[SerializeField]private GameObject op1Label;
	[SerializeField]private GameObject op2Label;
	[SerializeField]private GameObject op3Label;
	[SerializeField]private GameObject pve1Label;
	[SerializeField]private GameObject pve2Label;
	[SerializeField]private GameObject pve3Label;
	[SerializeField]private GameObject pvp1Label;
	[SerializeField]private GameObject pvp2Label;
	[SerializeField]private GameObject pvp3Label;
	[SerializeField]private GameObject characterSkillPreviewLabel;
	
	/// <summary>
	/// Callback given to Show; it receives which event happened and the screen that raised it, so
	/// one handler can serve several screens.
	/// </summary>
	public delegate void EventHandler(EventType t, DemoScreen target);
	
	/// <summary>
	/// Events reported through EventHandler; in this class only Register is raised, by OnBack.
	/// </summary>
	public enum EventType
	{
		OK,
		Cancel,
		Register,
	}
	
#region Member
	/// <summary>
	/// Opaque value handed to Show and returned unchanged through Userdata; this class never reads
	/// it.
	/// </summary>
	object userdata;
	public object Userdata { get { return userdata; } }
	/// <summary>
	/// Starts as an empty delegate, so a screen made without Show can still raise events with no
	/// handler attached.
	/// </summary>
	EventHandler eventHandler = delegate {};
	
	/// <summary>
	/// Set by the first launcher that gets past its guard and never cleared here, so every later
	/// press on this instance ends at once.
	/// </summary>
	bool demo = false;
	
#endregion
#region Unity and public
	
	/// <summary>
	/// Adds the DemoScreen prefab from Resources as an NGUI child of parent, then sets position,
	/// handler and userdata on its component before Start runs. Passing a null handler replaces the
	/// empty default, which is why OnBack checks for null.
	/// </summary>
	public static DemoScreen Show(
		GameObject parent, 
		Vector3 localPosition,
		EventHandler eventHandler, 
		object userdata)
	{
		GameObject newItem = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/DemoScreen") as GameObject);
		DemoScreen ds = newItem.GetComponent<DemoScreen>();
		ds.transform.localPosition = localPosition;
		ds.eventHandler = eventHandler;
		ds.userdata = userdata;
		return ds;
	}
	
	/// <summary>
	/// Labels are filled in Start, after Show has finished configuring the instance.
	/// </summary>
	void Start()
	{
		SetupLabels();
	}
	
	/// <summary>
	/// Escape is checked on every frame this screen is active and is treated as a back request.
	/// </summary>
	void Update()
	{
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			OnBack();
		}
	}
	
#endregion
#region Private methods
	
	/// <summary>
	/// Writes fixed texts into whichever labels exist; the registerLabel slot is given the text
	/// "Back".
	/// </summary>
	private void SetupLabels()
	{
		if(titleLabel != null && titleLabel.GetComponent<UILabel>() != null)
		{
			titleLabel.GetComponent<UILabel>().text = "Demo";
		}
		if(registerLabel != null && registerLabel.GetComponent<UILabel>() != null)
		{
			registerLabel.GetComponent<UILabel>().text = "Back";
		}
		if(op1Label != null && op1Label.GetComponent<UILabel>() != null)
		{
			op1Label.GetComponent<UILabel>().text = "OP1";
		}
		if(op2Label != null && op2Label.GetComponent<UILabel>() != null)
		{
			op2Label.GetComponent<UILabel>().text = "OP2";
		}
		if(op3Label != null && op3Label.GetComponent<UILabel>() != null)
		{
			op3Label.GetComponent<UILabel>().text = "OP3";
		}
		if(pve1Label != null && pve1Label.GetComponent<UILabel>() != null)
		{
			pve1Label.GetComponent<UILabel>().text = "PVE1";
		}
		if(pve2Label != null && pve2Label.GetComponent<UILabel>() != null)
		{
			pve2Label.GetComponent<UILabel>().text = "PVE2";
		}
		if(pve3Label != null && pve3Label.GetComponent<UILabel>() != null)
		{
			pve3Label.GetComponent<UILabel>().text = "PVE3";
		}
		if(pvp1Label != null && pvp1Label.GetComponent<UILabel>() != null)
		{
			pvp1Label.GetComponent<UILabel>().text = "PVP1";
		}
		if(pvp2Label != null && pvp2Label.GetComponent<UILabel>() != null)
		{
			pvp2Label.GetComponent<UILabel>().text = "PVP2";
		}
		if(pvp3Label != null && pvp3Label.GetComponent<UILabel>() != null)
		{
			pvp3Label.GetComponent<UILabel>().text = "PVP3";
		}
		if(characterSkillPreviewLabel != null && characterSkillPreviewLabel.GetComponent<UILabel>() != null)
		{
			characterSkillPreviewLabel.GetComponent<UILabel>().text = "CSD";
		}
	}
	
#endregion
	
	/// <summary>
	/// Reports EventType.Register together with this screen; the null check matters only when Show
	/// was given a null handler.
	/// </summary>
	private void OnBack()
	{
		if(eventHandler != null)
		{
			eventHandler(EventType.Register, this);
		}
	}
	
	
	/// <summary>
	/// Each On... handler only starts its launcher coroutine; the guard inside the coroutine, not
	/// here, stops repeated launches.
	/// </summary>
	void OnOP1()
	{
		StartCoroutine (OP1());
	}
	
	void OnOP2()
	{
		StartCoroutine (OP2());
	}
	
	void OnOP3()
	{
		StartCoroutine (OP3());
	}
	
	void OnPVE1()
	{
		StartCoroutine (Demo1());
	}
	void OnPVE2()
	{
		StartCoroutine (Demo2());
	}
	void OnPVE3()
	{
		StartCoroutine (Demo3());
	}
	void OnPVP1()
	{
		StartCoroutine (Pvp1Demo ());
	}
	void OnPVP2()
	{
		StartCoroutine (Pvp2Demo ());
	}
	void OnPVP3()
	{
		StartCoroutine (Pvp3Demo ());
	}
	
	void OnCharacterSkillPreview()
	{
		StartCoroutine (CharacterSkillPreviewDemo ());
	}
	
	IEnumerator OP1()
	{
		// A launch is already under way or done, so this press does nothing.
		if (demo)
						yield break;
		
		// The key must match the RemoveLoadingBox call at the end; OP and PvE launchers use
		// "demo/demo", PvP ones "demo/pvp", the skill preview "demo/csd".
		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		// Set before the first yield, so any press after this one already sees it and bails out.
		demo = true;
		
		// Loads only when the cache is not yet flagged loaded, requesting resource data before
		// cached data.
		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}
	
		// Waits one frame per pass until CachedDataLoaded turns true; while it stays false the
		// coroutine keeps waiting and the loading box stays up.
		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}
		
		GameSettings.IsDemoMode = true;
		// Clearing first leaves "BattleData" as the only entry in the table.
		CrossSceneDataModel.Instance.objectTable.Clear();
		// Four character slots with the third left empty; among OP1, OP2 and OP3 only LevelID
		// differs.
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 100001,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117300, false), 
				MainUIGeneral.GenerateDefaultCard(117600, false),
				null,
				MainUIGeneral.GenerateDefaultCard(118100, false),
			}
		};

		// Nothing loads here. The outer delegate is handed to CommonData.SetLoadingTexture, and
		// the camera fade and then the FightingPage load happen only when that delegate and the
		// fade's callback are invoked. OP launchers pass true as the second argument, all others
		// false.
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},true);
		
		// Removed right after arming the loading texture rather than after the scene load, because
		// the coroutine ends here.
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}
	
	/// <summary>
	/// Same steps as OP1 with another LevelID.
	/// </summary>
	IEnumerator OP2()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}

		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 100003,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117300, false), 
				MainUIGeneral.GenerateDefaultCard(117600, false),
				null,
				MainUIGeneral.GenerateDefaultCard(118100, false),
			}
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},true);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}

	/// <summary>
	/// Same steps as OP1 with another LevelID.
	/// </summary>
	IEnumerator OP3()
	{
		if (demo)
						yield break;
		
		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		demo = true;
		
		if (!CommonData.Instance.CachedDataLoaded) {
			CommonData.Instance.LoadDataFromResource ();
			CommonData.Instance.LoadDataFromCache ();
		}
		
		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
		}
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 100002,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117300, false), 
				MainUIGeneral.GenerateDefaultCard(117600, false),
				null,
				MainUIGeneral.GenerateDefaultCard(118100, false),
			}
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},true);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}

	
	/// <summary>
	/// PvE launcher: a three-card team fills the first three slots, the fourth is empty, and false
	/// is passed to SetLoadingTexture.
	/// </summary>
	IEnumerator Demo1()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 400101,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117303, false), 
				MainUIGeneral.GenerateDefaultCard(117503, false),
				MainUIGeneral.GenerateDefaultCard(117602, false),
				null,
			}
		};

		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}
	
	/// <summary>
	/// Uses the same LevelID as Demo1 with a different team.
	/// </summary>
	IEnumerator Demo2()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 400101,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117103, false), 
				MainUIGeneral.GenerateDefaultCard(116203, false),
				MainUIGeneral.GenerateDefaultCard(116403, false),
				null,
			}
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}
	
	
	/// <summary>
	/// PvE launcher with its own level and team, following the same steps as Demo1.
	/// </summary>
	IEnumerator Demo3()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/demo");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 100112,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117104, false), 
				MainUIGeneral.GenerateDefaultCard(100304, false),
				MainUIGeneral.GenerateDefaultCard(104604, false),
				null,
			}
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/demo");
	}
	
	/// <summary>
	/// PvP rank-battle launcher: besides BattleData it writes static Pvp and PvpRankBattle fields,
	/// which keep their values after this screen is gone.
	/// </summary>
	IEnumerator Pvp1Demo()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/pvp");
		
		demo = true;
		
		if (!CommonData.Instance.CachedDataLoaded) {
			CommonData.Instance.LoadDataFromResource ();
			CommonData.Instance.LoadDataFromCache ();
		}
		
		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
		}

		// Rank-battle settings for the MoneyMoney rule; the LevelID below comes from
		// PvpRankBattle.MoneyMoneyId to go with that rule.
		PvpRankBattle.active = true;
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.MoneyMoney;
		PvpRankBattle.SpendMondy = 15210;
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = PvpRankBattle.MoneyMoneyId,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(100304, false),
				MainUIGeneral.GenerateDefaultCard(105403, false),
				MainUIGeneral.GenerateDefaultCard(103803, false),
				null,
			}
		};
		
		// The opponent gets eight card slots with three filled, against the player's four slots;
		// power and rank are fixed values.
		Pvp.opponent = new Pvp.Player()
		{
			cards = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117104, false), 
				MainUIGeneral.GenerateDefaultCard(113003, false),
				MainUIGeneral.GenerateDefaultCard(104604, false),
				null,
				null,
				null,
				null,
				null,
			},
			
			power = 1486,
			rank = 99,
		};

		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/pvp");
	}
	
	/// <summary>
	/// Expedition launcher: sets PvpRankBattle.active like the rank-battle demos but with the
	/// Expedition type and Team rule, and ExpeditionId as LevelID.
	/// </summary>
	IEnumerator Pvp3Demo()
	{
		if (demo)
						yield break;

		UpdatePage.Instance.ShowLoadingBox ("demo/pvp");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
						CommonData.Instance.LoadDataFromResource ();
						CommonData.Instance.LoadDataFromCache ();
				}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
				}
		
		PvpRankBattle.active = true;
		Pvp.type = Pvp.PvpType.Expedition;
		Pvp.rule = Pvp.PvpRule.Team;
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = PvpRankBattle.ExpeditionId,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(100304, false), 
				MainUIGeneral.GenerateDefaultCard(100404, false),
				MainUIGeneral.GenerateDefaultCard(100504, false),
				null,
			}
		};
		
		Pvp.opponent = new Pvp.Player()
		{
			cards = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(117104, false), 
				MainUIGeneral.GenerateDefaultCard(116204, false),
				MainUIGeneral.GenerateDefaultCard(116404, false),
				null,
				null,
				null,
				null,
				null,
			},
			
			power = 1486,
			rank = 99,
		};

		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/pvp");
	}
	
	/// <summary>
	/// Rank battle under the OneByOne rule; unlike Pvp1Demo it does not set SpendMondy, so any
	/// value left by an earlier run stays.
	/// </summary>
	IEnumerator Pvp2Demo()
	{
		if (demo)
			yield break;
		
		UpdatePage.Instance.ShowLoadingBox ("demo/pvp");
		
		demo = true;
		
		if (!CommonData.Instance.CachedDataLoaded) 
		{
			CommonData.Instance.LoadDataFromResource ();
			CommonData.Instance.LoadDataFromCache ();
		}
		
		while (!CommonData.Instance.CachedDataLoaded) 
		{
			yield return null;
		}
		
		PvpRankBattle.active = true;
		Pvp.type = Pvp.PvpType.RankBattle;
		Pvp.rule = Pvp.PvpRule.OneByOne;
		
		GameSettings.IsDemoMode = true;
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = PvpRankBattle.OneByOneId,
			Characters = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(100304, false),
				MainUIGeneral.GenerateDefaultCard(117104, false),
				MainUIGeneral.GenerateDefaultCard(104604, false),
				null,
			}
		};
		
		Pvp.opponent = new Pvp.Player()
		{
			cards = new Game.Card[]
			{
				MainUIGeneral.GenerateDefaultCard(113003, false), 
				MainUIGeneral.GenerateDefaultCard(105403, false),
				MainUIGeneral.GenerateDefaultCard(103803, false),
				null,
				null,
				null,
				null,
				null,
			},
			
			power = 1486,
			rank = 99,
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/pvp");
	}	
	
	/// <summary>
	/// Skill-preview launcher: it logs its start, clears Pvp.active and sets up CharacterSkillDemo
	/// before writing a BattleData that holds only a LevelID and no Characters.
	/// </summary>
	IEnumerator CharacterSkillPreviewDemo ()
	{
		if (demo){
			yield break;
		}

		Debug.Log ("CharacterSkillPreviewDemo!!!");
		
		UpdatePage.Instance.ShowLoadingBox ("demo/csd");
		
		demo = true;

		if (!CommonData.Instance.CachedDataLoaded) {
			CommonData.Instance.LoadDataFromResource ();
			CommonData.Instance.LoadDataFromCache ();
		}

		while (!CommonData.Instance.CachedDataLoaded) {
			yield return null;
		}
		
		GameSettings.IsDemoMode = true;
		// A PvP demo started before leaves its PvP state set; the skill preview is no PvP battle.
		Pvp.active = false;
		CharacterSkillDemo.instance.Initialize(
			null, CharacterSkillDemo.SkillDemoType.OneVSMany);
		CrossSceneDataModel.Instance.objectTable.Clear();
		CrossSceneDataModel.Instance.objectTable["BattleData"] = new BattleInputData()
		{
			LevelID = 991001,
		};
		
		CommonData.SetLoadingTexture(delegate(){
			CameraFadeInOut.Instance.FadeOut (delegate{
				Application.LoadLevel("FightingPage");
			});
		},false);
		
		UpdatePage.Instance.RemoveLoadingBox ("demo/csd");
	}
	
	/// <summary>
	/// Passes this component to MRelease.ClearAllObjectPoint as it is destroyed.
	/// </summary>
	void OnDestroy()
	{
		MRelease.ClearAllObjectPoint(this);
	}
	
}
