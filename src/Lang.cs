/*
 * Holds a single static, globally writable flag, en, which starts as true.
 */
using UnityEngine;

class Lang
{
	public static bool en = true;
}
