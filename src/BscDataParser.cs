/*
 * 动作数据Bsc格式
行为名 = {
  Hit = {
    {
      frame: 帧序列,
      IP1: 第1个整形参数,
      IP2: 第2个整形参数,
      IP3: 第3个整形参数,
      IP4: 第4个整形参数,
      IP5: 第5个整形参数,
      SFXName: 创建SFX的服务器标识,
      HPOffset: 该次攻击的目标的hp会从0-1,乘以该Offset
    }
  },
  Sound = {
    {
      frame: 帧序列,
      IP1: 资源ID
    }
  },
  SFX = {
    {
      frame: 帧序列,
      SP1: "投射物名称"
    },
    {
      frame: 帧序列,
      SP1: "特效名称"
    }
  },
  camera_shake = {
    {
      frame: 帧序列,
      IP1: 相机震动的等级,
      IP2: 震动时间比例,
      IP3: 震动强度比例,
      IP4: 强制震动延迟时间(毫秒)
    }
  },
  hold = {
    {
      frame: 帧序列,
      IP1: 目标身上hold特效ID,
      FP1: 持续时间
    }
  }
}
以上为一份bsc动作数据。
frame为序列索引,IP为int参数，FP为float参数，SP为string参数，
 */


using UnityEngine;


using System.Collections;
using System.Collections.Generic;
using MiniJSON;

/// <summary>
/// Parses action data in two forms: the brace text format described above, through Parse and
/// ParseFromFile, and JSON, through ParseJson. Both register one BscFullData per action name in
/// mFullDataList. The text path walks the string by character index and carries the action and
/// group being built in mTempFullData and mTempData between the helper methods.
/// </summary>
public class BscDataParser
{
	public List<BscData> m_DataList = new List<BscData>();
	/// <summary>
	/// Keyed by action name. Neither Parse nor ParseJson clears it, so repeated calls add to the
	/// same map. A duplicate name is logged and the first definition is kept.
	/// </summary>
	public Dictionary<string ,BscFullData > mFullDataList = new Dictionary<string ,BscFullData>();
	BscFullData mTempFullData;
	/// <summary>
	/// Scratch target for _ParseOneData and _ParseFrameData(string), so _ParseOneFullData must
	/// assign a fresh BscData before each group is parsed.
	/// </summary>
	BscData mTempData;
	/// <summary>
	/// Filled by _ParseFrameDataStringToList and read straight after by _ParseOneData. It is
	/// cleared on each fill, so it holds only the current group's entries.
	/// </summary>
	List<string> mTempFrameDataStringList = new List<string>();
	/// <summary>
	/// Holds the current file name and the 1-based action count; the code uses them only in log
	/// messages.
	/// </summary>
	ErrorLog FileErrorLog = new ErrorLog();

	/// <summary>
	/// Matches the trimmed text exactly and case-sensitively, so " sound " gives Sound but "Sound"
	/// gives None. _ParseOneData treats None as a failure.
	/// </summary>
	BscDataType _ParseType(string typeText)
	{
		string text = typeText.Trim();
		BscDataType type = BscDataType.None;

		if (text == "hit")
		{
			type = BscDataType.Hit;
		}
		else if (text == "sound")
		{
			type = BscDataType.Sound;
		}
		else if (text == "SFX")
		{
			type = BscDataType.SFX;
		}
		else if (text == "camera_shake")
		{
			type = BscDataType.CameraShake;
		}
		else if (text == "hold")
		{
			type = BscDataType.Hold;
		}
		else if (text == "buff")
		{
			type = BscDataType.Buff;
		}
		else if( text == "muso")
		{
			type = BscDataType.Muso;
		}
		else if( text == "take")
		{
			type = BscDataType.Take;
		}
		else if( text == "cure")
		{
			type = BscDataType.Cure;
		}
		else if( text == "flyitem")
		{
			type = BscDataType.FlyItem;
		}
		else if( text == "weapon")
		{
			type = BscDataType.Weapon;
		}
		else if( text == "trail")
		{
			type = BscDataType.Trail;
		}
		else if(text == "drag")
		{
			type = BscDataType.Drag;
		}
		else if(text == "pause")
		{
			type = BscDataType.Pause;
		}
		else if(text == "ghost_effect")
		{
			type = BscDataType.GhostEffect;
		}
		else if(text == "twinkle")
		{
			type = BscDataType.Twinkle;
		}
		else if(text == "speed")
		{
			type = BscDataType.Speed;
		}
		else if(text == "skill_buff")
		{
			type = BscDataType.SkillBuff;
		}
		else if(text == "add_sp")
		{
			type = BscDataType.AddSP;
		}
		else if(text == "summon")
		{
			type = BscDataType.Summon;
		}

		return type;
	}

