using System;

/// <summary>
/// 断言
/// 
/// A failed test throws, so a caller's loop or a table row stops there; the table loader logs
/// it with the row's line.
/// </summary>
internal static class Assert
{
    public static void Test(bool bCondition)
    {
        Test(bCondition, string.Empty);
    }

    public static void Test(bool bCondition, string sMessage)
    {
        if (!bCondition)
        {
            throw new Exception(string.IsNullOrEmpty(sMessage) ? "Assertion failed" : "Assertion failed: " + sMessage);
        }
    }
}
