using UnityEngine;
using System;

public class IGameCenter : MonoBehaviour
{
	protected static string m_sPlayerID;	
	protected static string m_sPlayerName;
	protected static bool m_bLoginGameCenter = false;
	
	public static bool IsLoggedInGameCenter
	{
		get
		{
			return m_bLoginGameCenter;
		}
	}
	
	public static string sPlayerID
	{
		get
		{
			return m_sPlayerID == null ? string.Empty : m_sPlayerID;
		}		
	}
	
	public static string sPlayerName
	{
		get
		{
			return m_sPlayerName == null ? string.Empty : m_sPlayerName;
		}		
	}
	
	private static IGameCenter m_Instance;
	private static GameObject m_ObjAttached;
	public static IGameCenter Instance
	{
		get
		{
			if( m_Instance == null )
			{
				m_ObjAttached = new GameObject( "GameCenter" );
				UnityEngine.Object.DontDestroyOnLoad( m_ObjAttached );
#if UNITY_IPHONE && !UNITY_EDITOR
				m_Instance = m_ObjAttached.AddComponent<IGameCenterIOS>();
#else
				m_Instance = m_ObjAttached.AddComponent<IGameCenterAndroid>();
#endif
			} // of if	
			
			return m_Instance;
		}
	}
	
	public static void DoInit()
	{
		if( Instance ) Instance.Init();
	}	
	
	public static void DoInviteFriends()
	{
		if( Instance ) Instance.InviteFriends();
	}

	public static void DoAuthenticateLocalPlayerWithFriends()
	{
		if (Instance)
			Instance.AuthenticateLocalPlayerWithFriends();
	}
	
	public virtual void Init()
	{				
	}

	public virtual void InviteFriends()
	{			
	}
	
	public virtual void AuthenticateLocalPlayerWithFriends()
	{				
	}		
}
