/*
 * Controller help overlay. In Awake it looks up named children, fills their labels with translated
 * strings by id, and scales the plane and background to the screen. Each child also gets a
 * TweenAlpha from 0 to 1 over one second; the background's goes only to 0.7. Pressing Submit on
 * any joystick calls OnClick, which runs the root TweenAlpha and every child tween backward and
 * marks the overlay as fading out. OnFadeOutFinish acts only after OnClick has run: it calls
 * OnPlayGame and destroys the overlay, so a finish notification from the initial fade-in is
 * ignored.
 */
using UnityEngine;
using System.Collections.Generic;

public class HUDControllerMenu : MonoBehaviour
{
    public delegate void FnOnPlayGame();

    public FnOnPlayGame OnPlayGame;

    /// <summary>
    /// Holds every child tween added in Awake so OnClick can reverse them together.
    /// </summary>
    private List<TweenAlpha> listAlphas = new List<TweenAlpha>();

    /// <summary>
    /// Stays true until OnClick starts the fade-out; OnFadeOutFinish checks it.
    /// </summary>
    private bool bFadeIn = true;

    private UILabel ButtonA;
    private UILabel ButtonB;
	private UILabel ButtonL;
	private UILabel ButtonR;
	private UILabel ButtonX;
	private UILabel ButtonY;
	private UILabel Buttonll;
	private UILabel Direction;
    private UILabel Title;

    void Awake()
    {
        // Any child that is not found is skipped with no label or tween.
        Transform pChild = transform.FindChild("ButtonA");
        if (pChild != null)
        {
            ButtonA = pChild.GetComponent<UILabel>();

            if (ButtonA != null)
            {
                ButtonA.text = CommonData.Instance.TranslatedString(19);
            }
            _AddTween(pChild, 1);
		}

        pChild = transform.FindChild("ButtonB");
        if (pChild != null)
        {
            ButtonB = pChild.GetComponent<UILabel>();

            if (ButtonB != null)
            {
                ButtonB.text = CommonData.Instance.TranslatedString(20);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("ButtonX");
        if (pChild != null)
        {
            ButtonX = pChild.GetComponent<UILabel>();

            if (ButtonX != null)
            {
                ButtonX.text = CommonData.Instance.TranslatedString(21);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("ButtonY");
        if (pChild != null)
        {
            ButtonY = pChild.GetComponent<UILabel>();

            if (ButtonY != null)
            {
                ButtonY.text = CommonData.Instance.TranslatedString(24);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("ButtonL");
        if (pChild != null)
        {
            ButtonL = pChild.GetComponent<UILabel>();

            if (ButtonL != null)
            {
                ButtonL.text = CommonData.Instance.TranslatedString(18);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("ButtonR");
        if (pChild != null)
        {
            ButtonR = pChild.GetComponent<UILabel>();

            if (ButtonR != null)
            {
                ButtonR.text = CommonData.Instance.TranslatedString(25);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Buttonll");
        if (pChild != null)
        {
            Buttonll = pChild.GetComponent<UILabel>();

            if (Buttonll != null)
            {
                Buttonll.text = CommonData.Instance.TranslatedString(23);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Direction");
        if (pChild != null)
        {
            Direction = pChild.GetComponent<UILabel>();

            if (Direction != null)
            {
                Direction.text = CommonData.Instance.TranslatedString(17);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Title");
        if (pChild != null)
        {
            Title = pChild.GetComponent<UILabel>();

            if (Title != null)
            {
                Title.text = CommonData.Instance.TranslatedString(16);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Direction");
        if (pChild != null)
        {
            Direction = pChild.GetComponent<UILabel>();

            if (Direction != null)
            {
                Direction.text = CommonData.Instance.TranslatedString(17);
            }
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Plane01");
        if (pChild != null)
        {
            // Scales against a 1024-pixel reference width. For example, width 2048 with
            // OffsetScale 1 doubles the size; because of *=, this multiplies the existing scale.
            pChild.localScale *= (Screen.width / 1024.0f) * UIAutoResize.OffsetScale;
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Plane02");
        if (pChild != null)
        {
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("A");
        if (pChild != null)
        {
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("B");
        if (pChild != null)
        {
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("X");
        if (pChild != null)
        {
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("Y");
        if (pChild != null)
        {
            _AddTween(pChild, 1);
        }

        pChild = transform.FindChild("BackGround");
        if (pChild != null)
        {
            // Covers the screen plus 50 units per axis, e.g. 1280x720 becomes 1330x770 times
            // OffsetScale, and fades only to 0.7 so the scene shows through.
            pChild.localScale = new Vector3((Screen.width + 50f) * UIAutoResize.OffsetScale, (Screen.height + 50f) * UIAutoResize.OffsetScale, 1);
            _AddTween(pChild, 0.7f);
        }
    }

    void Update()
    {
        if (GameController.GetButtonDown("Submit", JoyNum.All) == true)
        {
            OnClick();
        }
    }

    void OnClick()
    {
        // Without a TweenAlpha on the root, a click does nothing.
        TweenAlpha pTween = GetComponent<TweenAlpha>();
        if (pTween != null)
        {
            bFadeIn = false;
            // Play(false) runs each tween backward toward its from value of 0.
            pTween.Play(false);

            foreach (TweenAlpha pChildTween in listAlphas)
            {
                pChildTween.Play(false);
            }
        }
    }

    void OnFadeOutFinish()
    {
        if (bFadeIn == false)
        {
            if (OnPlayGame != null)
            {
                OnPlayGame();
            }
            // Destroys the overlay only after OnPlayGame has been notified.
            Destroy(gameObject);
        }
    }

    /// <summary>
    /// Configures a one-shot linear fade from 0 to the given alpha over 1 second with no delay, and
    /// records it for OnClick.
    /// </summary>
    private void _AddTween(Transform pTrans, float to)
    {
        TweenAlpha pTween = pTrans.gameObject.AddComponent<TweenAlpha>();
        if (pTween != null)
        {
            pTween.method = UITweener.Method.Linear;
            pTween.style = UITweener.Style.Once;
            pTween.delay = 0;
            pTween.duration = 1;
            pTween.from = 0;
            pTween.to = to;
            listAlphas.Add(pTween);
        } 
    }
}
