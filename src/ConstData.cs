/*
 * Holds build constants that identify the project and its version, plus a list of scene names
 * wrapped so callers cannot modify it.
 */
using UnityEngine;
using System.Collections.Generic;

public class ConstData
{
	public const string companyName = "QualeZa";            // $(ProjectCompany)
	public const string productName = "KF_1013";              // $(ProjectName)
	public const string bundleIdentifier = "com.QualeZa.AceKungFu";
	public const string bundleVersion = "3.2.2";
	public const int svnRevision = 58619;

	public static readonly System.Collections.ObjectModel.ReadOnlyCollection<string> scenes = System.Array.AsReadOnly( new[]{
		"LOGOScene", // 0
		"UpdatePage",
		"FightingPage",
		"MainPage",
		"PvP",
		"RealTimeScene"
	} );
}