	//找到以stIndex位置开始的数据;
	bool _ParseFrameDataStartAndEndIndex(string text, int stIndex, ref int dataStIndex, ref int dataEdIndex)
	{
		// Depth counting starts at this brace, so it counts as 1. The scan stops on the '}' that
		// brings depth back to 0. For "= {{a},{b}}", dataEdIndex ends on the last brace.
		dataStIndex = text.IndexOf('{', stIndex);
		if (dataStIndex < 0)
		{
			Debug.Log("ERROR:Parser can't get frame data start");
			return false;
		}
		bool success = false;
		int heirarchyCount = 0;

		dataEdIndex = dataStIndex;
		while (dataEdIndex < text.Length)
		{
			if (text[dataEdIndex] == '{')
			{
				heirarchyCount++;
			}
			else if (text[dataEdIndex] == '}')
			{
				heirarchyCount--;
				if (heirarchyCount <= 0)
				{
					success = true;
					break;
				}
			}
			dataEdIndex++;
		}
		if (!success)
		{
			Debug.Log("ERROR:Parser can't get frame data end");
		}
		return success;
	}

	/// <summary>
	/// Splits the inside of a group into its top-level "{...}" entries. Commas only reset
	/// beginIndex at depth 0, so "{frame=1,IP1=2},{frame=3}" yields two entries. A group of "{}" or
	/// "{ }" gives edIndex &lt;= stIndex and returns false, which makes _ParseOneData fail.
	/// </summary>
	bool _ParseFrameDataStringToList(string text, int stIndex, int edIndex)
	{
		if (edIndex <= stIndex)
		{
			return false;
		}
		mTempFrameDataStringList.Clear();
		bool first = false;
		bool groupAdded = false;
		int heirarchyCount = 0;
		int beginIndex = stIndex;
		for (int i = stIndex; i <= edIndex; i++)
		{
			if (text[i] == '{')
			{
				first = true;
				heirarchyCount++;
			}
			else if (text[i] == '}')
			{
				heirarchyCount--;
				// groupAdded keeps a second top-level group with no comma before it from being
				// added, so "{a}{b}" yields only "{a}".
				if (heirarchyCount == 0 && first && !groupAdded)
				{
					// beginIndex sits just after the previous comma, so the substring can start
					// with whitespace; Trim leaves the braces at both ends for _ParseFrameData to
					// strip.
					mTempFrameDataStringList.Add(text.Substring(beginIndex, i - beginIndex + 1).Trim());
					groupAdded = true;
				}
			}
			else if (text[i] == ',')
			{
				groupAdded = false;
				if (heirarchyCount == 0)
				{
					beginIndex = i + 1;
				}
			}
		}
		return true;
	}

	void _ParseFrameData(string text)
	{
		// Drops the outer braces, then splits on every ',' and '='. A value therefore cannot
		// contain either character, and every piece needs exactly one '='.
		string frameText = text.Substring(1, text.Length - 2);
		string[] varValues = frameText.Split(',');
		BscFrameData frameData = new BscFrameData();
		bool error = false;
		foreach (string item in varValues)
		{
			string[] varValue = item.Split('=');
			if (varValue.Length != 2)
			{
				Debug.Log("Split error");
				error = true;
				// This FormatException is logged and rethrown by Parse, and ParseFromFile turns it
				// into false.
				throw new System.FormatException(@"Split error");
			}
			// A key that is not "frame" and does not start with IP, FP or SP leaves parsed true,
			// so it is ignored rather than rejected. A false result drops only this frame.
			if (!_ParseFrameData(varValue[0].Trim(), varValue[1].Trim(), frameData))
			{
				Debug.Log("Parse frame data error");
				error = true;
				break;
			}
		}
		if (!error) mTempData.mFrameDataList.Add(frameData);
	}

