/*
 * Represents one chat message and builds its display text when it is set up. Three constructors
 * take explicit fields, a JSON string or an already parsed dictionary. The last two go through the
 * dictionary overload of setupInfo, which fills in defaults and then calls the field overload.
 * That overload stores the properties, looks up a translated title and formats toString from it.
 */
using System.Collections.Generic;

public class ChatInfo
{
	public enum ChannelType
	{
		Channel_World,
		Channel_Guild,
	}

	public ChatInfo(long serialID, ChannelType type, int channelID, long accountID, string content, string playerName, int level)
	{
		setupInfo(serialID, type, channelID, accountID, content, playerName, level);
	}

	public ChatInfo(string sJsonInfo)
	{
		// The cast requires the JSON text to be an object at its top level.
		var parameters = (Dictionary<string, object>)MiniJSON.Json.Deserialize(sJsonInfo);
		setupInfo(parameters);
	}

	public ChatInfo(Dictionary<string, object> parameters)
	{
		setupInfo(parameters);
	}

	public long	serialID              { get; set; }
	public ChannelType	type              { get; set; }
	public int	channelID             { get; set; }
	public long	accountID             { get; set; }
	public string	content               { get; set; }
	public string	playerName            { get; set; }
	public int	lv                    { get; set; }

	public string playerNameLink
	{
		get
		{
			// For accountID 42, name Ann and lv 7, the result is "[url=42:Ann:7]Ann[/url]".
			return string.Format("[url={0}:{1}:{2}]{3}[/url]", accountID, playerName, lv, playerName);
		}
	}

	public int typeToIndex
	{
		get
		{
			// The index follows the enum order: Channel_World is 0 and Channel_Guild is 1.
			return (int)type;
		}
	}

	public string title
	{
		get; private set;
	}


	void setupInfo(long serialID, ChannelType type, int channelID, long accountID, string content, string playerName, int level)
	{
		this.serialID = serialID;
		this.type = type;
		this.channelID = channelID;
		this.accountID = accountID;
		this.content = content;
		this.playerName = playerName;
		this.lv = level;

		// A negative accountID selects string ID 0 instead of the channel's string.
		var stringID = (0L > accountID) ? 0 : typeToStringID();
		title = CommonData.Instance.TranslatedString(stringID);

		// For a non-negative account, the title is used as a format string, with {0} replaced by
		// the player link and {1} by the content.
		if(0L > accountID)
			toString = string.Format("{0} : {1}", title, this.content);
		else
			toString = string.Format(title, playerNameLink, this.content);
	}

	int typeToStringID()
	{
        return typeToStringID(type);
	}

    public static int typeToStringID(ChannelType type)
    {
        switch (type)
        {
            case ChannelType.Channel_World:
                return 5064007;
            case ChannelType.Channel_Guild:
                return 5064008;
        }

        // Values outside the enum, such as a cast from an unknown integer, fall back to the world
        // channel's string.
        return 5064007;
    }

	void setupInfo(Dictionary<string, object> parameters)
	{
		// With null parameters nothing is set, so title and toString stay null.
		if(null != parameters)
		{
			// Missing keys default to 0 or empty. Values pass through ToString and then Parse, so
			// numbers and numeric strings both work, while non-numeric text throws.
			long serialID = parameters.ContainsKey("SerialID") ? long.Parse(parameters["SerialID"].ToString()) : 0;
			ChannelType type = (ChannelType)(parameters.ContainsKey("ChannelType") ? int.Parse(parameters["ChannelType"].ToString()) : 0);
			int channelID = parameters.ContainsKey("ChannelID") ? int.Parse(parameters["ChannelID"].ToString()) : 0;
			long accountID = parameters.ContainsKey("AccountID") ? long.Parse(parameters["AccountID"].ToString()) : 0;
			string content = parameters.ContainsKey("Sentence") ? parameters["Sentence"].ToString() : string.Empty;
			string playerName = parameters.ContainsKey("Name") ? parameters["Name"].ToString() : string.Empty;
			int level = parameters.ContainsKey("Level") ? int.Parse(parameters["Level"].ToString()) : 0;
			setupInfo(serialID, type, channelID, accountID, content, playerName, level);
		}
	}

	public string toString
	{
		get; private set;
	}
}
