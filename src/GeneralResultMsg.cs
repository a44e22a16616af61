/// <summary>
/// Wraps a JSON result in a GLib.GUtJsSerializeRead and offers typed lookups by label. Both
/// constructors pass the action URL and null to WebMsg and differ only in where the JSON comes
/// from. Each getter hands its label and fallback value to the reader's matching Read method.
/// </summary>
public class GeneralResultMsg : WebMsg
{
    private GLib.GUtJsSerializeRead _reader;
    public GeneralResultMsg(WebService.CWebServiceResult rslt, string actionURL) : base(actionURL, null)
    {
        this._reader = new GLib.GUtJsSerializeRead(rslt.jsonObject);
    }
	public GeneralResultMsg(JSONObject jsObj, string actionURL) : base(actionURL, null)
	{
        this._reader = new GLib.GUtJsSerializeRead(jsObj);
	}
    public string GetString(string label, string defaultVal)
    {
        return this._reader.ReadString(label, defaultVal);
    }
    public int GetInt(string label, int defaultVal)
    {
        return this._reader.ReadInteger(label, defaultVal);
    }
    public long GetLong(string label, long defaultVal)
    {
        return this._reader.ReadLong(label, defaultVal);
    }
    public float GetFloat(string label, float defaultVal)
    {
        return this._reader.ReadFloat(label, defaultVal);
    }
}
