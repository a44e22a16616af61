// Stands in for NGUI's UIInput.
using System.Collections.Generic;
using UnityEngine;

// An input field whose value shows on its label (the default text while empty); setting the value runs onChange,
// Submit() runs onSubmit, and the engine's OnSelect message focuses it.
public class UIInput : MonoBehaviour
{
	public static UIInput current;
	public static UIInput selection;

	public UILabel label;
	public int characterLimit = 0;
	public List<EventDelegate> onSubmit = new List<EventDelegate>();
	public List<EventDelegate> onChange = new List<EventDelegate>();

	[SerializeField] protected string mValue;

	protected string mDefaultText = "";
	protected bool mDoInit = true;

	public string defaultText
	{
		get
		{
			if (mDoInit)
				Init();
			return mDefaultText;
		}
		set
		{
			if (mDoInit)
				Init();
			mDefaultText = value;
			UpdateLabel();
		}
	}

	public string value
	{
		get
		{
			if (mDoInit)
				Init();
			return mValue ?? "";
		}
		set
		{
			if (mDoInit)
				Init();
			value = value ?? "";
			if (characterLimit > 0 && value.Length > characterLimit)
				value = value.Substring(0, characterLimit);
			if (mValue != value)
			{
				mValue = value;
				UpdateLabel();
				ExecuteOnChange();
			}
		}
	}

	// The older name of the value.
	public string text
	{
		get { return value; }
		set { this.value = value; }
	}

	public bool isSelected
	{
		get { return selection == this; }
		set
		{
			if (!value)
			{
				if (isSelected)
					OnSelect(false);
			}
			else if (!isSelected)
			{
				OnSelect(true);
			}
		}
	}

	protected void Init()
	{
		if (mDoInit && label != null)
		{
			mDoInit = false;
			mDefaultText = label.text;
			UpdateLabel();
		}
	}

	void Start() { Init(); }

	protected virtual void OnSelect(bool isSelected)
	{
		if (isSelected)
		{
			if (mDoInit)
				Init();
			selection = this;
			UICamera.inputHasFocus = true;
		}
		else if (selection == this)
		{
			selection = null;
			UICamera.inputHasFocus = false;
		}
		UpdateLabel();
	}

	public void Submit()
	{
		UIInput before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onSubmit);
		}
		finally
		{
			current = before;
		}
	}

	protected void ExecuteOnChange()
	{
		UIInput before = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = before;
		}
	}

	// The label shows the value, or the default text while the value is empty and the field is not selected.
	public void UpdateLabel()
	{
		if (label == null)
			return;
		if (mDoInit)
			Init();
		string v = mValue ?? "";
		label.text = (v.Length == 0 && !isSelected) ? mDefaultText : v;
	}
}
