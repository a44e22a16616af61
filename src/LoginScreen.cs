/*
 * Login dialog that collects a username and password and reports OK or Cancel to a single
 * callback. Show instantiates the prefab under a parent and stores the callback and caller data.
 * Start then labels the widgets, caches the two NGUI inputs and focuses the username field. Each
 * frame Update maps Return to OnConfirmed, Escape to OnCanceled and Tab to a focus toggle.
 * OnConfirmed copies the input values into Username and Password before invoking the callback, so
 * the handler can read them from its target argument.
 */
using System;
using UnityEngine;

public class LoginScreen : MonoBehaviour
{
	public delegate void EventHandler(LoginScreen.EventType t, LoginScreen target);

	public enum EventType
	{
		OK,
		Cancel,
		Register
	}

	[SerializeField]
	private GameObject titleLabel;

	[SerializeField]
	private GameObject accInput;

	[SerializeField]
	private GameObject accLabel;

	[SerializeField]
	private GameObject passInput;

	[SerializeField]
	private GameObject passLabel;

	[SerializeField]
	private GameObject okBtnLabel;

	[SerializeField]
	private GameObject cancelLabel;

	[SerializeField]
	private GameObject registerLabel;

	private string _username = string.Empty;

	private string _password = string.Empty;

	private object userdata;

	private UIInput usernameInput;

	private UIInput passwordInput;

	/// <summary>
	/// Starts as a no-op so the dialog works without a handler. Show replaces it, possibly with
	/// null, which is why each invoke checks for null first.
	/// </summary>
	private LoginScreen.EventHandler eventHandler = new LoginScreen.EventHandler(delegate(LoginScreen.EventType t, LoginScreen src)
	{
	});

	private static LoginScreen.EventHandler dtl;

	public string Username
	{
		get
		{
			return this._username;
		}
	}

	public string Password
	{
		get
		{
			return this._password;
		}
	}

	public object Userdata
	{
		get
		{
			return this.userdata;
		}
	}

	/// <summary>
	/// The fields are set right after instantiation and before Start runs on the object's first
	/// frame, so Start and Update already see the handler and userdata.
	/// </summary>
	public static LoginScreen Show(GameObject parent, Vector3 localPosition, LoginScreen.EventHandler eventHandler, object userdata)
	{
		LoginScreen component = NGUITools.AddChild(parent, Resources.Load("UILocal/Prefabs/LoginScreen") as GameObject).GetComponent<LoginScreen>();
		component.transform.localPosition = localPosition;
		component.eventHandler = eventHandler;
		component.userdata = userdata;
		return component;
	}

	private void Start()
	{
		this.SetupLabels();
		this.usernameInput = this.accInput.GetComponentInChildren<UIInput>();
		this.passwordInput = this.passInput.GetComponentInChildren<UIInput>();
		this.usernameInput.isSelected = true;
		// In debug builds the fields are prefilled with the values OnConfirmed saved to
		// PlayerPrefs last time; missing keys give empty strings.
		if (Debug.isDebugBuild)
		{
			this.usernameInput.value = PlayerPrefs.GetString("devUsername");
			this.passwordInput.value = PlayerPrefs.GetString("devPassword");
		}
	}

	private void Update()
	{
		// The else-if chain handles at most one key per frame, with Return taking precedence over
		// Escape and Escape over Tab.
		if (Input.GetKeyDown(KeyCode.Return))
		{
			this.OnConfirmed();
		}
		else if (Input.GetKeyDown(KeyCode.Escape))
		{
			this.OnCanceled();
		}
		else if (Input.GetKeyDown(KeyCode.Tab))
		{
			// Tab focuses username when nothing or the password is focused, and focuses password
			// only when username is focused. For example, with username focused one Tab moves to
			// password and the next moves back to username.
			if ((!this.usernameInput.isSelected && !this.passwordInput.isSelected) || this.passwordInput.isSelected)
			{
				this.usernameInput.isSelected = true;
			}
			else
			{
				this.passwordInput.isSelected = true;
			}
		}
	}

	private void SetupLabels()
	{
		// Each text is set only when both the reference and its UILabel exist, so a prefab lacking
		// one keeps its own text.
		if (this.titleLabel != null && this.titleLabel.GetComponent<UILabel>() != null)
		{
			this.titleLabel.GetComponent<UILabel>().text = "Login";
		}
		if (this.accLabel != null && this.accLabel.GetComponent<UILabel>() != null)
		{
			this.accLabel.GetComponent<UILabel>().text = "Username";
		}
		if (this.passLabel != null && this.passLabel.GetComponent<UILabel>() != null)
		{
			this.passLabel.GetComponent<UILabel>().text = "Password";
		}
		if (this.okBtnLabel != null && this.okBtnLabel.GetComponent<UILabel>() != null)
		{
			this.okBtnLabel.GetComponent<UILabel>().text = "Login";
		}
		if (this.cancelLabel != null && this.cancelLabel.GetComponent<UILabel>() != null)
		{
			this.cancelLabel.GetComponent<UILabel>().text = "Cancel";
		}
		if (this.registerLabel != null && this.registerLabel.GetComponent<UILabel>() != null)
		{
			this.registerLabel.GetComponent<UILabel>().text = "Register";
		}
		if (this.accInput != null && this.accInput.GetComponentInChildren<UILabel>() != null)
		{
			this.accInput.GetComponentInChildren<UILabel>().text = "Input";
		}
		if (this.passInput != null && this.passInput.GetComponentInChildren<UILabel>() != null)
		{
			this.passInput.GetComponentInChildren<UILabel>().text = "Input";
		}
	}

	private void OnConfirmed()
	{
		// Reads the inputs through the hierarchy rather than the cached fields, and stores the
		// values before the callback runs so Username and Password are current inside the handler.
		this._username = this.accInput.GetComponentInChildren<UIInput>().value;
		this._password = this.passInput.GetComponentInChildren<UIInput>().value;
		if (Debug.isDebugBuild)
		{
			PlayerPrefs.SetString("devUsername", this._username);
			PlayerPrefs.SetString("devPassword", this._password);
		}
		if (this.eventHandler != null)
		{
			this.eventHandler(LoginScreen.EventType.OK, this);
		}
	}

	private void OnCanceled()
	{
		if (this.eventHandler != null)
		{
			this.eventHandler(LoginScreen.EventType.Cancel, this);
		}
	}

	private void OnRegistered()
	{
		if (this.eventHandler != null)
		{
			this.eventHandler(LoginScreen.EventType.Register, this);
		}
	}

	private void OnDestroy()
	{
		// Passes this component to MRelease.ClearAllObjectPoint as it is destroyed.
		MRelease.ClearAllObjectPoint(this);
	}
}
