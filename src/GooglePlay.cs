/// <summary>
/// PublicKey returns the key at the current index; calls to SetCurrentKey compile away unless
/// UNITY_ANDROID is defined, which leaves index 0.
/// </summary>
public class GooglePlay
{
  public GooglePlay()
  {
  }

  private static string[] GoogleKeys = new string[]
  {
    "YOUR_GOOGLE_PLAY_PUBLIC_KEY_0",
    string.Empty,
    string.Empty,
    string.Empty,
    "YOUR_GOOGLE_PLAY_PUBLIC_KEY_4"
  };

  private static int currentKey = 0;

  [System.Diagnostics.Conditional("UNITY_ANDROID")]
  public static void SetCurrentKey(int val)
  {
    currentKey = val;
  }

  public static string PublicKey
  {
    get { return GoogleKeys[currentKey]; }
  }
}
