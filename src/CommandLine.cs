/*
 * Runs a text console for a Unity game. Execute splits input into lines and words and answers help
 * itself. Every other command goes to the registered CommandHandler delegates in turn, until one
 * returns true. Initialize runs from Execute or from subscribing to logHandler; it hooks Unity's
 * log callback so each message is colored into a capped buffer exposed as log, and it registers
 * DefaultCommandHandler. Help text is rebuilt one frame after a handler is added or removed, by
 * sending "?" to every handler. The call, dump and eval commands walk dotted member paths by
 * reflection, and AutoCompleteCommand reuses that walk to suggest names.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Reflection;
using UnityEngine;
using System;

public class CommandLine {

	/// <summary>
	/// Namespace prefixes that _GetType tries when a bare type name does not resolve; they also
	/// filter the autocomplete type list. UseName adds to it.
	/// </summary>
	private static HashSet<string> usingNames = new HashSet<string>(new string[] {"UnityEngine", "UnityEditor"});
	/// <summary>
	/// When true, Execute logs only an exception's message; when false it hands the whole exception
	/// to Debug.LogException. The exception command toggles it.
	/// </summary>
	public static bool catchException = true;
	/// <summary>
	/// Receives the command text and the formatted output of a watch request in place of the log.
	/// If it is null, watch output is logged like any other.
	/// </summary>
	public static Action<string, string> watchHandler;
	
	private static bool initialized = false;
	
	/// <summary>
	/// Once appending a message makes the buffer reach this length, the buffer is emptied and
	/// restarted with that message alone.
	/// </summary>
	private static int maxLogStringLength = 16000;
	private static StringBuilder logStringBuilder = new StringBuilder();
	
	private static float _globalTimeScale = 1;
	public static float globalTimeScale { get { return _globalTimeScale; } private set { _globalTimeScale = value; } }
	/// <summary>
	/// Captured at type initialization so _GlobalTimeScale scales the physics step and delta cap
	/// from these starting values rather than from already-scaled ones.
	/// </summary>
	private static float orgFixedDeltaTime = Time.fixedDeltaTime;
	private static float orgmaximumDeltaTime = Time.maximumDeltaTime;
	
	private static BindingFlags _bindingFlags = BindingFlags.Static | BindingFlags.Public | BindingFlags.Instance | BindingFlags.FlattenHierarchy;
	/// <summary>
	/// Flags used by every reflection lookup; NonPublic is added only while the np command has
	/// turned nonPublic on.
	/// </summary>
	private static BindingFlags bindingFlags { get { return nonPublic ? _bindingFlags | BindingFlags.NonPublic : _bindingFlags; } }
	
	public static bool logSilence = false;
	public static bool nonPublic = false;
	/// <summary>
	/// Holds the last class-typed result of a call. The t prefix in reflection paths is rewritten
	/// to CommandLine.target to reach it.
	/// </summary>
	public static object target;

	/// <summary>
	/// Short names of System types. They resolve parameter type names such as float or int[] and
	/// decide which return types are not saved into target.
	/// </summary>
	private static string[] systemTypes = "Boolean Byte Char DateTime DateTimeOffset Decimal Double Single Int16 Int32 Int64 Object Type SByte String TimeSpan UInt16 UInt32 UInt64".Split();
	private static MethodInfo virtualMouseReapplyMethod;
	private static FieldInfo forceLogField;
	/// <summary>
	/// Replaces tabs in rich-text output with four underscores colored fully transparent, so they
	/// take space but stay invisible.
	/// </summary>
	private static string tabulator = "<color=#00000000>____</color>";
	/// <summary>
	/// Lets several add/remove calls in one frame schedule only a single help rebuild.
	/// </summary>
	private static bool refreshingHelp = false;

	/// <summary>
	/// helpDictionary maps the joined alias list to its description for the help listing,
	/// commandDictionary maps each single alias, and availableCommands feeds command
	/// autocompletion.
	/// </summary>
	private static Dictionary<string, string> helpDictionary = new Dictionary<string, string>();
	private static Dictionary<string, string> commandDictionary = new Dictionary<string, string>();
	private static List<string> availableCommands = new List<string>();
	/// <summary>
	/// allTypes only exists while allTypeNames is being built. allTypeNames is cached until UseName
	/// clears it.
	/// </summary>
	private static List<System.Type> allTypes = null;
	private static List<string> allTypeNames = null;

	private static readonly List<string> emptyStringList = new List<string>();

	/// <summary>
	/// A handler returns true when it has handled the command, and Execute stops asking at the
	/// first true.
	/// </summary>
	public delegate bool CommandHandler(string[] command);
	/// <summary>
	/// Adding skips a delegate that is already in the invocation list. Both add and remove schedule
	/// a help rebuild on CDaemon's instance; remove skips the rebuild once CDaemon.destroyed is
	/// set.
	/// </summary>
	public static event CommandHandler commandHandler {
		add {
			if (_commandHandler == null || !_commandHandler.GetInvocationList().Contains(value)) {
				_commandHandler += value;
				CDaemon<CDaemon>.Instance.StartCoroutine(RefreshHelp());
			}
		}
		remove {
			_commandHandler -= value;
			if (!CDaemon.destroyed) CDaemon<CDaemon>.Instance.StartCoroutine(RefreshHelp());
		}
	}
	private static event CommandHandler _commandHandler;
	/// <summary>
	/// Duplicate subscriptions are ignored. Subscribing also runs Initialize so that Unity log
	/// messages start reaching subscribers.
	/// </summary>
	public static event Application.LogCallback logHandler {
		add {
			if (_logHandler == null || !_logHandler.GetInvocationList().Contains(value))
				_logHandler += value;
			Initialize();
		}
		remove { _logHandler -= value; }
	}
	private static event Application.LogCallback _logHandler;
	
	/// <summary>
	/// Dropping the cached type names makes AutoCompleteCommand rebuild them with the new namespace
	/// included.
	/// </summary>
	public static void UseName(string name) {
		usingNames.Add(name);
		if (allTypeNames != null) allTypeNames.Clear();
		allTypeNames = null;
	}
	
	public static string log { get { return logStringBuilder.ToString(); } }
	
	/// <summary>
	/// The body runs once; later calls return at once. The VirtualMouse and Logging lookups stay
	/// null when those types cannot be resolved, which turns ReapplyVirtualMouse and the forceLog
	/// toggling in Execute into no-ops.
	/// </summary>
	public static void Initialize() {
		if (initialized) return;
		
		Application.RegisterLogCallback(LogHandler);
		commandHandler += DefaultCommandHandler;
		CDaemon<CommandLineUI>.Create();
		virtualMouseReapplyMethod = System.Type.GetType("VirtualMouse") != null ? System.Type.GetType("VirtualMouse").GetMethod("Reapply") : null;
		forceLogField = System.Type.GetType("Logging") != null ? System.Type.GetType("Logging").GetField("forceLog", BindingFlags.Static | BindingFlags.NonPublic) : null;
		
		initialized = true;
	}
	
	/// <summary>
	/// Passes every message to subscribers first, even while logSilence is set, and only then
	/// formats it for the buffer. Log is white, Warning yellow and any other type red, and non-Log
	/// types carry their stack trace in italics.
	/// </summary>
	private static void LogHandler(string logString, string stackTrace, LogType logType) {
		if (_logHandler != null) _logHandler(logString, stackTrace, logType);
		
		if (logSilence) return;
		string color = logType == LogType.Log ? "white" : logType == LogType.Warning ? "yellow" : "red";
		stackTrace = logType == LogType.Log ? string.Empty : string.Format("\n<i>{0}</i>", stackTrace);
		logString = string.Format("<color={0}>{1}{2}</color>", color, logString, stackTrace);
		// AppendLine returns the builder, so its new Length is checked. For example, 15990
		// characters plus a 40-character line passes 16000, so only that line is kept.
		if (logStringBuilder.AppendLine(logString).Length >= maxLogStringLength) {
			logStringBuilder.Length = 0;
			logStringBuilder.AppendLine(logString);
		}
	}

	/// <summary>
	/// command[0] is the first word, and the "?" case is what RefreshHelp sends to register help
	/// entries. Cases return true to claim a command. The reflection toggles break on failure and
	/// fall to return false, so Execute reports the command as not found.
	/// </summary>
	private static bool DefaultCommandHandler(string[] command) {
		if (command[0] == "?") {
			Help("help | h | ?", "List all available commands.");
			Help("sendmessage", "Find the GameObject by name and call SendMessage for it.");
			Help("nonpublic | np", "Enable or disable BindingFlags.NonPublic for code reflection.");
			Help("exception | ex", "Enable or disable catchException for CommandLine.");
			Help("call | c", "Call script by reflection.");
			Help("dump | eval | d | e", "Dump script by reflection.");
			// Optional tools appear in help only when a type of that name can be resolved.
			if (System.Type.GetType("Inspector") != null) Help("inspector | ins", "Switch Inspector on or off.");
			if (System.Type.GetType("MemoryProfiler") != null) Help("memory | mem", "Switch MemoryProfiler on or off.");
			if (System.Type.GetType("VirtualMouse") != null) Help("virtualmouse | vm", "Switch virtural mouse on or off.");
			
			Help("goto | loadscene", "Load scene by index or name.");
			Help("reload", "Reload current scene.");
			Help("reset | restart", "Load the first scene (as well as \"goto 0\").");
			Help("showhide", "Show or hide the specific layer for the main camera.");
			Help("timescale | ts", "Modify the global time scale.");
			Help("clear | cls", "Clear the command line screen.");
			Help("exit | quit", "Quit the game.");
			return true;
		}
		
		switch (command[0].ToLower()) {
			case "sendmessage":
			case "sendmsg": {
				if (command.Length >= 3) {
					GameObject go = GameObject.Find(command[1]);
					// Words from index 3 on are passed as one enumerable argument to the named
					// method.
					if (go != null) go.SendMessage(command[2], System.Linq.Enumerable.Skip(command, 3));
					else Log(string.Format("GameObjectName \"{0}\" not found", command[1]));
				} else {
					Log("Usage: {sendmessage | sendmsg} <gameObjectName> <methodName> [value [...]]");
				}
				
			} return true;
			
			case "nonpublic":
			case "np": {
				// The assignment flips the flag, and its new value picks On or Off.
				Log(string.Format("NonPublic {0}", (nonPublic = !nonPublic) ? "On" : "Off"));
			} return true;
			
			case "exception":
			case "ex": {
				Log(string.Format("Catch Exception {0}", (catchException = !catchException) ? "On" : "Off"));
			} return true;
			
			case "call":
			case "c":
			case "dump":
			case "d":
			case "eval":
			case "e": {
				string command0 = command[0].ToLower();
				// call and dump share _Reflect; the dump aliases force a listing of the resolved
				// object instead of setting or invoking.
				bool needDump = new string[] {"dump", "eval", "d", "e"}.Contains(command0);
				if (command.Length >= 2) {
					// A leading -w removes itself and turns on watch mode. For example, "d -w
					// Time.time" becomes {"d", "Time.time"} with watch set.
					if (command[1] == "-w") {
						_Reflect(command.Where((val, idx) => idx != 1).ToArray(), needDump, true);
					} else {
						_Reflect(command, needDump);
					}
				} else if (needDump) {
					Log(
						new StringBuilder()
						.AppendLine("Usage: {dump | eval | watch | d | e | w} <class.member>[....]")
						.AppendLine("For example:")
						.AppendLine("\tdump Application")
						.AppendLine("\tdump SystemInfo")
						.AppendLine("\tdump Network")
						.AppendLine("\tdump Network.player")
						.AppendLine("\tdump Network.player.ipAddress")
						.Replace("\t", tabulator)
					);
				} else {
					Log(
						new StringBuilder()
						.AppendLine("Usage: {call | c | watch | w} <class.member>[....][(<methodParamType>[,...])] [<param> [...]]")
						.AppendLine("For example:")
						.AppendLine("\tcall Application.OpenURL http://www.google.com")
						.AppendLine("\tcall Mathf.Max(float,float) 61 6.9")
						.AppendLine("\tcall Mathf.Max(float[]) {6,1,6,9}")
						.AppendLine("\tcall Network.player.guid")
						.AppendLine("\tcall Screen.width")
						.AppendLine("\tcall Time.timeScale 0.2")
						.Replace("\t", tabulator)
					);
				}
				
			} return true;
			
			case "inspector":
			case "ins": {
				// Any failure to resolve or invoke a static Switch method breaks out of the
				// switch, so the command counts as not handled.
				try {
					System.Type.GetType("Inspector").GetMethod("Switch").Invoke(null, null);
				} catch {
					break;
				}
				
			} return true;
			
			case "memory":
			case "mem": {
				try {
					System.Type.GetType("MemoryProfiler").GetMethod("Switch").Invoke(null, null);
				} catch {
					break;
				}
				
			} return true;
			
			case "virtualmouse":
			case "vm": {
				try {
					System.Type.GetType("VirtualMouse").GetMethod("Switch").Invoke(null, null);
				} catch {
					break;
				}
				
			} return true;
			
			case "loadscene":
			case "goto": {
				if (command.Length == 2) {
					int levelIndex = 0;
					// A numeric argument is tried as a build index first. If it is not a loadable
					// index, the same text is tried as a scene name.
					if (int.TryParse(command[1], out levelIndex) && Application.CanStreamedLevelBeLoaded(levelIndex)) {
						Log(string.Format("Trying to load the scene with level index {0}...", levelIndex));
						Application.LoadLevel(levelIndex);
					} else if (Application.CanStreamedLevelBeLoaded(command[1])) {
						Log(string.Format("Trying to load the scene \"{0}\"...", command[1]));
						Application.LoadLevel(command[1]);
					} else {
						Log(string.Format("There is no scene named \"{0}\".", command[1]));
					}
				} else {
					StringBuilder sb = new StringBuilder("Usage: {loadScene | goto} <levelIndex | sceneName>");
					// Lists scenes from a static scenes field on a ConstData type when one exists;
					// any failure leaves just the usage line. IndexOf searches by value, so a
					// repeated entry shows its first index.
					try {
						System.Collections.IList scenes = System.Type.GetType("ConstData").GetField("scenes").GetValue(null) as System.Collections.IList;
						sb.AppendLine("\nAvailable scenes:");
						foreach (object scene in scenes) {
							sb.AppendFormat("{0}{1} : {2}\n", tabulator, scenes.IndexOf(scene), scene);
						}
					} catch {}
					Log(sb);
				}
				
			} return true;
			
			case "reload": {
				Application.LoadLevel(Application.loadedLevel);
				Log("Reload");
				
			} return true;
			
			case "restart":
			case "reset": {
				Application.LoadLevel(0);
				Log("Restart");
				
			} return true;
			
			case "showhide": {
				if (command.Length == 2) {
					if (Camera.main) {
						// NameToLayer returns -1 for an unknown name. XOR toggles the layer's bit:
						// for layer 8 the bit is 256, and a mask that had it loses it while one
						// without it gains it.
						if (LayerMask.NameToLayer(command[1]) != -1) {
							int layerMask = 1 << LayerMask.NameToLayer(command[1]);
							Camera.main.cullingMask ^= layerMask;
							Log(string.Format("{0} \"{1}\" layer", (Camera.main.cullingMask & layerMask) != 0 ? "Show" : "Hide", command[1]));
						} else {
							Log(string.Format("There is no layer named \"{0}\"", command[1]));
						}
					} else {
						Log("Main camera not found");
					}
				} else {
					Log("Usage: showHide <layerName>");
				}
				
			} return true;
			
			case "timescale":
			case "ts": {
				// Convert.ToSingle throws on non-numeric text, and Execute catches it. The report
				// waits two frames because GlobalTimeScale applies the new value only after one
				// frame.
				if (command.Length > 1) GlobalTimeScale(Convert.ToSingle(command[1]));
				CDaemon.CallAfterFrames(2, () => Log(string.Format("globalTimeScale = {0}", globalTimeScale)));
				
			} return true;
			
			case "clear":
			case "cls": {
				// Empties only the buffer behind log; messages already handed to logHandler
				// subscribers are unaffected.
				logStringBuilder.Length = 0;
			} return true;
			
			case "quit":
			case "exit": {
				Application.Quit();
			} return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Registers only when the stack frame two levels up belongs to CommandLine, as when
	/// _RefreshHelp invokes the handlers; calls reached any other way are ignored. Aliases may be
	/// separated by |, /, comma, semicolon or space, and are stored lowercased.
	/// </summary>
	public static void Help(string commands, string description) {
		MethodBase method = new System.Diagnostics.StackTrace().GetFrame(2).GetMethod();
		if (method.DeclaringType == typeof(CommandLine) && !string.IsNullOrEmpty(commands) && !string.IsNullOrEmpty(description)) {
			// Example: "dump | eval | d | e" yields {"dump", "eval", "d", "e"}. It is stored in
			// helpDictionary under "dump | eval | d | e", and each alias maps to the description.
			string[] commandArray = commands.Split(new char[] {'|', '/', ',', ';', ' '}, StringSplitOptions.RemoveEmptyEntries).ToList().Select(x => x.ToLower()).ToArray();
			helpDictionary[string.Join(" | ", commandArray)] = description;
			foreach (var command in commandArray) commandDictionary[command] = description;
			availableCommands.AddRange(commandArray);
		}
	}
	
	/// <summary>
	/// Waits one frame so several subscription changes collapse into one rebuild. It then clears
	/// all three help collections, lets every handler re-register, and deduplicates and sorts
	/// availableCommands.
	/// </summary>
	private static IEnumerator RefreshHelp() {
		if (refreshingHelp) yield break;
		refreshingHelp = true;
		
		yield return null;
		helpDictionary.Clear();
		commandDictionary.Clear();
		availableCommands.Clear();
		_RefreshHelp();
		availableCommands = availableCommands.Distinct().OrderBy(x => x).ToList();

		refreshingHelp = false;
	}

	private static void _RefreshHelp() {
		if (_commandHandler != null) _commandHandler(new string[]{"?"});
	}

	/// <summary>
	/// pos receives where the word being completed starts in input. Only a single line that does
	/// not end in a space is completed. One word is matched against registered commands by prefix,
	/// ignoring case. A reflection command plus a second word is matched against type or member
	/// names. Otherwise the shared empty list is returned.
	/// </summary>
	public static List<string> AutoCompleteCommand(string input, ref int pos) {
		pos = input.TakeWhile(char.IsWhiteSpace).Count();
		if (!string.IsNullOrEmpty(input) && input.Last() != ' ') {
			var commands = ParseCommand(input);
			if (commands.Count == 1 && commands[0].Count > 0) {
				var command = commands[0];
				if (command.Count == 1) {
					// Points pos at the first occurrence of the typed word, after any leading
					// spaces.
					pos = input.IndexOf(command[0]);
					return availableCommands.FindAll(x => x.StartsWith(input.TrimStart(), true, null));
				} else if (command.Count == 2 && new string[] {"c", "call", "d", "dump", "e", "eval", "w", "watch"}.Contains(command[0].ToLower())) {
					if(allTypeNames == null) {
						var mscorlib = typeof(string).Assembly;
						var system = typeof(Uri).Assembly;
						var curAssembly = Assembly.GetExecutingAssembly();
						var assemblies = AppDomain.CurrentDomain.GetAssemblies();
						// Skips generic definitions (names with a backtick) and nested types whose
						// names begin with <. It keeps types whose root namespace is in
						// usingNames, or that come from this assembly, the core library or the
						// System assembly.
						allTypes = assemblies.SelectMany(x => x.GetTypes()).Where(x => !x.IsSpecialName && !x.Name.Contains("`") && !x.FullName.Contains("+<") && ((x.Namespace != null && usingNames.Contains(x.Namespace.Split('.')[0]) || x.Assembly == curAssembly || x.Assembly == mscorlib || x.Assembly == system))).ToList();
						// Types with no namespace, or with a namespace in usingNames, are also
						// offered by short name. Every kept type is offered by full name, plus "t"
						// for the saved target.
						allTypeNames = allTypes.Where(x => x.Namespace == null || usingNames.Contains(x.Namespace)).Select(x => x.FullName.Split('.').Last()).Union(allTypes.Select(x => x.FullName)).Concat(new string[] {"t"}).Distinct().OrderBy(x => x).ToList();
						allTypes.Clear();
						allTypes = null;
					}
					// Example: for "d Time.ti", subCommands is {"Time", "ti"}, composed is "ti"
					// and pos points at "ti" in input.
					string[] subCommands = command[1].Split('.');
					string composed = subCommands.Last();
					pos = input.LastIndexOf(composed) + (string.IsNullOrEmpty(composed) ? 1 : 0);
					if (subCommands.Length > 1) {
						string[] commands1 = command.ToArray();
						commands1[1] = string.Join(".", subCommands.ToList().GetRange(0, subCommands.Length - 1).ToArray());
						try {
							// Resolves the path before the last segment in autocomplete mode. That
							// mode returns null rather than throwing or logging when the path ends
							// at a method or an unknown type. Otherwise the resolved type's
							// non-special members are filtered by prefix.
							System.Type type = _Reflect(commands1, new string[]{"dump", "eval", "d", "e"}.Contains(command[0].ToLower()), false, true);
							if(type != null) {
								return type.GetMembers(bindingFlags).Where(x => (x is FieldInfo ? !((FieldInfo)x).IsSpecialName : x is PropertyInfo ? !((PropertyInfo)x).IsSpecialName : x is MethodInfo ? !((MethodInfo)x).IsSpecialName : false)).Select(x => x.Name).Distinct().OrderBy(x => x).ToList().FindAll(x => x.StartsWith(composed, true, null));
							}
						} catch {}
					}
					// When the prefix path does not resolve, type names are used instead. Example:
					// "UnityEngine.Ve" matches "UnityEngine.Vector3", i is 12 (the start of "Ve")
					// and the suggestion is "Vector3".
					int i = Math.Max(command[1].LastIndexOf(composed) + (string.IsNullOrEmpty(composed) ? 1 : 0), 0);
					return allTypeNames.FindAll(x => x.StartsWith(command[1], true, null)).Select(x => x.Substring(i).Split('.')[0]).Distinct().ToList();
				}
			}
		}
		return emptyStringList;
	}
	
	public static void ReapplyVirtualMouse() {
		// Invokes the Reapply method found in Initialize, with false as its single argument.
		if (virtualMouseReapplyMethod != null) virtualMouseReapplyMethod.Invoke(null, new object[]{false});
	}
	
	/// <summary>
	/// Sets globalTimeScale to 1 first, so a running _GlobalTimeScale loop fails its next check and
	/// ends. One frame later the new value, clamped to 0–100, is stored and a fresh loop starts.
	/// </summary>
	public static void GlobalTimeScale(float timeScale) {
		globalTimeScale = 1;
		CDaemon.CallAfterOneFrame(() => {
		    globalTimeScale = Mathf.Clamp(timeScale, 0f, 100f);
			CDaemon<CDaemon>.Instance.StartCoroutine(_GlobalTimeScale());
		});
	}
	
	/// <summary>
	/// Multiplies whatever Time.timeScale other code sets by globalTimeScale. It reapplies only
	/// when timeScale differs from the value it last wrote, and scales fixedDeltaTime and
	/// maximumDeltaTime to match. Example: with globalTimeScale 2, game code setting 0.5 results in
	/// 1. The loop ends once globalTimeScale is 1 again, leaving the last values in place.
	/// </summary>
	private static IEnumerator _GlobalTimeScale() {
		Time.timeScale = 1;
		float lastTimeScale = -1;
		do {
			if (Time.timeScale != lastTimeScale) {
			    lastTimeScale = Time.timeScale = Mathf.Clamp(Time.timeScale * globalTimeScale, 0f, 100f);
			    Time.fixedDeltaTime = orgFixedDeltaTime * Time.timeScale;
				Time.maximumDeltaTime = orgmaximumDeltaTime * Time.timeScale;
			}
			yield return null;
		} while (globalTimeScale != 1);
	}
	
	/// <summary>
	/// Resolves command[1], a dotted path with optional (paramTypes) and [index] parts, to a type
	/// and member, then dumps, reads or sets, or invokes it. Returns the type reached. With
	/// autoComplete it returns before logging or invoking anything. Throws when the type, or for
	/// dump the member path, cannot be found.
	/// </summary>
	private static System.Type _Reflect(string[] command, bool dump, bool watch = false, bool autoComplete = false) {
		string outputString = string.Empty;
		string compound = command[1].Split('(')[0];
		// Expands the t shorthand: "t.name" becomes "CommandLine.target.name".
		if (compound == "t" || compound.StartsWith("t.")) {
			compound = "CommandLine.target" + compound.Substring(1);
		}
		List<string> splits = compound.Split('.').ToList();
		string typeClassName = string.Empty;
		string typeMemberName = string.Empty;
		System.Type type = null;
		// Tries the longest prefix as a type name first, moving segments into the member path
		// until one resolves. Example: "Network.player.ipAddress" tries the whole string, then
		// "Network.player", then "Network", leaving member path "player.ipAddress".
		for (int i = 0; i < splits.Count && type == null ; ++i) {
			typeClassName = string.Join(".",splits.GetRange(0, splits.Count-i).ToArray());
			typeMemberName = string.Join(".", splits.GetRange(splits.Count-i, i).ToArray());
			type = _GetType(typeClassName);
		}
		if (type == null) {
			if (autoComplete) return null;
			throw new Exception(string.Format("type [{0}] not found", compound));
		}
		MemberInfo memberInfo = null;
		object parent = null;
		// A static Instance property, if present, supplies the starting object, so instance
		// members of such a type can be reached from its type name.
		object target = type.GetProperty("Instance", bindingFlags)==null ? null : type.GetProperty("Instance", bindingFlags).GetValue(null, null);
		List<string> targetParams = new List<string>();
		// Each segment steps from the current object to a member's value. type becomes the value's
		// runtime type unless the value is null or the member is Nullable. Brackets carry index
		// arguments: "items[2]" gives name "items" and targetParams {"2"}. An empty member path
		// matches no member, so the walk stops at once.
		foreach (string name in typeMemberName.Split('.')) {
			parent = target;
			string[] _nameSplits = name.Split(new char[]{'[', ',', ']'}, StringSplitOptions.RemoveEmptyEntries);
			string _name = _nameSplits.Length > 0 ? _nameSplits[0] : string.Empty;
			targetParams = _nameSplits.Skip(1).ToList();
			memberInfo = type.GetMember(_name, bindingFlags).FirstOrDefault();
			if (memberInfo is PropertyInfo) {
				PropertyInfo field = memberInfo as PropertyInfo;
				target = field.GetValue(target, null);
				bool isNullable = field.PropertyType.IsGenericType && field.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>);
				type = target != null && !isNullable ? target.GetType() : field.PropertyType;
			} else if (memberInfo is FieldInfo) {
				FieldInfo field = memberInfo as FieldInfo;
				target = field.GetValue(target);
				// An indexed field switches memberInfo to the value's Item indexer, or keeps the
				// field if there is none. The field value becomes the parent, so the property
				// branch below indexes into it.
				if (targetParams.Count > 0) {
					MemberInfo itemProperty = target.GetType().GetProperty("Item", bindingFlags);
					if (itemProperty == null) itemProperty = memberInfo;
					memberInfo = itemProperty;
					parent = target;
				}
				bool isNullable = field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Nullable<>);
				type = target != null && !isNullable ? target.GetType() : field.FieldType;
			} else {
				// A segment that is a method, or matches nothing, ends the walk; in autoComplete a
				// method yields null.
				if (memberInfo is MethodInfo && autoComplete) {
					return null;
				}
				if (dump || autoComplete) {
					// Dumping a path that ends at a method or a missing member is an error, while
					// a bare type with no member path falls through to the type listing.
					if (typeMemberName != string.Empty) {
						throw new Exception(string.Format("target [{0}] not found", compound));
					}
				}
				break;
			}
		}
		
		if(autoComplete) return type;

		// Lists every field and non-indexed property of the target. Static members read fine with
		// a null target, while instance members on a null target show the reflection error in
		// yellow. Indexers show their parameter list instead, and call mode on a bare type also
		// lists the methods.
		if (dump || typeMemberName == string.Empty) {
			target = target ?? parent;
			StringBuilder sb = new StringBuilder(string.Format("<b>{0}</b> {1}:\n", type.FullName, type.IsClass ? "class" : "type"));
			foreach (FieldInfo field in type.GetFields(bindingFlags)) {
				try {
					sb.AppendFormat("\t{0} = {1}\n", field.Name, Flatten(field.GetValue(target), true));
				} catch (Exception ex) {
					sb.AppendFormat("\t{0} = <color=yellow>{1}</color>\n", field.Name, ex.Message);
				}
			}
			foreach (PropertyInfo prop in type.GetProperties(bindingFlags)) {
				if (prop.GetIndexParameters().Length == 0) {
					try {
						sb.AppendFormat("\t{0} = {1}\n", prop.Name, Flatten(prop.GetValue(target, null), true));
					} catch (MissingComponentException) {
						sb.AppendFormat("\t{0} = null\n", prop.Name);
					} catch (Exception ex) {
						sb.AppendFormat("\t{0} = <color=yellow>{1}</color>\n", prop.Name, ex.Message);
					}
				} else {
					sb.AppendFormat("\t{0} = {1}\n", prop.Name, Flatten(prop.GetIndexParameters(), true));
				}
			}
			if (dump || watch) {
				sb.AppendFormat("\t[Type]  ==> {0}\n\t[Dump] ==> {1}\n", type, Flatten(target, false));
			} else {
				foreach (MethodInfo method in type.GetMethods(bindingFlags)) {
					if (!method.IsSpecialName) sb.AppendFormat("\t{0}\n", FormatMethod(method));
				}
			}
			outputString = sb.ToString();
		} else if (memberInfo is PropertyInfo) {
			PropertyInfo field = memberInfo as PropertyInfo;
			object[] paramObjects = null;
			if (field.GetIndexParameters().Length > 0) {
				System.Type itemType = field.GetIndexParameters()[0].ParameterType;
				// Converts every index argument from text using the type of the first index
				// parameter.
				paramObjects = targetParams.ConvertAll(delegate(string s){ return TypeDescriptor.GetConverter(itemType).ConvertFromString(s); }).ToArray();
			}
			// A third word sets the value before it is read back. "null" clears a Nullable
			// property; anything else is converted from text by the property type's TypeConverter.
			if (command.Length > 2) {
				if (command[2] == "null" && field.PropertyType.IsGenericType && field.PropertyType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
					field.SetValue(parent, null, paramObjects);
				} else {
					field.SetValue(parent, TypeDescriptor.GetConverter(field.PropertyType).ConvertFromString(command[2]), paramObjects);
				}
			}
			outputString = string.Format("{0} = {1}", compound, Flatten(field.GetValue(parent, paramObjects), true));
		} else if (memberInfo is FieldInfo) {
			FieldInfo field = memberInfo as FieldInfo;
			// Same set-then-read rule as for properties, applied to the field on its parent
			// object.
			if (command.Length > 2) {
				if (command[2] == "null" && field.FieldType.IsGenericType && field.FieldType.GetGenericTypeDefinition() == typeof(Nullable<>)) {
					field.SetValue(parent, null);
				} else {
					field.SetValue(parent, TypeDescriptor.GetConverter(field.FieldType).ConvertFromString(command[2]));
				}
			}
			outputString = string.Format("{0} = {1}", compound, Flatten(field.GetValue(parent), true));
		} else {
			// Parenthesized parameter types select one overload: "Mathf.Max(float,float)" splits
			// into {"Mathf.Max", "float", "float"}.
			string[] commandDatas = command[1].Contains("(") ? command[1].Split(new char[]{'(', ',', ')'}, StringSplitOptions.RemoveEmptyEntries) : new string[]{command[1]};
			List<System.Type> paramTypes = new List<System.Type>();
			foreach (string paramType in commandDatas.Skip(1)) {
				System.Type pType = System.Type.GetType(paramType);
				if (pType == null) {
					string[] typeSplits = paramType.Split(new char[] {'['}, StringSplitOptions.RemoveEmptyEntries);
					// Maps C# keywords to System names (bool to Boolean, short to Int16, long to
					// Int64, int and uint to Int32 and UInt32, float to Single), then matches
					// systemTypes ignoring case. Array suffixes are kept: "float[]" becomes
					// "System.Single[]".
					string typeName = typeSplits[0] == "bool" ? "boolean" : typeSplits[0].Replace("short", "int16").Replace("long", "int64");
					typeName = typeName == "int" || typeName == "uint" ? typeName.Replace("int", "int32") : typeName.Replace("float", "single");
					typeName = Array.Find(systemTypes, sysType => string.Compare(sysType, typeName, true) == 0);
					typeSplits[0] = string.Format("System.{0}", typeName);
					pType = System.Type.GetType(string.Join("[", typeSplits));
				}
				if (pType != null) paramTypes.Add(pType);
				else throw new Exception(string.Format("invalid parameter type: {0}", paramType));
			}

			string methodName = commandDatas[0].Split('.').Last();
			MethodInfo[] method = paramTypes.Count > 0 ?
				new MethodInfo[] {type.GetMethod(methodName, bindingFlags, null, paramTypes.ToArray(), null)} :
				type.GetMethods(bindingFlags).Where(m => m.Name == methodName).ToArray();
			if (method.Length == 0 || method[0] == null) {
				throw new Exception(string.Format("method [{0}({1})] not found", compound, string.Join(", ", commandDatas.Skip(1).ToArray())));
			}
			List<object> param = new List<object>();
			MethodInfo usedMethod = null;
			// Tries overloads from fewest parameters up, filling them from command[2] on. Missing
			// arguments take declared defaults, and an overload whose conversion throws is
			// skipped. The last overload that converts is kept, but the search stops at the first
			// whose parameter count equals the number of words supplied.
			foreach (MethodInfo m in method.OrderBy(x => x.GetParameters().Count())) {
				try {
					List<object> _param = new List<object>();
					int j = 1;
					foreach (ParameterInfo parInfo in m.GetParameters()) {
						// j starts at 1 and is incremented before use, so the first parameter
						// reads command[2].
						if (++j >= command.Length) {
							if ((parInfo.Attributes & ParameterAttributes.HasDefault) != 0) _param.Add(parInfo.DefaultValue);
							else throw new Exception("Parameter has no default value");
						} else if (command[j] == "null") {
							_param.Add(null);
						} else if (parInfo.ParameterType == typeof(System.Type)) {
							_param.Add(_GetType(command[j]));
						} else if (!parInfo.ParameterType.IsArray) {
							_param.Add(TypeDescriptor.GetConverter(parInfo.ParameterType).ConvertFromString(command[j]));
						} else {
							System.Type _type = parInfo.ParameterType.GetElementType();
							// Array arguments are written in braces. "{6,1,6,9}" is split, each
							// element is converted, and the list becomes a typed array through
							// Enumerable.Cast and ToArray.
							string[] _splits = command[j].Split(new char[]{'{', ',', '}'}, StringSplitOptions.RemoveEmptyEntries);
							List<object> _list = _splits.ToList().ConvertAll(delegate(string s) {
								return TypeDescriptor.GetConverter(_type).ConvertFromString(s);
							});
							object _castedList = typeof(System.Linq.Enumerable).GetMethod("Cast").MakeGenericMethod(new System.Type[]{_type}).Invoke(null, new object[]{_list});
							object _array = typeof(System.Linq.Enumerable).GetMethod("ToArray").MakeGenericMethod(new System.Type[]{_type}).Invoke(null, new object[]{_castedList});
							_param.Add(_array);
						}
					}
					usedMethod = m;
					param = _param;
					if (param.Count == command.Length-2) {
						break;
					}
				} catch {}
			}
			// When no overload accepted the words, every overload is listed and the type is
			// returned without invoking anything.
			if (usedMethod == null) {
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("<color=red>\"{0}\" was called with bad parameters.</color>\n<b>{1}.{2}</b> method overloads:\n", compound, type.FullName, methodName);
				foreach (MethodInfo m in method) {
					sb.AppendFormat("\t{0}\n", FormatMethod(m));
				}
				Log(sb.ToString().Replace("\t", tabulator));
				return type;
			} else {
				object result = usedMethod.Invoke(parent, param.ToArray());
				StringBuilder sb = new StringBuilder();
				sb.AppendFormat("{0}({1})", compound, Flatten(param, true).Trim(new char[]{'{', '}', '[', ']'}));
				if (usedMethod.ReturnType != typeof(void)) sb.AppendFormat(" ==> {0}", Flatten(result, true));
				// Outside watch mode, a class-typed result is stored in CommandLine.target unless
				// its declared return type is String, Type or another name in systemTypes. A
				// method declared to return Object still has its result stored.
				if (!watch && usedMethod.ReturnType.IsClass) {
					if (!systemTypes.Where(t => t != "Object").Contains(usedMethod.ReturnType.Name)) {
						CommandLine.target = result;
						sb.Append("\nThe return value has been saved. You can use \"{call | dump} CommandLine.target[....]\" or \"{c | d} t[....]\" to access it.");
					}
				}
				outputString = sb.ToString();
			}
		}
		
		// Tabs become invisible padding before the output is logged or watched.
		outputString = outputString.Replace("\t", tabulator);
		if (watch && watchHandler != null) {
			watchHandler(string.Join(" ", command.Skip(1).ToArray()), outputString);
		} else {
			Log(outputString);
		}
		return type;
	}
	
	/// <summary>
	/// Tries the name as given, then qualified for UnityEngine, UnityEditor, the firstpass script
	/// assembly and System. Then it tries each usingNames prefix, and returns null if none resolve.
	/// </summary>
	private static System.Type _GetType(string typeName) {
		System.Type type = (
			System.Type.GetType(typeName)
			?? System.Type.GetType(string.Format("{0},UnityEngine", typeName))
			?? System.Type.GetType(string.Format("UnityEngine.{0},UnityEngine", typeName))
			?? System.Type.GetType(string.Format("{0},UnityEditor", typeName))
			?? System.Type.GetType(string.Format("UnityEditor.{0},UnityEditor", typeName))
			?? System.Type.GetType(string.Format("{0},Assembly-CSharp-firstpass", typeName))
			?? System.Type.GetType(string.Format("{0},System", typeName))
		);
		if (type == null) {
			foreach (string usingName in usingNames) {
				if ((type = System.Type.GetType(string.Format("{0}.{1}", usingName, typeName))) != null) break;
			}
		}
		return type;
	}

	public static void Log(object msg) {
		Debug.Log(msg.ToString());
	}
	
	/// <summary>
	/// Renders a value as text, recursing into dictionaries as {key: value} and other enumerables
	/// as [a, b]. Strings are tested before IEnumerable, so they print quoted. Transform is
	/// excluded from enumeration since it enumerates its children. highlight adds rich-text colors
	/// by kind. Example: a List&lt;int&gt; of 1 and 2 gives "[1, 2]".
	/// </summary>
	public static string Flatten(object obj, bool highlight = false) {
		StringBuilder sb = new StringBuilder();
		if (obj == null) {
			sb.Append(highlight ? "<color=lime>null</color>" : "null");
		} else if (obj is bool) {
			sb.AppendFormat(highlight ? "<color=lime>{0}</color>" : "{0}", obj.ToString().ToLower());
		} else if (obj is char) {
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>" : "\"{0}\"", obj);
		} else if (obj is string) {
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>" : "\"{0}\"", ToLiteral((obj??"null").ToString()));
		} else if (obj is DictionaryEntry) {
			sb.AppendFormat(highlight ? "<color=orange>\"{0}\"</color>: {1}" : "\"{0}\": {1}", ((DictionaryEntry)obj).Key, Flatten(((DictionaryEntry)obj).Value, highlight));
		} else if (obj is IEnumerable && !(obj is Transform)) {
			bool first = true;
			if (obj is System.Collections.IDictionary) {
				sb.Append("{");
				foreach (DictionaryEntry entry in obj as System.Collections.IDictionary) {
					sb.AppendFormat("{0}{1}", first ? string.Empty : ", ", Flatten(entry, highlight));
					first = false;
				}
				sb.Append("}");
			} else {
				sb.Append("[");
				foreach (object item in obj as IEnumerable) {
					sb.AppendFormat("{0}{1}", first ? string.Empty : ", ", Flatten(item, highlight));
					first = false;
				}
				sb.Append("]");
			}
		} else if (obj.GetType().Namespace == "System") {
			sb.AppendFormat(highlight ? "<color=yellow>{0}</color>" : "{0}", obj);
		} else {
			sb.AppendFormat(highlight ? "<color=#ddddddff>{0}</color>" : "{0}", obj);
		}
		return sb.ToString();
	}

	private static string ToLiteral(string source) {
		return source;
	}

	/// <summary>
	/// Strips double quotes from both ends of a quoted word, including repeated ones.
	/// </summary>
	private static string EvalLiteral(string source) {
		return source.Trim(new char[]{'"'});
	}
	
	/// <summary>
	/// Gives readable names in method signatures. Generic types show as Name&lt;Arg&gt;, and System
	/// primitives take C# spelling, so UInt32 becomes uint. System types whose names contain Time,
	/// such as DateTime, keep their usual name.
	/// </summary>
	private static string TypeName(System.Type type) {
		if (type.IsGenericType) {
			return string.Format("{0}<{1}>", type.FullName.Split('`')[0], string.Join(", ", type.GetGenericArguments().Select(x => TypeName(x)).ToArray()));
		} else if (type.Namespace == "System" && !type.Name.Contains("Time")) {
			return new StringBuilder(type.Name.ToLower()).Replace("boolean", "bool").Replace("single", "float").Replace("int16", "short").Replace("int32", "int").Replace("int64", "long").ToString();
		} else {
			return type.ToString();
		}
	}
	
	/// <summary>
	/// Produces lines shaped like "public static float Max (float a, float b)", with rich-text
	/// colors.
	/// </summary>
	private static string FormatMethod(MethodInfo method) {
		return string.Format(
			"<color=lime>{0}{1}</color> <color=cyan>{2}</color> {3}{4} ({5})",
			method.IsPublic ? "public" : "private",
			method.IsStatic ? " static" : string.Empty,
			TypeName(method.ReturnType),
			method.Name,
			method.IsGenericMethod ? string.Format("<{0}>", string.Join(", ", method.GetGenericArguments().Select(x => x.ToString()).ToArray())) : string.Empty,
			string.Join(", ", method.GetParameters().Select(p => string.Format("<color=cyan>{0}</color> {1}", TypeName(p.ParameterType), p.Name)).ToArray())
		);
	}
	
	/// <summary>
	/// Each non-empty line becomes one command, and runs of spaces are skipped. A word that starts
	/// with a quote absorbs the following words until one ends in a quote not escaped by an odd
	/// number of backslashes. Example: say "hello world" gives {"say", "hello world"}.
	/// </summary>
	private static List<List<string>> ParseCommand(string commandString) {
		List<List<string>> commands = new List<List<string>>();
		foreach (var line in commandString.Split(new char[]{'\n', '\r'}, StringSplitOptions.RemoveEmptyEntries)) {
			List<string> command = new List<string>();
			string[] subCommands = line.Trim().Split(new char[]{' '});
			for (int i = 0; i < subCommands.Length; ++i) {
				if (subCommands[i] == string.Empty) continue;
				string subCommand = subCommands[i];
				if (subCommands[i].StartsWith("\"")) {
					StringBuilder sb = new StringBuilder(subCommands[i]);
					while ((sb.Length == 1 || !subCommands[i].EndsWith("\"") || (subCommands[i].TrimEnd(new char[]{'"'}).Length - subCommands[i].TrimEnd(new char[]{'"'}).TrimEnd(new char[]{'\\'}).Length) % 2 == 1) && ++i < subCommands.Length) sb.AppendFormat(" {0}", subCommands[i]);
					subCommand = EvalLiteral(sb.ToString());
				}
				command.Add(subCommand);
			}
			commands.Add(command);
		}
		return commands;
	}

	/// <summary>
	/// Returns false when an exception escapes, or when a line is not handled; processing stops at
	/// that line. Otherwise it returns true. When a Logging type with forceLog exists, that flag is
	/// set for the run and cleared afterwards.
	/// </summary>
	public static bool Execute(string commandString) {
		Initialize();
		
		bool result = true;
		if (forceLogField != null) forceLogField.SetValue(null, true);
		try {
			foreach (var command in ParseCommand(commandString)) {
				string _command0 = command[0].ToLower();
				if (_command0 == "help" || _command0 == "h" || _command0 == "?") {
					StringBuilder sb = new StringBuilder("\n");
					foreach (var help in helpDictionary.OrderBy(x => x.Key)) {
						GUIContent content = new GUIContent();
						int i = 0;
						// Pads each help key with tabs until its measured width reaches 120
						// pixels, so the descriptions line up.
						while (GUIStyle.none.CalcSize(content).x < 120) {
							content.text = string.Format("<b>{0} {1}</b>", help.Key, new string('\t', i++));
						}
						sb.AppendLine(string.Format("{0}{1}", content.text, help.Value));
					}
					Log(sb);
				} else {
					bool handled = false;
					if (_commandHandler != null) {
						// Handlers are asked in subscription order, starting with
						// DefaultCommandHandler, which Initialize registers.
						foreach (CommandHandler func in _commandHandler.GetInvocationList()) {
							if (func(command.ToArray())){
								handled = true;
								break;
							}
						}
					}
					if (!handled) {
						Log(string.Format("Command \"{0}\" not found\nTry \"<b>help</b>\" to look up available commands", command[0]));
						result = false;
						break;
					}
				}
			}
		} catch (Exception e) {
			// Any exception, including those thrown by _Reflect, marks the run as failed and skips
			// the remaining lines.
			result = false;
			if (catchException) Log(e.Message);
			else Debug.LogException(e);
		}
		if (forceLogField != null) forceLogField.SetValue(null, false);
		return result;
	}
}