	/// <summary>
	/// The index is taken from the digits after the two-letter prefix, so "IP3" gives 3. Only 1 to
	/// 7 are accepted; "IP0" or "IP8" returns false. A non-numeric value makes int.Parse throw.
	/// </summary>
	bool _ParseFrameDataIntValue(string strVar, string strValue, BscFrameData data)
	{
		int index = int.Parse(strVar.Substring(2));
		int value = int.Parse(strValue);
		if (index<=0 || index >7)
		{
			return false;
		}
		switch (index)
		{
			case 1:
				data.IP1 = value;
				break;
			case 2:
				data.IP2 = value;
				break;
			case 3:
				data.IP3 = value;
				break;
			case 4:
				data.IP4 = value;
				break;
			case 5:
				data.IP5 = value;
				break;
			case 6:
				data.IP6 = value;
				break;
			case 7:
				data.IP7 = value;
				break;
			default:
				break;
		}
		// The array mirrors the named fields at zero-based positions, so IP3 also lands in ip[2].
		data.ip[index-1] = value;
		return true;
	}

	bool _ParseFrameDataFloatValue(string strVar, string strValue, BscFrameData data)
	{
		// Same scheme as the int version, but the accepted range is FP1 to FP6.
		int index = int.Parse(strVar.Substring(2));
		float value = float.Parse(strValue);
		if (index<=0 || index >6)
		{
			return false;
		}
		switch (index)
		{
			case 1:
				data.FP1 = value;
				break;
			case 2:
				data.FP2 = value;
				break;
			case 3:
				data.FP3 = value;
				break;
			case 4:
				data.FP4 = value;
				break;
			case 5:
				data.FP5 = value;
				break;
			case 6:
				data.FP6 = value;
				break;
			default:
				break;
		}
		data.fp[index-1]=value;
		return true;
	}

	bool _ParseFrameDataStringValue(string strVar, string strValue, BscFrameData data)
	{
		int index = int.Parse(strVar.Substring(2));
		// Removes every leading and trailing double quote, so "\"arrow\"" becomes arrow. Only SP1
		// to SP5 are accepted.
		string value = strValue.Trim(new char[] { '\"' });
		if (index <= 0 || index > 5)
		{
			Debug.Log("ERROR:" + index);
			return false;
		}
		switch (index)
		{
			case 1:
				data.SP1 = value;
				break;
			case 2:
				data.SP2 = value;
				break;
			case 3:
				data.SP3 = value;
				break;
			case 4:
				data.SP4 = value;
				break;
			case 5:
				data.SP5 = value;
				break;
			default:
				break;
		}
		data.sp[index-1] = value;
		return true;
	}

	bool _ParseFrameData(string strVar,string strValue,BscFrameData data)
	{
		bool parsed = true;
		if (strVar=="frame")
		{
			try
			{
				float f = float.Parse(strValue);
				data.Frame = f;
				data.frame = f;
				parsed = true;
			}
			catch
			{
                Debug.Log("TEST");
			}
		}
		else if (strVar.Substring(0, 2) == "IP")
		{
			parsed = _ParseFrameDataIntValue(strVar, strValue, data);
			if (!parsed)
			{
                Debug.Log("Parse int error");
			}
		}
		else if (strVar.Substring(0, 2) == "FP")
		{
			parsed = _ParseFrameDataFloatValue(strVar, strValue, data);
			if (!parsed)
			{
                Debug.Log("Parse float error");
			}
		}
		else if (strVar.Substring(0, 2) == "SP")
		{
			parsed = _ParseFrameDataStringValue(strVar, strValue, data);
			if (!parsed)
			{
                Debug.Log("Parse str error");
			}
		}
		return parsed;
	}

