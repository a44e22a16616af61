using UnityEngine;

/// <summary>
/// Counts the number on its UILabel from one value to another over a duration, then calls the
/// finish callback. StopCountLabel jumps to the end value at once. PauseCounter holds the count
/// where it is.
/// </summary>
public class UICountLabel : MonoBehaviour
{
    public delegate void CountFinish(UICountLabel countLabel);

    private UILabel _targetLabel;
    private float _startNum;
    private float _endNum;
    private float _duration;
    private float _elapsed;
    private bool _counting = false;
    private CountFinish _onFinish;

    public bool PauseCounter = false;

    public UILabel TargetLabel
    {
        get
        {
            if (_targetLabel == null)
            {
                _targetLabel = GetComponent<UILabel>();
            }
            return _targetLabel;
        }
    }

    /// <summary>
    /// The value the count ends on.
    /// </summary>
    public float MaxNum
    {
        get { return _endNum; }
    }

    public void StartCountLabel(float startNum, float endNum, float duration, CountFinish onFinish)
    {
        _startNum = startNum;
        _endNum = endNum;
        _duration = duration;
        _elapsed = 0f;
        _onFinish = onFinish;
        _counting = true;
        ShowNum(startNum);
    }

    /// <summary>
    /// Ends the count on its end value; the given callback (not the one from the start) is called.
    /// </summary>
    public void StopCountLabel(CountFinish onFinish)
    {
        _counting = false;
        ShowNum(_endNum);
        if (onFinish != null)
        {
            onFinish(this);
        }
    }

    void Update()
    {
        if (!_counting || PauseCounter)
        {
            return;
        }
        _elapsed += Time.deltaTime;
        if (_duration <= 0f || _elapsed >= _duration)
        {
            _counting = false;
            ShowNum(_endNum);
            if (_onFinish != null)
            {
                _onFinish(this);
            }
            return;
        }
        ShowNum(Mathf.Lerp(_startNum, _endNum, _elapsed / _duration));
    }

    private void ShowNum(float value)
    {
        if (TargetLabel != null)
        {
            TargetLabel.text = ((int)value).ToString();
        }
    }
}
