/*
 * Registration form page that fills in fixed texts for its title, field labels, input placeholders
 * and buttons when it starts. Placeholders are drawn in gray to set them apart from typed text.
 * The OK and Cancel button handlers pass the public OnOK or OnCancel handler to the inherited
 * LeaveFunction.
 */
using UnityEngine;

public class RegisterPage : UIPageControl
{
	public GameObject titleLabel;

	public GameObject accountLabel;

	public GameObject passwordLabel;

	public GameObject passCofLabel;

	public GameObject mailLabel;

	public GameObject warningLabel;

	public GameObject accountInput;

	public GameObject passwordInput;

	public GameObject passCodInput;

	public GameObject mailInput;

	public GameObject contractBtn;

	public GameObject ruleBtn;

	public GameObject okBtn;

	public GameObject cancelBtn;

	/// <summary>
	/// Of these four handlers, only OnOK and OnCancel are used in this class, each passed on
	/// through LeaveFunction.
	/// </summary>
	public UIPageEventHandler OnContract;

	public UIPageEventHandler OnRule;

	public UIPageEventHandler OnOK;

	public UIPageEventHandler OnCancel;

	private void Start()
	{
		this.ShowRegisterPageLabel();
	}

	public void ShowRegisterPage()
	{
	}

	private void ShowRegisterPageLabel()
	{
		// Each label is written only when its reference and a UILabel both exist, so unassigned
		// inspector slots are skipped instead of throwing.
		if (this.titleLabel != null && this.titleLabel.GetComponent<UILabel>() != null)
		{
			this.titleLabel.GetComponent<UILabel>().text = "Account";
		}
		if (this.accountLabel != null && this.accountLabel.GetComponent<UILabel>() != null)
		{
			this.accountLabel.GetComponent<UILabel>().text = "Account";
		}
		if (this.passwordLabel != null && this.passwordLabel.GetComponent<UILabel>() != null)
		{
			this.passwordLabel.GetComponent<UILabel>().text = "Password";
		}
		if (this.passCofLabel != null && this.passCofLabel.GetComponent<UILabel>() != null)
		{
			this.passCofLabel.GetComponent<UILabel>().text = "PassConfirm";
		}
		if (this.mailLabel != null && this.mailLabel.GetComponent<UILabel>() != null)
		{
			this.mailLabel.GetComponent<UILabel>().text = "Mail";
		}
		// Inputs and buttons carry their label on a child, so these use GetComponentInChildren. It
		// also checks the object itself and returns the first UILabel found, and the text and
		// color calls both reach that same label.
		if (this.accountInput != null && this.accountInput.GetComponentInChildren<UILabel>() != null)
		{
			this.accountInput.GetComponentInChildren<UILabel>().text = "Account Input";
			this.accountInput.GetComponentInChildren<UILabel>().color = Color.gray;
		}
		if (this.passwordInput != null && this.passwordInput.GetComponentInChildren<UILabel>() != null)
		{
			this.passwordInput.GetComponentInChildren<UILabel>().text = "Password Input";
			this.passwordInput.GetComponentInChildren<UILabel>().color = Color.gray;
		}
		if (this.passCodInput != null && this.passCodInput.GetComponentInChildren<UILabel>() != null)
		{
			this.passCodInput.GetComponentInChildren<UILabel>().text = "Pass Confirm Input";
			this.passCodInput.GetComponentInChildren<UILabel>().color = Color.gray;
		}
		if (this.mailInput != null && this.mailInput.GetComponentInChildren<UILabel>() != null)
		{
			this.mailInput.GetComponentInChildren<UILabel>().text = "Mail Input";
			this.mailInput.GetComponentInChildren<UILabel>().color = Color.gray;
		}
		if (this.contractBtn != null && this.contractBtn.GetComponentInChildren<UILabel>() != null)
		{
			this.contractBtn.GetComponentInChildren<UILabel>().text = "Contract";
		}
		if (this.ruleBtn != null && this.ruleBtn.GetComponentInChildren<UILabel>() != null)
		{
			this.ruleBtn.GetComponentInChildren<UILabel>().text = "Rule";
		}
		if (this.okBtn != null && this.okBtn.GetComponentInChildren<UILabel>() != null)
		{
			this.okBtn.GetComponentInChildren<UILabel>().text = "Register";
		}
		if (this.cancelBtn != null && this.cancelBtn.GetComponentInChildren<UILabel>() != null)
		{
			this.cancelBtn.GetComponentInChildren<UILabel>().text = "Back";
		}
	}

	private void OnContractBtnClick()
	{
	}

	private void OnRuleBtnClick()
	{
	}

	/// <summary>
	/// The handler is passed as it is, including null when none was assigned.
	/// </summary>
	private void OnOKBtnClick()
	{
		this.LeaveFunction(this.OnOK);
	}

	private void OnCancelBtnClick()
	{
		this.LeaveFunction(this.OnCancel);
	}
}
