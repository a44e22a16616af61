/// <summary>
/// Plain static fields, so a change applies process-wide and resets on each launch. inited,
/// initRetryTimes and logined are runtime state that starts at false or 0. serverid must have 3 to
/// 5 digits, and 1333 has 4. logLevel runs 0 to 3, and 2 means Info. orientation 1 is portrait, 2
/// landscape. loginUISwitch 1 selects the new login UI. Keep debugMode false in a published build.
/// </summary>
public static class UCConfig
{
	// ///////////////////////////////////////////////
	// * def debugMod
	// * 请勿在发布游戏前设置为true
	// * Pubilish/release with UC SDK , please set debugMod to false.
	// ///////////////////////////////////////////////
	public static bool debugMode = false;

	// ///////////////////////////////////////////////
	// * def enablePayHistory
	// * UC SDK enabled player pay history function.setting UCGameSDK.enablePayHistory.true/false
	// ///////////////////////////////////////////////
	public static bool enablePayHistory = false;

	// ///////////////////////////////////////////////
	// * def enableLogout
	// * UC SDK 2.2.2.0 or later,call logout(), U9 will show a confirm dialog , then callback U9 method.finally must call it , this is only for U9 SDK.
	// * UC SDK 2.2.2.0 or later,Unity App can logout directly,no dialog for confirm , need not call this method.finally must call it , this is only for U9 SDK.
	// * U9 debugMode , need call logout
	// ///////////////////////////////////////////////
	public static bool enableLogout = false;

	// ///////////////////////////////////////////////
	// * def inited
	// * Whether initSDK be called successful.
	// ///////////////////////////////////////////////
	public static bool inited = false;

	// ///////////////////////////////////////////////
	// * def initRetryTimes , 
	// * number of times of retries after failed.work with def:inited.
	// ///////////////////////////////////////////////
	public static int initRetryTimes = 0;

	// ///////////////////////////////////////////////
	// * def logined
	// * Whether login suceess or not , after after getting the SID from login successful, 
	// * and the SID will not be empty when setting up logged
	// ///////////////////////////////////////////////
	public static bool logined = false;


	// ///////////////////////////////////////////////
	// * def cpid 	
	// * U9 CP id , user unique id.assigned by U9 api.
	// ///////////////////////////////////////////////
	public static int cpid = 20087;


	// ///////////////////////////////////////////////
	// * def gameid 	
	// * number of Game Id, the game's unique serial number. assigned by U9 api.
	// ///////////////////////////////////////////////
	public static int gameid = 119474;

	// ///////////////////////////////////////////////
	// * def gserverid
	// * number of server id ,the server unique random serial number , msut be 3-5 digit shuzhi .
	// ///////////////////////////////////////////////
	public static int serverid = 1333;

	// ///////////////////////////////////////////////
	// * def servername
	// * if not set , set it to empty .
	// * if set servername , the payment function must be called after login ( auto or manual).
	// ///////////////////////////////////////////////
	public static string servername = "test1";

	// ///////////////////////////////////////////////
	// * def logLevel
	// * logLevel	 set log print control, 0:Error,1.Warning, 2.Info,3.Debug
	// ///////////////////////////////////////////////
	public static int logLevel = 2;

	// ///////////////////////////////////////////////
	// * orientation
	// * orientation is assigned to gameView orientation, 1 = Portrait, 2= Lansdcape
	// ///////////////////////////////////////////////
	public static int orientation = 1;

	// ///////////////////////////////////////////////
	// * loginUISwitch
	// * login UI Switch, 0=normal , 1=new login UI.
	// ///////////////////////////////////////////////
	public static int loginUISwitch = 1;
}