	/// <summary>
	/// Reads one "type = { ... }" group from stIndex: the type is the text up to the next '=', and
	/// the body is the brace block after it. edIndex receives that block's closing brace, so the
	/// caller resumes just past it.
	/// </summary>
	bool _ParseOneData(string text, int stIndex, ref int edIndex)
	{
		int equal = text.IndexOf('=', stIndex);
		if (equal < 0)
		{
			Debug.Log("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneData");
			return false;
		}
		string typeText = text.Substring(stIndex, equal - stIndex);
		BscDataType type = _ParseType(typeText);
		if (type == BscDataType.None)
		{
			Debug.LogError("ERROR:Parser can't get data type In " + stIndex + "at _ParseOneData");
			return false;
		}
		mTempData.mDataType = type;
		int dataStIndex = 0;
		int dataEdIndex = 0;

		if (!_ParseFrameDataStartAndEndIndex(text, equal + 1, ref dataStIndex, ref dataEdIndex))
		{
			return false;
		}
		edIndex = dataEdIndex;
		if (!_ParseFrameDataStringToList(text, dataStIndex + 1, dataEdIndex - 1))
		{
			return false;
		}
		// Each entry is parsed on its own, so a rejected entry removes only that frame from
		// mTempData.
		foreach (string item in mTempFrameDataStringList)
		{
			_ParseFrameData(item);
		}
		return true;
	}

	/// <summary>
	/// Finds the outermost brace pair after stIndex: tagStIndex gets the first '{' and tafEdIndex
	/// its matching '}'. Returns false if the braces never balance.
	/// </summary>
	bool _FindScopeEnd(string text, int stIndex,ref int tagStIndex,ref int tafEdIndex)
	{
		int index = stIndex;
		bool first = false;
		bool success = false;
		int heirarchyCount = 0;
		while (index < text.Length)
		{
			if (text[index] == '{')
			{
				if (heirarchyCount == 0&&!first)
				{
					tagStIndex = index;
				}
				first = true;
                heirarchyCount++;
			}
			else if (text[index] == '}')
			{
				heirarchyCount--;
				if (heirarchyCount == 0 && first)
				{
					tafEdIndex = index;
					success = true;
					break;
				}
			}
			index++;
		}
		return success;
	}

	/// <summary>
	/// Reads one action: the name before the first '=', then its outer braces, then each group
	/// inside them through _ParseOneData. edIndex gets the action's closing brace.
	/// </summary>
	bool _ParseOneFullData(string text, int stIndex, ref int edIndex)
	{
		int equalIndex = text.IndexOf('=', stIndex);
		if (equalIndex < 0)
		{
			Debug.LogError("ERROR:Parser can't get a equal In " + stIndex + "at _ParseOneFullData.");
			return false;
		}
		bool success = true;
		mTempFullData = new BscFullData();
		// The name runs up to '=' and is trimmed, so both "name = {" and "name={" give the full
		// name.
		mTempFullData.mActionName = text.Substring(stIndex, equalIndex - stIndex).Trim();
		int scopeBeginIndex = 0;
		int scopeEndIndex = 0;
		if (!_FindScopeEnd(text, equalIndex + 1, ref scopeBeginIndex, ref scopeEndIndex))
		{
			Debug.LogError("ERROR:Parser can't get scopeEnd In " + stIndex + "at _ParseFullData.");
			return false;
		}
		edIndex = scopeEndIndex;
		mTempData = new BscData();
		int stIndex1 = scopeBeginIndex + 1;
		int edIndex1 = 0;
		//////////////////split text;
		do
		{
			bool hasData = false;
			for (int x = stIndex1; x < scopeEndIndex; x++)
			{
				// Blank space up to the closing brace ends the loop. Spaces and tabs are
				// skipped here too, so trailing whitespace before '}' does not trigger another
				// _ParseOneData.
				if (text[x] != '\n' && text[x] != '}' && text[x] != '\r' && text[x] != ' ' && text[x] != '\t')
				{
					hasData = true;
					break;
				}
			}
			if (!hasData)
			{
				break;
			}
			mTempData = new BscData();
			// One bad group fails the whole action, and Parse then stops.
			if (!_ParseOneData(text, stIndex1, ref edIndex1))
			{
				success = false;
				break;
			}
			mTempFullData.mDataList.Add(mTempData);
			// The next group search begins right after this group's closing brace. The loop ends
			// once that position reaches the action's closing brace.
			stIndex1 = edIndex1 + 1;
		} while (stIndex1 < scopeEndIndex);
		return success;
	}

