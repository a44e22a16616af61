using UnityEngine;

/// <summary>
/// TypewriterEffect that types FinalText (not the label's text at start) and, when all of it
/// shows, sends "OnTypewriterDone" to eventListener.
/// </summary>
public class TypewriterEffectEx : TypewriterEffect
{
    public GameObject eventListener;

    private string _finalText;

    /// <summary>
    /// Setting it starts typing the new text from its first character.
    /// </summary>
    public string FinalText
    {
        get { return _finalText; }
        set
        {
            _finalText = value;
            mReset = true;
            mActive = true;
        }
    }

    void Awake()
    {
        EventDelegate.Add(onFinished, OnTypeFinished);
    }

    protected override void Update()
    {
        if (mActive && mReset && _finalText != null)
        {
            UILabel label = GetComponent<UILabel>();
            if (label != null)
            {
                label.text = _finalText;
            }
        }
        base.Update();
    }

    private void OnTypeFinished()
    {
        if (eventListener != null)
        {
            eventListener.SendMessage("OnTypewriterDone", SendMessageOptions.DontRequireReceiver);
        }
    }
}
