/*
 * Holds the widgets and values for one bounty entry: labels, cost, stage level and a lock flag.
 * Setting IsLock and then calling ChangeUIForLock applies the lock look through a coroutine.
 */
using UnityEngine;
using System.Collections;
using Game;

public class BountyItem : MonoBehaviour {

    public UILabel tiltleName;
    public UILabel numberLabel;
    public UILabel money;
    public UISprite mainSprite;
    public GameObject button;
    public UITexture BGTexture;
    public UITexture GoldTexture;

    public int Cost;
    public int stageLevel;

    public bool IsLock;
    public GameObject Lock;

	void Start ()
    {
	
	}
	
	void Update ()
    {
	
	}

    public void ChangeUIForLock()
    {
        StartCoroutine(ChangeStatus(0f));
    }

    /// <summary>
    /// When locked, it shows Lock, greys the background to 100/255 and dims the gold to half. When
    /// unlocked, it hides Lock and restores white. Nothing changes when Lock is null.
    /// </summary>
    IEnumerator ChangeStatus(float wt)
    {
        yield return new WaitForSeconds(wt);
        if (IsLock)
        {
            if(Lock != null)
            {
                Lock.SetActive(true);
                BGTexture.color = new Color(100f/255f, 100f/255f, 100f/255f);
                GoldTexture.color = new Color(0.5f, 0.5f, 0.5f, 1f);
            }
        }
        else
        {
            if(Lock != null)
            {
                Lock.SetActive(false);
                BGTexture.color = new Color(1f, 1f, 1f);
                GoldTexture.color = new Color(1f, 1f, 1f);
            }
        }
    }
    
}
