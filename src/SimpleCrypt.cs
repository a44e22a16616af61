/*
 * Masks ints by XOR-ing each of their four bytes with a per-byte value derived from RegularKey.
 * Because XOR undoes itself, every method here is its own inverse, and each pair round-trips while
 * RegularKey stays the same.
 */
using System;
using UnityEngine;

public class SimpleCrypt
{
	private static int regularKey = 0;

	private static char key = 'u';

	public static void RefreshKey()
	{
		key = Convert.ToChar(UnityEngine.Random.Range(1, 256));
	}

	private static int RegularKey
	{
		get
		{
			if (regularKey == 0)
			{
				// Chosen lazily once per run in the range 1..255. Masked values therefore decode
				// correctly only within the same run.
				regularKey = UnityEngine.Random.Range(1, 256);
			}
			return regularKey;
		}
	}

	public static int Crypt(int ori_val)
	{
		byte[] array = BitConverter.GetBytes(ori_val);
		for (int i = 0; i < array.Length; i++)
		{
			byte b = array[i];
			// Byte i is XOR-ed with (RegularKey + i) % 255. For example, a key of 254 gives masks
			// 254, 0, 1 and 2, so the second byte is left unchanged.
			array[i] = (byte)(b ^ ((RegularKey + i) % 255));
		}
		return BitConverter.ToInt32(array, 0);
	}

	public static int Decrypt(int Crypt_val)
	{
		byte[] array = BitConverter.GetBytes(Crypt_val);
		for (int i = 0; i < array.Length; i++)
		{
			byte b = array[i];
			array[i] = (byte)(b ^ ((RegularKey + i) % 255));
		}
		return BitConverter.ToInt32(array, 0);
	}

	public static int BasicValueCrypt(int ori_val)
	{
		byte[] array = BitConverter.GetBytes(ori_val);
		for (int i = 0; i < array.Length; i++)
		{
			byte b = array[i];
			array[i] = (byte)(b ^ ((RegularKey + i) % 255));
		}
		return BitConverter.ToInt32(array, 0);
	}

	public static int BasicValueDecrypt(int Crypt_val)
	{
		byte[] array = BitConverter.GetBytes(Crypt_val);
		for (int i = 0; i < array.Length; i++)
		{
			byte b = array[i];
			array[i] = (byte)(b ^ ((RegularKey + i) % 255));
		}
		return BitConverter.ToInt32(array, 0);
	}
}
