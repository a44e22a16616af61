/*
 * Forwards analytics events and user profile values from C# to a Java class through Unity's
 * Android bridge. A singleton created on first access holds one AndroidJavaObject built from the
 * class name constant. Each public method calls a static Java method of the same name with its
 * arguments passed straight through, and skips the call when that object is null.
 */
using UnityEngine;

public class IGAWorkManagerOperator
{
    private const string ObjName = "com.igaworks.adbrixtracersdk.interfaces.ADBrixManager";

    public enum Gender
    {
        FEMALE = 1,
        MALE = 2,
    };

    /// <summary>
    /// Created with the singleton. Every method checks it for null before using it to reach the
    /// Java side.
    /// </summary>
    private AndroidJavaObject m_pJavaObj = new AndroidJavaObject(ObjName);

    private static IGAWorkManagerOperator m_pInstance = null;

    public static IGAWorkManagerOperator Instance
    {
        get
        {
            if (m_pInstance == null)
            {
                m_pInstance = new IGAWorkManagerOperator();
            }
            return m_pInstance;
        }
    }

    public void firstTimeExperience(string name)
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("firstTimeExperience", name);
        }
    }

    public void retention(string name)
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("retention", name);
        }
    }

    public void buy(string name)
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("buy", name);
        }
    }

    public void setAge(int age)              // 사용자 나이
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("setAge", age);
        }
    }

    public void setGender(Gender gender)        // 성별
    {
        if (m_pJavaObj != null)
        {
            // The enum goes over as its integer value, so FEMALE sends 1 and MALE sends 2.
            m_pJavaObj.CallStatic("setGender", (int)gender);
        }
    }

    public void setUserId(string id)         // 사용자 구분 ID
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("setUserId", id);
        }
    }

    public void setDemographic(string key, string value)
    {
        if (m_pJavaObj != null)
        {
            m_pJavaObj.CallStatic("setDemographic", key, value);
        }
    }
}
