/*
 * Base for page animations: ExcuteAnimation stores the finish callback and then runs
 * DisplayAnimation, which by default calls back with this instance at once.
 */
using UnityEngine;
using Game;

public abstract class CardPageAnimation : MonoBehaviour
{

    public delegate void FinishCallBack(CardPageAnimation cpa);

    public FinishCallBack OnFinishAnimation;

    public void ExcuteAnimation(FinishCallBack fn, object data)
    {
        OnFinishAnimation = fn;
        DisplayAnimation(data);
    }

    public virtual void DisplayAnimation(object data)
    {
        if (OnFinishAnimation != null)
        {
            OnFinishAnimation(this);
        }
    }
}