	bool _HaveDataToParse(string text, int stIndex)
	{
		int index = stIndex;
		bool hasData = false;
		while (index < text.Length)
		{
			// Returns true if any character other than newline, space, CR, tab or NUL appears
			// from stIndex on, so trailing whitespace does not start another parse.
			if (text[index] != '\n' && text[index] != ' ' && text[index] != '\0' && text[index] != '\r' && text[index] != '\t')
			{
				hasData = true;
			}
			index++;
		}
		return hasData;
	}

	/// <summary>
	/// Parses actions one after another until only whitespace remains. It returns false at the
	/// first bad action, but actions parsed before it stay in mFullDataList.
	/// </summary>
	public bool Parse(string text)
	{
		bool success = true;

		int bscStartIndex = 0;
		int bscEndIndex = 0;
		// The action counter restarts at 1 on every call, so log messages count actions within
		// this text only.
		FileErrorLog.BscFullDataIndex = 1;
		m_DataList.Clear();
		try
		{
			while (bscStartIndex < text.Length)
			{
				if (!_HaveDataToParse(text, bscStartIndex))
				{
					break;
				}
				mTempFullData = new BscFullData();
				if (!_ParseOneFullData(text, bscStartIndex, ref bscEndIndex))
				{

					success = false;
					// Math.Max keeps the excerpt length at zero or more. If the second action
					// fails before its scope is found, bscEndIndex still holds the previous end,
					// which equals bscStartIndex - 1, so the length is 0.
					Debug.LogError(string.Format("Parse BSC Failed! Text={0} at bsc number " + FileErrorLog.BscFullDataIndex + " in file " + FileErrorLog.CurrentBscFileName, text.Substring(bscStartIndex, System.Math.Max(0, bscEndIndex - bscStartIndex + 1))));
					break;
				}
				bscStartIndex = bscEndIndex + 1;
				try
				{
					// Dictionary.Add throws on a repeated name. The catch logs it, keeps the
					// earlier entry, and lets parsing continue.
					mFullDataList.Add(mTempFullData.mActionName, mTempFullData);
				}
				catch (System.ArgumentException)
				{
					Debug.LogError("Duplicated key: " + mTempFullData.mActionName+ " at bsc num "+FileErrorLog.BscFullDataIndex+" in file "+FileErrorLog.CurrentBscFileName);
				}
				FileErrorLog.BscFullDataIndex += 1;
			}
		}
		catch (System.FormatException ex)
		{
			Debug.LogError("(" + bscStartIndex + ") " + ex.Message);
			throw ex;
		}
		return success;
	}

	/// <summary>
	/// Resources.Load takes a path relative to a Resources folder without the file extension. A
	/// missing asset and a FormatException both give false; other exceptions propagate.
	/// </summary>
	public bool ParseFromFile(string filename)
	{
		// Set before parsing so that Parse's error messages can name the file.
		FileErrorLog.CurrentBscFileName = filename;
		TextAsset asset = Resources.Load(filename) as TextAsset;
		if (asset == null)
		{
			Debug.Log("File was not exist! ... " + filename);
			return false;
		}
		try
		{
			return Parse(asset.text);
		}
		catch (System.FormatException)
		{
			Debug.LogError("The file is: " + filename);
			return false;
		}
		
	}

