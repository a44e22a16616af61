/*
 * Displays a combo counter on this panel using up to four digit sprites, and stores the count
 * encrypted through SimpleCrypt. ShowCombo adds to the count, redraws the digits and calls
 * KeepCombo. KeepCombo shows the panel and starts a fade-in tween that chains into ComboCountDown.
 * ComboCountDown fades the panel out and then calls ComboFail, which resets the count to zero. The
 * Tweener coroutine pulses the scale and tint of the digits. The sprite references are filled in
 * Start, so ShowCombo relies on Start having run.
 */
using System;
using UnityEngine;
using System.Collections;

public class HUDCombo : MonoBehaviour
{
    public UISprite _combosprite;
    UIPanel _pPanel;
    UISprite _pComboNum1;
    UISprite _pComboNum10;
    UISprite _pComboNum100;
    UISprite _pComboNum1000;

    UISprite[] numSprites;
    Transform container;
    Transform numbers;

    float countdown = 0f;

    public string _fspComboNum1 = "Num_1";
    public string _fspComboNum10 = "Num_10";
    public string _fspComboNum100 = "Num_100";
    public string _fspComboNum1000 = "Num_1000";
    public enum Kind
    {
        FightingComboCount = 0,
        Max = 1
    }
    /// <summary>
    /// Holds one encrypted int per Kind; Max sizes the array to a single slot.
    /// </summary>
    int[] specialValues = new int[ (int)Kind.Max ];
    private int _iComboValue{
        get { return GetAntiCheatValue(Kind.FightingComboCount); }
        set { SetAntiCheatValue(Kind.FightingComboCount, value); }
    }
    private void SetAntiCheatValue(Kind k, int val){
        specialValues[ (int)k ] = SimpleCrypt.Crypt(val);
    }
    private int GetAntiCheatValue(Kind k){
        // A stored 0 is returned as is, so the default array contents read as a combo of 0 without
        // going through Decrypt.
        if( 0 == specialValues[ (int)k ] ) return specialValues[ (int)k ];
        return SimpleCrypt.Decrypt(specialValues[ (int)k ]);
    }

    /// <summary>
    /// Static, so every instance shares it; each Awake sets it to 2 seconds.
    /// </summary>
    public static float comboDuration{ get; private set; }

    void Awake () {
		comboDuration = 2f;
	}

    // Use this for initialization
    void Start()
    {
        _pPanel = gameObject.GetComponent<UIPanel>();
        container = transform.Find("Container");
        numbers = container.Find("Numbers");
        _pComboNum1 = numbers.Find(_fspComboNum1).GetComponent<UISprite>();
        _pComboNum10 = numbers.Find(_fspComboNum10).GetComponent<UISprite>();
        _pComboNum100 = numbers.Find(_fspComboNum100).GetComponent<UISprite>();
        _pComboNum1000 = numbers.Find(_fspComboNum1000).GetComponent<UISprite>();
        numSprites = new UISprite[]{ _pComboNum1, _pComboNum10,_pComboNum100, _pComboNum1000 };
        _pPanel.alpha = 0f;
        if (CommonData.lang == CommonData.Lang.CN)
        {
            _combosprite.spriteName = "HUD_p20_1_cn";
        }
        else
        {
            _combosprite.spriteName = "HUD_p20_1";
        }
    }

    private void OnDestroy()
    {
        _pPanel = null;
        _pComboNum1 = null;
        _pComboNum10 = null;
        _pComboNum100 = null;
        _pComboNum1000 = null;
        MRelease.ClearAllObjectPoint(this);
    }

    // Update is called once per frame
    void Update ()
    {
        // Counts down to zero and clamps there; it only gates KeepCombo.
        if (countdown > 0f)
        {
            countdown -= Time.deltaTime;
            countdown = Mathf.Max(0f, countdown);
        }
    }

    public void KeepCombo(float seconds)
    {
        // Extends only when the combo is above 1 and the new time is longer than the time left.
        // For example, with countdown at 0.5 and seconds at 2, countdown becomes 2, the fade-in
        // lasts max(2-1, 0.01) = 1 s, and then ComboCountDown runs.
        if( _iComboValue > 1
            && seconds > countdown )
        {
            countdown = seconds;

            _pPanel.alpha = 1f;
            TweenAlpha alpha = TweenAlpha.Begin(gameObject, Math.Max( seconds - 1f, 0.01f ), 1f );
            alpha.method = UITweener.Method.EaseOut;
            alpha.ignoreTimeScale = false;
            // Clears onFinished before adding the callback so repeated calls chain a single
            // ComboCountDown.
            alpha.onFinished.Clear();
            EventDelegate.Add( alpha.onFinished, ComboCountDown );
        }
    }

