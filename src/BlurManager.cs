using UnityEngine;

/// <summary>
/// Scene object that keeps the HUD blur state in _bUIMask. Instance is null until a BlurManager
/// wakes in the scene, so callers test it first.
/// </summary>
public class BlurManager : MonoBehaviour
{
    /// <summary>
    /// OnBlurEventMask names the blur plane a HUD dialog shows over; an empty name takes the blur
    /// away again.
    /// </summary>
    public class UIMask
    {
        private string _maskName = string.Empty;

        public string MaskName
        {
            get { return _maskName; }
        }

        public void OnBlurEventMask(string maskName)
        {
            _maskName = maskName ?? string.Empty;
        }
    }

    public static BlurManager Instance { get; private set; }

    public UIMask _bUIMask = new UIMask();

    void Awake()
    {
        Instance = this;
    }

    void OnDestroy()
    {
        if (Instance == this)
        {
            Instance = null;
        }
    }
}