	/// <summary>
	/// Expects a JSON object mapping action names to objects, which in turn map type names to their
	/// data. Any deserializer exception is swallowed and shows up as a null result. Returns true
	/// only if the whole document is processed; actions finished before a failure stay registered.
	/// </summary>
	public bool ParseJson(string json, string fileName = null)
	{
		string err = null;
		Dictionary<string, object> result = null;
		try {
			if (GameSettings.UseFastJson) {
				result = fastJSON.JSON.Instance.ToObject<Dictionary<string, object>>(json);
			} else {
				result = Json.Deserialize(json, ref err) as Dictionary<string, object>;
			}
		} catch {
		}
		if (result == null) {
			if (err == null) {
				err = "bad BSC";
			}
		} else {
			foreach (var item in result) {
				if (mFullDataList.ContainsKey(item.Key)) {
					Debug.LogError(string.Format("Duplicate bsc key: {0}", item.Key));
				} else {
					// The action is registered only after all its contents parse, so after a
					// "goto fail" no partly filled entry stays in mFullDataList.
					var fullData = new BscFullData{mActionName = item.Key};
					foreach (var data in item.Value as Dictionary<string, object>) {
						// Type names match enum names case-insensitively, so "hit" and "Hit" both
						// work. An unknown name fails the parse.
						BscDataType type;
						try {
							type = (BscDataType)System.Enum.Parse(typeof(BscDataType), data.Key, true);
						} catch (System.ArgumentException) {
							err = "bad type";
							goto fail;
						}
						var bscData = new BscData{mDataType = type};
						fullData.mDataList.Add(bscData);
						// A Take type whose value is a plain string is shorthand for one frame
						// whose SP1 and sp[0] both hold that string.
						if (type == BscDataType.Take && data.Value is string) {
							bscData.mFrameDataList.Add(new BscFrameData{SP1 = (string)data.Value});
							bscData.mFrameDataList[bscData.mFrameDataList.Count - 1].sp[0] = (string) data.Value;
						} else if (type == BscDataType.Event) {
							// Event values are lists of animation events, not frames.
							if (!_ParseEventData(data.Value as IList, bscData)) {
								err = "bad event"; 
								goto fail;
							}
						} else {
							// Every other type must be a list of objects, and each object becomes
							// one frame. Its keys go through the same _ParseFrameData as the text
							// format, with values passed as strings via ToString.
							foreach (Dictionary<string, object> entry in (IList)data.Value) {
								var frame = new BscFrameData();
								bscData.mFrameDataList.Add(frame);
								foreach (var argv in entry) {
									if (!_ParseFrameData(argv.Key, argv.Value.ToString(), frame)) {
										err = "bad frame";
										goto fail;
									}
								}
							}
						}
					}
					mFullDataList[item.Key] = fullData;
				}
			}
			return true;
		}
		// With fileName "a.json" and err "bad type", the message is "[BSC JSON error] a.json", a
		// newline, then "bad type". With a null fileName it is "[BSC JSON error] bad type".
		fail:
		Debug.LogError(string.Format("[BSC JSON error] {0}{1}{2}", fileName, fileName == null ? string.Empty : "\n", err));
		return false;
	}

	/// <summary>
	/// Each event is either an object or an array; any other element fails the whole list. In
	/// object form, "time" and "func" are required, while "int", "float" and "option" default to 0.
	/// The string parameter is "params" serialized to JSON if present, else "string", else null.
	/// </summary>
	bool _ParseEventData(IList events, BscData bscData) {

		foreach (var e in events) {
			if (e is Dictionary<string, object>) {
				var dic = (Dictionary<string, object>)e;
				bscData.animationEventList.Add(new AnimationEvent{
					time = System.Convert.ToSingle(dic["time"]),
					functionName = dic["func"].ToString(),
					intParameter = dic.ContainsKey("int") ? System.Convert.ToInt32(dic["int"]) : 0,
					floatParameter = dic.ContainsKey("float") ? System.Convert.ToSingle(dic["float"]) : 0,
					stringParameter = dic.ContainsKey("params") ? MiniJSON.Json.Serialize(dic["params"]) : (dic.ContainsKey("string") ? dic["string"].ToString() : null),
					messageOptions = (SendMessageOptions) (dic.ContainsKey("option") ? System.Convert.ToInt32(dic["option"]) : 0)
				});
			} else if (e is IList) {
				// Array form is [time, func, arg, option]. A numeric arg fills both the int and
				// float parameters, so 2.7 gives 3 and 2.7, and it is also serialized into the
				// string parameter.
				var arr = (IList)e;
				bscData.animationEventList.Add(new AnimationEvent{
					time = System.Convert.ToSingle(arr[0]),
					functionName = arr[1].ToString(),
					intParameter = (arr.Count > 2 && arr[2] is double) ? System.Convert.ToInt32(arr[2]) : 0,
					floatParameter = (arr.Count > 2 && arr[2] is double) ? System.Convert.ToSingle(arr[2]) : 0,
					stringParameter = (arr.Count > 2 ? Json.Serialize(arr[2]) : null),
					messageOptions = (SendMessageOptions) (arr.Count > 3 ? System.Convert.ToInt32(arr[3]) : 0)
				});
			} else {
				return false;
			}
		}

		return true;
	}
}
