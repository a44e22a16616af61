/*
 * Tracks the server day and the next PVP rank settlement in static state, and runs a page that
 * refreshes client data when either has passed. Show builds a task queue: the full list for a new
 * day, or only the payoff for a settlement. A message box then asks the player to confirm, and
 * confirming reloads the player, whose arrival starts the queue. Each task's reply runs the next
 * one. The last reply resets the day or settlement time and shows a closing box that returns to
 * the root page and the intro.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Game;

using GLib;

public class DayPassPage : UIPageManager.UIPage
{
	static DateTimeOffset currentDay;
	static DateTimeOffset currentTime;
	static DateTimeOffset nextPvpCheckoutTime;

	GameObject panel;
	GameObject contents;
	
	UIPageManager manager;

	Queue<Action> updateTasks;

	/// <summary>
	/// Static function /// 
	/// </summary>
	public static bool debug = false;
	/// <summary>
	/// Called after a day's refresh to set the new day, clear cached PVP member states and move the
	/// settlement time on.
	/// </summary>
	public static void ResetCurrentDay()
	{
		currentDay = ServerTime.Now.Date;
		PvpRankBattle.DicMemberState.Clear();
		ResetNextPvpCheckoutTime();
	}
	
	public static void ResetNextPvpCheckoutTime()
	{
		// A refresh hour of 0 turns the settlement check off, and PvpCheckoutPastFlag then always
		// reports false.
		if( CommonData.Instance.GameSettings.PVPRankBattleRefreshTime == 0 )
			return;
		
		currentTime = ServerTime.Now;
		
		DateTimeOffset today = ServerTime.Now;
		DateTimeOffset todayTomorrow = ServerTime.Now.AddDays(1);
		
		// The settlement moment is one second before the refresh hour. A refresh hour of 5 gives
		// 04:59:59 today, or 04:59:59 tomorrow if today's has already gone by.
		DateTimeOffset todayTime = new DateTime( ServerTime.Now.Year , ServerTime.Now.Month , ServerTime.Now.Day , CommonData.Instance.GameSettings.PVPRankBattleRefreshTime - 1, 59, 59 );
		DateTimeOffset tomorrowTime = new DateTime( todayTomorrow.Year , todayTomorrow.Month , todayTomorrow.Day , CommonData.Instance.GameSettings.PVPRankBattleRefreshTime - 1, 59, 59 );
		
		if( currentTime < todayTime )
		{
			nextPvpCheckoutTime = todayTime;
		}
		else
		{
			nextPvpCheckoutTime = tomorrowTime;
		}
	}
	
	
	public static bool DayPastFlag
	{
		get 
		{ 
			if( debug ) 
				return true;
			
			DateTimeOffset now = ServerTime.Now;
			// Compares calendar days, not 24-hour spans, so one second past midnight already
			// counts as a new day.
			return (currentDay.Year != now.Year || currentDay.DayOfYear != now.DayOfYear);
		}
	}
	
	public static bool PvpCheckoutPastFlag
	{
		get 
		{ 
			if( CommonData.Instance.GameSettings.PVPRankBattleRefreshTime == 0 )
				return false;

			DateTimeOffset now = ServerTime.Now;
			return now > nextPvpCheckoutTime;
		}
	}
	
	public static bool DayPast
	{
		get 
		{ 
			return DayPastFlag || PvpCheckoutPastFlag;
		}
	}
	
	public static TimeSpan Countdown
	{
		get 
		{ 
			// Time left until the midnight after the stored day, or zero once a refresh is due.
			return DayPast ? TimeSpan.Zero : (currentDay.AddDays(1) - ServerTime.Now); 
		}
	}

	/// <summary>
	/// Override functions /// 
	/// </summary>
	public override string Name
	{
		get {return "DayPassPage";}
	}

	public override UIPanel PagePanel
	{
		get {return panel.GetComponent<UIPanel>();}		
	}

	public override void Initialize(UIPageManager manager)
	{	
		this.manager = manager;	
	}
	
	public override void Show(UIPageManager.UIPage p)
	{
		Debug.Log( "GGG" );

		// fake disabel bottom buttons for coming mail is disabled
		Main.Instance.DisabelBottomButton(true);


		if( DayPastFlag )
		{
			SetupTasks();
		}
		else if( PvpCheckoutPastFlag)
		{
			SetupPvpCheckoutTasks();
		}
			
		SetupUIWidgets(p.PagePanel.gameObject);
	}
	
	public override void Hide()
	{
		Debug.Log( "GGGGGG" );
		DestroyImmediate(panel);
		CleanUp();
		Main.Instance.DisabelBottomButton(false);
	}

	/// <summary>
	/// Setting ui widgets
	/// </summary>
	void SetupUIWidgets(GameObject parent)
	{
		// Contents are built once per page life; Hide and FakeHiding clear them so the next Show
		// rebuilds.
		if (contents != null) return;			// only once

		if (panel == null)
		{
			panel = NGUITools.AddChild(parent);
			panel.name = "DayPassPagePanel";
			panel.AddComponent<UIPanel>();
		}
		contents = NGUITools.AddChild(panel);
		contents.name = "DayPassPagePanelContents";

		contents.transform.localPosition = Vector3.zero;

		SetupMain();
	}
	
	void SetupMain()
	{
		if( DayPastFlag )
		{
			UIMessageBox.Show(PagePanel, 5000031, 5006111, 5000014, () => 
				{
					
					
					GameApp.Instance.MsgHandler.Listener.OnPlayerEnter = (msg) => 
					{
						ExecuteTask();
					};
					GameApp.Instance.MsgHandler.GetPlayer(0);
					PvpRankBattle.DicMemberState.Clear();
				});
		}
		else if( PvpCheckoutPastFlag )
		{
			UIMessageBox.Show(PagePanel, 5000031, 5120063, 5000014, () => 
			{
				
				// QuestCheck is detached during the settlement refresh. It is reattached once the
				// reloaded player arrives and the first task has been started.
				PlayerData.Instance.OnPlayerAttrChanged -= Main.Instance.QuestCheck;
				GameApp.Instance.MsgHandler.Listener.OnPlayerEnter = (msg) => 
				{
					ExecuteTask();
					PlayerData.Instance.OnPlayerAttrChanged += Main.Instance.QuestCheck;
				};
				GameApp.Instance.MsgHandler.GetPlayer(0);
				PvpRankBattle.DicMemberState.Clear();
			});
		}
	}
	
	void SetupTasks()
	{
		var h = GameApp.Instance.MsgHandler;
		updateTasks = new Queue<Action>(
			new Action[]	
			{
				() => { h.GetAvaliableActivities( OnTaskFinished ); },
				() => { h.GetContactList( OnTaskFinished ); },
			
				() => { h.GetPersonalInbox( OnTaskFinished ); },
				
				() => { h.GetActivityReward( OnTaskFinished ); },

				() => { h.get_giftevent_data( OnTaskFinished ); },

				() => { h.GetBulletins( OnTaskFinished ); },

				() => { h.GetStoreEvents( OnTaskFinished ); },

				() => { h.GetPrepaidEvents( OnTaskFinished ); },

				() => { h.GetSettings( OnTaskFinished ); },

				() => { h.GetPayoff( OnTaskFinished ); },
				
				() => { h.GetRouletteTime(OnTaskFinished); },
				
				() => { h.GetSpecialTimeBoss(OnTaskFinished);},
				
				() => { h.GetOpenVersion( OnTaskFinished ); },
	            () => { h.GetGameBulletins(OnTaskFinished);}
			});
	}
	
	void SetupPvpCheckoutTasks()
	{
		var h = GameApp.Instance.MsgHandler;
		updateTasks = new Queue<Action>(
			new Action[]	
			{
				() => { h.GetPayoff( OnTaskFinished ); }
			});
	}
	
	/// <summary>
	/// Runs the next queued request and returns false when the queue is empty. Requires a queue
	/// built by Show.
	/// </summary>
	bool ExecuteTask()
	{
		if (updateTasks.Count > 0)
		{
			Action task = updateTasks.Dequeue();
			task();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Every task passes this as its callback, so requests run strictly one after another. After
	/// the last one, the day or settlement time is reset so the flags read false again.
	/// </summary>
	void OnTaskFinished(WebMsg msg)
	{
		if ( ! ExecuteTask())
		{
			// check other message need to popup
			Main.Instance.CheckLoginEventGift();

			if( DayPastFlag )
			{
				ResetCurrentDay();
			}
			else if( PvpCheckoutPastFlag )
			{
				ResetNextPvpCheckoutTime();	
			}
				
			
			Invoke( "ShowFinishBox" , 0.35f );
		}
	}
	
	void ShowFinishBox()
	{
		UIMessageBox.Show(PagePanel, 5000031, 5006112, 5000014, () => 
		                   { 
							Main.Instance.SendLocalPushNotification();
			manager.PopPagesTo(0);

			GameApp.Instance.ShowPopBulletin = (0 < GameApp.Instance.ActivityData.GetKindOfBulletins(Bulletin.Kind.Pop, true).Count);
			GameApp.Instance.ShowBulletin = true;

			Main.Instance.IntroPage();
		});
	}

	/// <summary>
	/// Removes only the contents and the queue and keeps the panel, so SetupUIWidgets can rebuild
	/// contents under it.
	/// </summary>
	void FakeHiding()
	{
		Destroy(contents);
		contents = null;

		if (updateTasks != null)
		{
			updateTasks.Clear();
		}

		updateTasks = null;
	}

	void CleanUp()
	{
		panel = null;
		contents = null;

		if (updateTasks != null)
		{
			updateTasks.Clear();
		}

		updateTasks = null;
	}

	void OnDestory()
	{
		panel = null;
		contents = null;
		manager = null;

		if (updateTasks != null)
		{
			updateTasks.Clear();
		}

		updateTasks = null;
	}
}
