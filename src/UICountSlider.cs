using UnityEngine;

/// <summary>
/// Moves its UISlider from StartNum/MaxNum to EndNum/MaxNum over a duration, then calls the
/// finish callback. StopCountSlider jumps to the end value at once.
/// </summary>
public class UICountSlider : MonoBehaviour
{
    public delegate void CountFinish(UICountSlider countSlider);

    private UISlider _targetSlider;
    private float _startNum;
    private float _endNum;
    private float _maxNum;
    private float _duration;
    private float _elapsed;
    private bool _counting = false;
    private CountFinish _onFinish;

    public UISlider TargetSlider
    {
        get
        {
            if (_targetSlider == null)
            {
                _targetSlider = GetComponent<UISlider>();
            }
            return _targetSlider;
        }
    }

    public float EndNum
    {
        get { return _endNum; }
    }

    /// <summary>
    /// The value of a full bar.
    /// </summary>
    public float MaxNum
    {
        get { return _maxNum; }
    }

    public void StartCountSlider(float startNum, float endNum, float maxNum, float duration, CountFinish onFinish)
    {
        _startNum = startNum;
        _endNum = endNum;
        _maxNum = maxNum;
        _duration = duration;
        _elapsed = 0f;
        _onFinish = onFinish;
        _counting = true;
        ShowNum(startNum);
    }

    /// <summary>
    /// Ends the count on its end value; the given callback (not the one from the start) is called.
    /// </summary>
    public void StopCountSlider(CountFinish onFinish = null)
    {
        _counting = false;
        DisplayEndingValue();
        if (onFinish != null)
        {
            onFinish(this);
        }
    }

    public void DisplayEndingValue()
    {
        ShowNum(_endNum);
    }

    void Update()
    {
        if (!_counting)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_duration <= 0f || _elapsed >= _duration)
        {
            _counting = false;
            DisplayEndingValue();
            if (_onFinish != null)
            {
                _onFinish(this);
            }
            return;
        }
        ShowNum(Mathf.Lerp(_startNum, _endNum, _elapsed / _duration));
    }

    private void ShowNum(float num)
    {
        if (TargetSlider != null)
        {
            TargetSlider.sliderValue = _maxNum > 0f ? num / _maxNum : 0f;
        }
    }
}
