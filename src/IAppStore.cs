/// <summary>
/// Marks the in-app store component (AppStore).
/// </summary>
public interface IAppStore
{
}
