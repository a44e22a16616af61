/// <summary>
/// Source of the rows a page lists; the parameters depend on the provider.
/// </summary>
public interface IDataProvider
{
    object[] getData(params object[] parameters);
}
