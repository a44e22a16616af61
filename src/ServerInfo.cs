/// <summary>
/// Holds one server's id, group, address, load status and two JSON texts. The name and option texts
/// are read per language: GetText picks the key from the current language, and name falls back to
/// its raw text when that lookup gives an empty string. stopCreate and waitSeconds parse the raw
/// option JSON on each read and give false or 0 when it is null or empty.
/// </summary>
public class ServerInfo
{
	public enum Status : int
	{
		New,
		Low,
		Normal,
		High
	}

	private string _name;

	private string _option;

	public ServerInfo (int id, int group, string name, string url, Status status, string option)
	{
		this.id = id;
		this.group = group;
		this.url = url;
		_name = name;
		this.status = status;
		_option = option;
	}

	// Properties.

	public int id { get; private set; }

	public int group { get; private set; }

	public string url { get; private set; }

	public string name {
		get {
			string str = GetText(_name, string.Empty);
			return string.Empty == str ? _name : str;
		}
	}

	public Status status { get; private set; }

	public string option { get {return GetText(_option, string.Empty);} }

	public bool stopCreate
	{
		get
		{
			if (!string.IsNullOrEmpty(_option))
			{
				// The JSON is parsed anew on every access, and nothing is cached.
				CJsonValue json = CJsonValue.Parse(_option);
				return json.Get<bool>("StopCreate");
			}
			return false;
		}
	}

	public int waitSeconds
	{
		get
		{
			if (!string.IsNullOrEmpty(_option))
			{
				CJsonValue json = CJsonValue.Parse(_option);
				return json.Get<int>("WaitSeconds");
			}
			return 0;
		}
	}

	public override string ToString ()
	{
		// Doubled braces print literal braces, and every value is written quoted, numbers
		// included.
		return string.Format("{{\"id\":\"{0}\", \"group\":\"{1}\", \"name\":\"{2}\", \"url\":\"{3}\", \"status\":\"{4}\", \"option\":\"{5}\"}}", id, group, name, url, status, option);
	}

	// Private methods.

	private string GetText(string json, string key = "")
	{
		// An empty key makes the current language's name the lookup key; name and option both rely
		// on this.
		return CJsonValue.Parse(json).Get<string>(string.Empty == key ? CommonData.lang.ToString() : key);
	}
}
