/*
 * Implements IGameCenter for Android with empty hooks gated by _CheckOperator, which always
 * returns true; only ResponseLogin does work, storing the login flag, player ID and name in the
 * base class fields.
 */
using UnityEngine;

public class IGameCenterAndroid : IGameCenter
{
	void Start()
	{

	}
	bool _CheckOperator()
	{
		return true;
	}
	public override void Init()
	{
		if (_CheckOperator())
		{

		}
	}

	public override void InviteFriends()
	{
		if (_CheckOperator())
		{

		}
	}
	public override void AuthenticateLocalPlayerWithFriends()
	{
		if (_CheckOperator())
		{

		}
	}

	public void StartAuthorize()
	{
		if (_CheckOperator())
		{

		}
	}

	public void ResponseLogin(string id, string pc_name)
	{
		if (_CheckOperator())
		{
			m_bLoginGameCenter = true;
			m_sPlayerID = id;
			m_sPlayerName = pc_name;
		}
	}
}
