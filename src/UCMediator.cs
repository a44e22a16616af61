using UnityEngine;
using System;

/// <summary>
/// Mediator of the operator's account and payment SDK. No SDK is linked in this build, so the
/// player is never signed in (Login answers with a failure a frame later) and nothing is ever
/// paid (Purchase reports a failed purchase to the store manager).
/// </summary>
public class UCMediator : CDaemon<UCMediator>
{
	/// <summary>
	/// Called with the session id of a signed-in player.
	/// </summary>
	public Action<string> OnUCLoginSucceed;

	/// <summary>
	/// Called with the SDK's error text; an empty text means the player cancelled.
	/// </summary>
	public Action<string> OnUCLoginFail;

	/// <summary>
	/// SDK mode, sent as the account name when the session is checked with the game server.
	/// </summary>
	public string mode = "uc";

	private bool _bInitialized = false;

	public void Initialize()
	{
		_bInitialized = true;
	}

	/// <summary>
	/// The result comes a frame later, so callbacks set right after the call still receive it.
	/// </summary>
	public void Login()
	{
		if (!_bInitialized)
		{
			Initialize();
		}

		CDaemon.CallAfterOneFrame(() =>
		{
			if (OnUCLoginFail != null)
			{
				OnUCLoginFail("UC SDK: not signed in");
			}
		});
	}

	/// <summary>
	/// The SDK's exit dialog: with no SDK there is no session to close.
	/// </summary>
	public void Exit()
	{
	}

	public void Purchase(AppStore.Product product)
	{
		Debug.Log(string.Format("UCMediator Purchase {0}: no payment SDK, unpaid", product != null ? product.ID : string.Empty));
		CDaemon.CallAfterOneFrame(() =>
		{
			AndroidStoreManger.Instance.AndPurchaseFailed(Game.PaymentKind.UC, "5000615");
		});
	}

	/// <summary>
	/// Role data the SDK would report to the operator; kept in the log only.
	/// </summary>
	public void SubmitExtendData(string type, string data)
	{
		Debug.Log(string.Format("UCMediator SubmitExtendData {0}: {1}", type, data));
	}
}