    public void ComboFail()
    {
        _iComboValue = 0;
    }

    public void ComboCountDown()
    {
		// Fades to 0 over 1 second; ComboFail then zeroes the count.
		TweenAlpha alpha = TweenAlpha.Begin( gameObject, 1f, 0f );
        alpha.onFinished.Clear();
        EventDelegate.Add(alpha.onFinished, ComboFail);
    }

    public int GetComboValue()
    {
        return _iComboValue;
    }

    public void ShowCombo(int combo)
    {
        // The clamp to 9999 keeps the value within the four digit sprites, and the 0 floor stops
        // negative input from driving it below zero.
        _iComboValue = Mathf.Clamp( _iComboValue + combo, 0, 9999 );
        // show sprites & tweening
        if( _iComboValue <= 1 ) {
            // A combo of 0 or 1 shows nothing and leaves the timers alone.
            return;
        }

        //个位
        _pComboNum1.spriteName = string.Format("HUD_c{0}", _iComboValue % 10);
        
        //十位
        bool bShow = _iComboValue > 9;
        _pComboNum10.enabled = bShow;
        if( bShow ) {
            // Digit example for 1234: ones 4, tens 1234%100/10 = 3, hundreds 2, thousands 1. For
            // 57, only the ones and tens sprites are enabled.
            _pComboNum10.spriteName = string.Format("HUD_c{0}", _iComboValue % 100 / 10);
        }

        //百位
        bShow = _iComboValue > 99;
        _pComboNum100.enabled = bShow;
        if( bShow ) {
            _pComboNum100.spriteName = string.Format("HUD_c{0}", _iComboValue % 1000 / 100);

        }

        //千位
        bShow = _iComboValue > 999;
        _pComboNum1000.enabled = bShow;
        if( bShow ) {
            _pComboNum1000.spriteName = string.Format("HUD_c{0}", _iComboValue / 1000);
        }

        KeepCombo( comboDuration );

        // StartCoroutine cannot run on an inactive object, so the pulse is skipped there.
        if( gameObject.activeInHierarchy )
            StartCoroutine( Tweener(0.2f) );
    }

    IEnumerator Tweener(float duration)
    {
        // Scale is 1.1 below 100 and rises toward 1.2 at 1000; for example, 550 gives 1.155. Lerp
        // clamps, so any value above 1000 stays at 1.2.
        float scale = _iComboValue < 100 ? 1.1f : Mathf.Lerp(1.1f, 1.2f, _iComboValue / 1000f);
        TweenScale tweener = TweenScale.Begin(container.gameObject, duration, Vector3.one * scale);
        tweener.method = UITweener.Method.BounceIn;
        tweener.ignoreTimeScale = false;
        // Squares the target component-wise (1.1 becomes 1.21), so the numbers grow more than the
        // container.
        Vector3 squareScale = Vector3.Scale(tweener.to, tweener.to);
        // Goes white to yellow over 0–50, then yellow to red over 50–100; at 75 the color is
        // halfway between yellow and red.
        Color color = _iComboValue < 50 ? Color.Lerp(Color.white, Color.yellow, _iComboValue / 50f)
                                        : Color.Lerp(Color.yellow, Color.red, Mathf.InverseLerp(50f, 100f, _iComboValue));
        float time = 0f;
        // Each frame reads the tweener's progress, scaling the numbers up while fading the tint
        // back toward white.
        while( time <= duration ) {
            numbers.localScale = Vector3.Lerp(tweener.from, squareScale, tweener.tweenFactor);
            Array.ForEach( numSprites, sprite=> { sprite.color = Color.Lerp(color, Color.white, tweener.tweenFactor); } );
            yield return null;
            time += Time.deltaTime;
        }
        // Afterwards the numbers and the container both ease back to unit scale.
        tweener = TweenScale.Begin(numbers.gameObject, duration, Vector3.one);
        TweenScale.Begin(container.gameObject, duration, Vector3.one).method = tweener.method = UITweener.Method.EaseIn;
        tweener.ignoreTimeScale = false;
    }

}
