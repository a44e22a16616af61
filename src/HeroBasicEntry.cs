/// <summary>
/// Holds one row of hero base stats and keeps each of LV, HP, Attack, Int and MP only in encoded
/// form. Serialize reads five columns by position and assigns them through the properties. Each
/// setter stores SimpleCrypt.BasicValueCrypt of the value in specialValues, and each getter decodes
/// it with BasicValueDecrypt, so callers only ever see plain values.
/// </summary>
public class HeroBasicEntry : GUtEntry
{
	public enum Kind
	{
		LV,
		HP,
		Attack,
		Int,
		MP,
		Max,
	}
	/// <summary>
	/// One slot per Kind before Max, indexed by the enum's int value.
	/// </summary>
	private int[] specialValues = new int[(int)Kind.Max];

	public HeroBasicEntry()
	{
	}
    public override void Serialize(string[] sRow)
    {
		int a = -1;
		m_LV = _ToInt32(sRow, ++a, 0);
		m_HP = _ToInt32(sRow, ++a, 0);
		m_Attack = _ToInt32(sRow, ++a, 0);
		m_Int = _ToInt32(sRow, ++a, 0);
		m_MP = _ToInt32(sRow, ++a, 0);
    }

	public int m_LV
	{
		get { return GetAntiCheatValue(Kind.LV); }
		set { SetAntiCheatValue(Kind.LV, value); }
	}

	public int m_HP
	{
		get { return GetAntiCheatValue(Kind.HP); }
		set { SetAntiCheatValue(Kind.HP, value); }
	}

	public int m_Attack
	{
		get { return GetAntiCheatValue(Kind.Attack); }
		set { SetAntiCheatValue(Kind.Attack, value); }
	}

	public int m_Int
	{
		get { return GetAntiCheatValue(Kind.Int); }
		set { SetAntiCheatValue(Kind.Int, value); }
	}

	public int m_MP
	{
		get { return GetAntiCheatValue(Kind.MP); }
		set { SetAntiCheatValue(Kind.MP, value); }
	}

	private void SetAntiCheatValue(Kind k, int val)
	{
        specialValues[(int)k] = SimpleCrypt.BasicValueCrypt(val);
	}

	private int GetAntiCheatValue(Kind k)
	{
		// A zero slot, as in a fresh entry, is returned as 0 without decoding.
		if (specialValues[(int)k] == 0)
			return specialValues[(int)k];

		return SimpleCrypt.BasicValueDecrypt(specialValues[(int)k]);
	}
}
