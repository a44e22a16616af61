/*
 * Holds one frame's parameters for an animation event and converts them to and from a
 * newline-separated string. The order is Frame, IP1–IP7, FP1–FP6, then SP1–SP5: 19 values, each
 * followed by a newline.
 */
using UnityEngine;
using System.Text;

public class BscFrameData
{
	// Usually Key.
	public float Frame;
	
	// Int parameter.
	public int IP1;
	public int IP2;
	public int IP3;
	public int IP4;
	public int IP5;
	public int IP6;
	public int IP7;
	public int? [] ip = new int?[7];

	// Float parameter.
	public float FP1;
	public float FP2;
	public float FP3;
	public float FP4;
	public float FP5;
	public float FP6;
	public float? [] fp = new float?[6];

	// String parameter.
	public string SP1;
	public string SP2;
	public string SP3;
	public string SP4;
	public string SP5;
	public string[] sp = new string[5];
	
	// Interpolation frame.
	public float? frame;
	
	public BscFrameData()
	{
	}
	
	public string Serialize()
	{
		// A null string field appends nothing, so after a round trip it comes back as an empty
		// string.
		StringBuilder sb = new StringBuilder();
		sb.Append(Frame).Append('\n');

		sb.Append(IP1).Append('\n');
		sb.Append(IP2).Append('\n');
		sb.Append(IP3).Append('\n');
		sb.Append(IP4).Append('\n');
		sb.Append(IP5).Append('\n');
		sb.Append(IP6).Append('\n');
		sb.Append(IP7).Append('\n');

		sb.Append(FP1).Append('\n');
		sb.Append(FP2).Append('\n');
		sb.Append(FP3).Append('\n');
		sb.Append(FP4).Append('\n');
		sb.Append(FP5).Append('\n');
		sb.Append(FP6).Append('\n');

		sb.Append(SP1).Append('\n');
		sb.Append(SP2).Append('\n');
		sb.Append(SP3).Append('\n');
		sb.Append(SP4).Append('\n');
		sb.Append(SP5).Append('\n');

		return sb.ToString();
	}

	public void Deserialize(string str)
	{
		// Reads fields in the same order Serialize writes them, so the string must hold at least
		// 19 lines. Numbers are parsed with the current culture, as Serialize formats them, and
		// the empty piece after the final newline is ignored.
		string[] data = str.Split('\n');

		int index = 0;

		this.Frame = float.Parse(data[index++]);
		
		this.IP1 = int.Parse(data[index++]);
		this.IP2 = int.Parse(data[index++]);
		this.IP3 = int.Parse(data[index++]);
		this.IP4 = int.Parse(data[index++]);
		this.IP5 = int.Parse(data[index++]);
		this.IP6 = int.Parse(data[index++]);
		this.IP7 = int.Parse(data[index++]);

		this.FP1 = float.Parse(data[index++]);
		this.FP2 = float.Parse(data[index++]);
		this.FP3 = float.Parse(data[index++]);
		this.FP4 = float.Parse(data[index++]);
		this.FP5 = float.Parse(data[index++]);
		this.FP6 = float.Parse(data[index++]);
		
		this.SP1 = data[index++];
		this.SP2 = data[index++];
		this.SP3 = data[index++];
		this.SP4 = data[index++];
		this.SP5 = data[index++];
	}
}

public class ErrorLog
{
	public string CurrentBscFileName = string.Empty;
	public int BscFullDataIndex = 0;
}
