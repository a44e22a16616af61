// Stands in for the iTween animation library: MoveTo tweens run on the frame loop as components of the moved object.
using System;
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        easeOutExpo,
    }

    Vector3 m_From;
    Vector3 m_To;
    bool m_IsLocal;
    float m_Time = 1f;
    float m_Elapsed;
    bool m_Started;
    bool m_Done;
    EaseType m_EaseType = EaseType.easeOutExpo;
    GameObject m_OnCompleteTarget;
    string m_OnComplete;
    object m_OnCompleteParams;

    /// <summary>Pairs up name, value, name, value, ... into a table of tween arguments.</summary>
    public static Hashtable Hash(params object[] args)
    {
        Hashtable hashTable = new Hashtable(args.Length / 2);
        if (args.Length % 2 != 0)
        {
            Debug.LogError("Tween Error: Hash requires an even number of arguments!");
            return null;
        }
        for (int i = 0; i < args.Length - 1; i += 2)
            hashTable.Add(args[i], args[i + 1]);
        return hashTable;
    }

    /// <summary>
    /// Moves target to "position" (world, or local with "isLocal") over "time" seconds with
    /// "easeType", then sends "onComplete" to "onCompleteTarget" (target by default) with
    /// "onCompleteParams". Names are matched without regard to case. A new move replaces a
    /// running one on the same object.
    /// </summary>
    public static void MoveTo(GameObject target, Hashtable args)
    {
        Hashtable clean = new Hashtable(StringComparer.OrdinalIgnoreCase);
        foreach (DictionaryEntry entry in args)
            clean[entry.Key.ToString()] = entry.Value;

        Stop(target);
        iTween tween = target.AddComponent<iTween>();
        if (clean.ContainsKey("position"))
            tween.m_To = (Vector3)clean["position"];
        if (clean.ContainsKey("islocal"))
            tween.m_IsLocal = (bool)clean["islocal"];
        if (clean.ContainsKey("time"))
            tween.m_Time = Convert.ToSingle(clean["time"]);
        if (clean.ContainsKey("easetype"))
            tween.m_EaseType = (EaseType)clean["easetype"];
        tween.m_OnComplete = clean["oncomplete"] as string;
        tween.m_OnCompleteTarget = clean["oncompletetarget"] as GameObject ?? target;
        tween.m_OnCompleteParams = clean["oncompleteparams"];
    }

    /// <summary>How many tweens are running on target.</summary>
    public static int Count(GameObject target)
    {
        int count = 0;
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            if (!tween.m_Done)
                count++;
        }
        return count;
    }

    /// <summary>Stops every tween on target where it stands, without its onComplete.</summary>
    public static void Stop(GameObject target)
    {
        foreach (iTween tween in target.GetComponents<iTween>())
        {
            tween.m_Done = true;
            Destroy(tween);
        }
    }

    void Update()
    {
        if (m_Done)
            return;
        if (!m_Started)
        {
            m_From = m_IsLocal ? transform.localPosition : transform.position;
            m_Started = true;
        }
        else
        {
            m_Elapsed += Time.deltaTime;
        }

        float percentage = m_Time <= 0f ? 1f : Mathf.Clamp01(m_Elapsed / m_Time);
        Vector3 value = percentage >= 1f ? m_To : new Vector3(
            Ease(m_From.x, m_To.x, percentage),
            Ease(m_From.y, m_To.y, percentage),
            Ease(m_From.z, m_To.z, percentage));
        if (m_IsLocal)
            transform.localPosition = value;
        else
            transform.position = value;

        if (percentage >= 1f)
        {
            m_Done = true;
            Destroy(this);
            if (!string.IsNullOrEmpty(m_OnComplete) && m_OnCompleteTarget != null)
                m_OnCompleteTarget.SendMessage(m_OnComplete, m_OnCompleteParams, SendMessageOptions.DontRequireReceiver);
        }
    }

    // easeOutExpo, the one curve the game asks for.
    static float Ease(float start, float end, float value)
    {
        return (end - start) * (-Mathf.Pow(2f, -10f * value) + 1f) + start;
    }
}
