/*
 * Holds character stat bundles that combine field by field: Power for battle stats and Resistace
 * for reaction resistances.
 */
using UnityEngine;

public class Power
{
	public int Hp;
	public int Pow;
	public int Str;
	public int Int;
	public int DsPoint;
	public int skillPower;

	public int TotalPower
	{
		get
		{
			// Each of Hp, Pow, Str and Int is divided by its own BattlePoint setting (indices 0 to
			// 3) from the shared game settings, then skillPower is added and the sum cast to int;
			// DsPoint does not count.
			var totalPower = (int)(	Hp	/ CommonData.Instance.GameSettings.BattlePoint(0) +
				       		  		Pow	/ CommonData.Instance.GameSettings.BattlePoint(1) +
				       		  		Str	/ CommonData.Instance.GameSettings.BattlePoint(2) +
				       		  		Int	/ CommonData.Instance.GameSettings.BattlePoint(3) +
				       		  		skillPower);
			return totalPower;
		}
	}

	/// <summary>
	/// Returns a new Power with each field summed, leaving both operands unchanged; subtraction
	/// below works the same way, so (a + b) - b gives back a's values.
	/// </summary>
	public static Power operator +( Power p1, Power p2 )
	{
		return new Power() {
			Hp = p1.Hp + p2.Hp,
			Pow = p1.Pow + p2.Pow,
			Str = p1.Str + p2.Str,
			Int = p1.Int + p2.Int,
			DsPoint = p1.DsPoint + p2.DsPoint,
			skillPower = p1.skillPower + p2.skillPower,
		};
	}
	public static Power operator -( Power p1, Power p2 )
	{
		return new Power() {
			Hp = p1.Hp - p2.Hp,
			Pow = p1.Pow - p2.Pow,
			Str = p1.Str - p2.Str,
			Int = p1.Int - p2.Int,
			DsPoint = p1.DsPoint - p2.DsPoint,
			skillPower = p1.skillPower - p2.skillPower,
		};
	}
}
public class Resistace
{
	public	int	DefHitBack;
	public	int	DefAir;
	public	int	DefFly;
	public	int	DefEarthshock;
	public	int	DefNoise;
	public	int	DefFire;
	public	int	DefSleep;
	
	public static Resistace operator +(Resistace r1, Resistace r2) {
		return new Resistace() {
			DefHitBack = r1.DefHitBack + r2.DefHitBack,
			DefAir = r1.DefAir + r2.DefAir,
			DefFly = r1.DefFly + r2.DefFly,
			DefEarthshock = r1.DefEarthshock + r2.DefEarthshock,
			DefNoise = r1.DefNoise + r2.DefNoise,
			DefFire = r1.DefFire + r2.DefFire,
			DefSleep = r1.DefSleep + r2.DefSleep,
		};
	}
}
