/*
 * Shows an on-screen performance panel and can print memory listings to the console. Update counts
 * frames, and each time m_fUpdateInterval elapses _OnInterval rebuilds m_sInfo with FPS and ms per
 * frame. In detail mode the report adds device info, object counts, memory figures and a table of
 * the named timings collected by the static Begin and End. OnGUI draws the report in a draggable
 * window with buttons for detail and for texture, animation and audio dumps. Holding the invisible
 * top-left button for over three seconds switches the profiler on or off. The static recordings
 * are cleared when it is switched off and when a level loads.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System.Text;

using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// Profiler tools for unity applicatoin.
/// </summary>
public class MProfile : CDaemon<MProfile>
{
	/// <summary>
	/// Indicates the duration interval of updating the information. In seconds.
	/// </summary>
	private float m_fUpdateInterval = 1.5f;
	
	/// <summary>
	/// Profiler information content.
	/// </summary>
	private StringBuilder m_sInfo = new StringBuilder();
	
	/// <summary>
	/// Realtime at which the next report is due; m_fTimeNow keeps the sample taken in Update.
	/// </summary>
	private float m_fNextInterval;
	private float m_fTimeNow;
	/// <summary>
	/// Frames counted since the last report; Update resets it after each report.
	/// </summary>
	private int m_iFrames;
	private float m_fFPS;
	/// <summary>
	/// Seconds actually covered by the last report, used for the percentage column of the timing
	/// table.
	/// </summary>
	private float m_fTotalSec;
	
	// Show the profiler window or not.
	static int m_iGUIDepth = 0;
	/// <summary>
	/// Static so the static Begin and End can see it; nothing is recorded until the profiler is
	/// switched on.
	/// </summary>
	private static bool m_bActive = false;
	private static bool m_bDetail = false;
	private int m_iWindowID;
	private Rect m_rWindowRect;
	/// <summary>
	/// Set on each OnGUI from the invisible RepeatButton. While it is not pressed, Update keeps
	/// moving m_fBtnPressedTime to now, so the value marks when the current press began.
	/// </summary>
	private bool m_bBtnPressed;
	private float m_fBtnPressedTime;
	/// <summary>
	/// Running number printed in every dump title.
	/// </summary>
	private int m_iProfilerHitCount = 0;
	
	/// <summary>
	/// Names seen in earlier texture, animation and audio dumps, all kept together; the value is
	/// always 1. Dumps mark names missing from it as "new".
	/// </summary>
	private Dictionary<string, int> m_mapTextureRecord = new Dictionary<string, int>();
 
	/// <summary>
	/// Built lazily in OnGUI, because GUI.skin can only be read during GUI calls.
	/// </summary>
	private static GUIStyle m_GUIStyle = null;    
	/// <summary>
	/// Holds the latest report text so OnGUI can measure the window size.
	/// </summary>
	private static GUIContent m_GUIContent = new GUIContent();
	/// <summary>
	/// Write-only switch; when true, the timing table is also written to the console.
	/// </summary>
	public static bool ProfileToConsole 
	{
		set { m_bProfileToConsole = value; }
	}
	
	/// Determine is the profiler actived.
	public static bool IsActive
	{
		get { return m_bActive; }
	}
	
	/// Show the detail information.
	public static bool Detail
	{
		get { return m_bDetail; }
		set { m_bDetail = value; }
	}
	
	/// All records for information displaying.
	private static Dictionary<string, ProfilerRecording> recordings = new Dictionary<string, ProfilerRecording>();
	/// <summary>
	/// Holds the same keys as recordings so they can be sorted by time. Begin and the removal of
	/// idle entries keep the two in step.
	/// </summary>
	private static List<string> recordingKeys = new List<string>();
	
	
	private static bool m_bProfileToConsole = false;
 
	/// <summary>
	/// When the application loaded a new level.
	/// </summary>
	/// <param name="level">Level.</param>
	void OnLevelWasLoaded(int level)
	{
		// Timings from the previous level would otherwise stay in the table.
		_ClearRecordings();
	}


	void Awake()
	{
		// Starting width only, used to center the panel; OnGUI replaces it with the measured text
		// width.
		m_rWindowRect.width = 190;
		
		// Put the panel on the top center.
		m_rWindowRect.x = (Screen.width - m_rWindowRect.width) * 0.5f;
		m_rWindowRect.y = 0;
	}

	// Use this for initialization
	void Start ()
	{
		// Schedules the first report one interval after startup.
		m_fNextInterval = Time.realtimeSinceStartup + m_fUpdateInterval;
		m_iFrames = 0;
	}
	
	// Update is called once per frame
	void Update ()
	{
		// Long touch on a small area indicates to switch the mode of profiler.
		if( m_bBtnPressed )
		{	if( Time.realtimeSinceStartup - m_fBtnPressedTime > 3.0f )
			{
				// Resetting m_fBtnPressedTime means that holding the button keeps toggling every
				// three seconds.
				_Active( !m_bActive );
				
				// Put the panel on the top center.
		        m_rWindowRect.x = (Screen.width - m_rWindowRect.width) * 0.5f;
		        m_rWindowRect.y = 0;
				
				m_fBtnPressedTime = Time.realtimeSinceStartup;
				
				_OnInterval();
			}	
		}else
		{	m_fBtnPressedTime = Time.realtimeSinceStartup;
		}
		
		++m_iFrames;
		
		// Samples the time and compares it in one step; m_fTimeNow is then read by _OnInterval.
		if ( ( m_fTimeNow = Time.realtimeSinceStartup ) > m_fNextInterval)
		{
			_OnInterval();
			
			// The next deadline is counted from now, not from the old deadline, so the overshoot
			// of each frame does not build up.
			m_fNextInterval = m_fTimeNow + m_fUpdateInterval;
			m_iFrames = 0;
		}
	}
	
	
	/// <summary>
	/// Prints one header line holding the counter, the title, the object count, the total runtime
	/// memory in KB and the time of day.
	/// </summary>
	private void _WriteTitle( string sTitle, UnityEngine.Object[] objs )
	{
		int iUsage = 0;
		foreach( UnityEngine.Object obj in objs )
		{
			iUsage += Profiler.GetRuntimeMemorySize( obj );
		}
				
		string sTimestamp = string.Format("{0:HH:mm:ss}", System.DateTime.Now );	
				
		Console.WriteLine( string.Format("\n###{0,3}  {1}({2}) ###{3}KB ###{4}", m_iProfilerHitCount++, sTitle, objs.Length, (iUsage/1024f), sTimestamp ) );	
	}
	
	private void _DumpTextureInfo( Texture[] objs )
	{
		_WriteTitle( "Textures", objs );
		
		// CSortTexture puts the largest textures first.
		Array.Sort( objs, new CSortTexture() );
		
		// Starts as a copy of every recorded name. Names found in this dump are removed, so what
		// remains was recorded before but is no longer loaded.
		Dictionary<string, int> mapReleased = new Dictionary<string, int>( m_mapTextureRecord );
		
		foreach( Texture tex in objs )
		{
			string sTag = string.Empty;
			if( !m_mapTextureRecord.ContainsKey( tex.name ) )
			{	sTag = "new";
			}else
			{	mapReleased.Remove( tex.name );
			}
			
			// Lists textures larger than 5000 bytes, plus every new one whatever its size.
			if( Profiler.GetRuntimeMemorySize( tex ) > 5000
			  || sTag != string.Empty )
			{	
				Console.Write( string.Format( "{3,12:n0} {1,4}/{2,4} {4,3}  {0}\n", tex.name, tex.width, tex.height, Profiler.GetRuntimeMemorySize( tex ), sTag ) );
			}
		}	
		
		if( mapReleased.Count > 0 )
		{	Console.Write( "###Released\n" );
			
			foreach( string key in mapReleased.Keys )
			{	Console.Write( string.Format( "{0,12} {1}\n", "---", key ) );
				
				// Forgetting released names means a texture that loads again is tagged "new" once
				// more.
				m_mapTextureRecord.Remove( key );
			}
		}
	}
	
	private void _OnInterval()
	{
		if( !m_bActive )
			return;
		
		// Since m_fNextInterval = previous now + interval, this is now minus the previous sample.
		// Example: interval 1.5, previous sample 10.0 and now 11.52 give 1.52 s; with 91 frames
		// that is 59.87 FPS and 16.70 ms/frame.
		m_fTotalSec = (m_fTimeNow - m_fNextInterval) + m_fUpdateInterval;
		m_fFPS = m_iFrames / m_fTotalSec;
		float ms = m_fTotalSec * 1000.0f;
		float fMsPerFrame = ms / m_iFrames;

		// _SetInfo clears the buffer, so each report replaces the previous one.
		_SetInfo(m_fFPS.ToString("f2") + " FPS");
		_ConcatInfo( " (" + fMsPerFrame.ToString("f2") + " ms/frame)" );
		
        if (m_bDetail)
        {
            _AppendSeparator();
			
			// Pads every label to the length of the longest one so the values line up in a column.
			int iIndent = "SystemInfo.graphicsMemorySize: ".Length;
            _AppendInfo( "SystemInfo.deviceUID: ".PadRight(iIndent) + Game.GameApp.Instance.GetMachineID() );
            _AppendInfo("SystemInfo.deviceModel: ".PadRight(iIndent) + SystemInfo.deviceModel);
            _AppendInfo("SystemInfo.processorType: ".PadRight(iIndent) + SystemInfo.processorType);
            _AppendInfo("SystemInfo.processorCount: ".PadRight(iIndent) + SystemInfo.processorCount);
            _AppendInfo("SystemInfo.graphicsMemorySize: ".PadRight(iIndent) + SystemInfo.graphicsMemorySize + " MB");
			_AppendInfo("SystemInfo.systemMemorySize: ".PadRight(iIndent) + SystemInfo.systemMemorySize + " MB");
			
            _AppendSeparator();
			
			// FindObjectsOfTypeAll also returns assets and inactive objects, not only scene
			// objects. It is expensive, so detail mode costs time on each report.
			GameObject[] objs = (GameObject[])Resources.FindObjectsOfTypeAll(typeof(GameObject));

			Texture[] arrTextures = (Texture[])Resources.FindObjectsOfTypeAll(typeof(Texture));
			Component[] arrComponents = (Component[])Resources.FindObjectsOfTypeAll(typeof(Component));
			AudioClip[] arrAudios = (AudioClip[])Resources.FindObjectsOfTypeAll( typeof(AudioClip) );
			Material[] arrMaterials = (Material[])Resources.FindObjectsOfTypeAll( typeof(Material) );

			_AppendInfo( "All: ".PadRight(iIndent) + Resources.FindObjectsOfTypeAll(typeof(UnityEngine.Object)).Length );
			_AppendInfo( "Textures: ".PadRight(iIndent) + arrTextures.Length );
			_AppendInfo( "AudioClips: ".PadRight(iIndent) + arrAudios.Length );
			_AppendInfo( "Meshes: ".PadRight(iIndent) + Resources.FindObjectsOfTypeAll(typeof(Mesh)).Length );
			_AppendInfo( "Materials: ".PadRight(iIndent) + arrMaterials.Length );
			_AppendInfo( "Animations: ".PadRight(iIndent) + Resources.FindObjectsOfTypeAll(typeof(AnimationClip)).Length );
			_AppendInfo( "GameObjects: ".PadRight(iIndent) + objs.Length );
			_AppendInfo( "Components: ".PadRight(iIndent) + arrComponents.Length );

            _AppendSeparator();
			
			iIndent = "Profiler.usedHeapSize: ".Length;
			Process proc = Process.GetCurrentProcess();
			_AppendInfo( "PrivateMemorySize64: ".PadRight( iIndent ) + _MemorySizeToString( proc.PrivateMemorySize64 ) );
			_AppendInfo( "GC.GetTotalMemory: ".PadRight( iIndent ) + _MemorySizeToString( System.GC.GetTotalMemory(false) ) );
			_AppendInfo( "Profiler.usedHeapSize: ".PadRight( iIndent ) + _MemorySizeToString( Profiler.usedHeapSize ) );

            if (recordings.Count > 0)
            {
                _AppendProfilerRecords();
            }
        }
		
		
		// Saves the text for OnGUI, which sizes the window from m_GUIContent.
		m_GUIContent.text = m_sInfo.ToString();
	}
	
	
	void _AppendProfilerRecords()
	{
		_AppendSeparator();
		
		int iIndent = 10;
		
        _AppendInfo("Total".PadRight(iIndent));
        _ConcatInfo("MS/frame".PadRight(iIndent));
        _ConcatInfo("Calls/fra".PadRight(iIndent));
        _ConcatInfo("MS/call".PadRight(iIndent));
        _ConcatInfo("Label");
		
		string sLine = string.Empty;
		if( m_bProfileToConsole )
		{	sLine = string.Format( "{0,10}{1,10}{2,10}{3,10}{4}", "Total", "MS/frame", "Call/fra", "MS/call", "Label" ) ;
	        Console.Write("\n" + sLine);
		}

        // Sorts by total recorded seconds, longest first.
        recordingKeys.Sort( (firstKey, nextKey) => { return recordings[nextKey].Seconds.CompareTo(recordings[firstKey].Seconds); } );
		
		List<string> aDead = new List<string>();
		
        foreach (string key in recordingKeys)
        {
            ProfilerRecording recording = recordings[key];
			
			// Idle entries are only collected here and removed after the loop, since changing the
			// list during foreach throws.
			if( recording.Count <= 0 )
			{	aDead.Add( key );
				continue;
			}
			
            // Example: 0.03 s over 1.5 s, 90 frames and 180 calls give 30 ms, 2.000%, 0.333
            // ms/frame, 2.000 calls/frame and 0.1667 ms/call.
            float msTotal = recording.Seconds * 1000.0f;
            float fTotalUsage = msTotal * 100.0f / (m_fTotalSec * 1000.0f);
            float msMsPerFrame = msTotal / m_iFrames;
            float msMsPerCall = msTotal / recording.Count;
            float fCountsPerFrame = recording.Count / (float)m_iFrames;

            _AppendInfo((fTotalUsage.ToString("0.000") + "%").PadRight(iIndent));
            _ConcatInfo((msMsPerFrame.ToString("0.000") + "ms").PadRight(iIndent));
            _ConcatInfo((fCountsPerFrame.ToString("0.000")).PadRight(iIndent));
            _ConcatInfo((msMsPerCall.ToString("0.0000") + "ms").PadRight(iIndent));
            _ConcatInfo(recording.id);
			if( m_bProfileToConsole )
			{	
				sLine = string.Format( "{0,9:n3}%{1,8:n3}ms{2,10:n3}{3,8:n4}ms {4}", fTotalUsage, msMsPerFrame, fCountsPerFrame, msMsPerCall, recording.id ) ;
                Console.Write("\n" + sLine);
			}
						
            // Reset runs after the row is printed; the Count check above then decides next time
            // whether the entry is dropped.
            recording.Reset();
        }
		
		foreach( string key in aDead )
		{	
			recordings.Remove( key );
			recordingKeys.Remove( key );
		}

	}
	
	void _AppendGraphicSystemInfo()
	{
        _AppendSeparator();
		
		// Pads each label to the length of the longest label so the values line up.
		int iIndent = "RenderTargetFormat ARGB1555: ".Length;
        _AppendInfo("graphicsMemorySize:".PadRight(iIndent) + SystemInfo.graphicsMemorySize);
        _AppendInfo("graphicsDeviceName:".PadRight(iIndent) + SystemInfo.graphicsDeviceName);
        _AppendInfo("graphicsDeviceVendor:".PadRight(iIndent) + SystemInfo.graphicsDeviceVendor);
        _AppendInfo("graphicsDeviceID:".PadRight(iIndent) + SystemInfo.graphicsDeviceID);
        _AppendInfo("graphicsDeviceVendorID:".PadRight(iIndent) + SystemInfo.graphicsDeviceVendorID);
        _AppendInfo("graphicsDeviceVersion:".PadRight(iIndent) + SystemInfo.graphicsDeviceVersion);
        _AppendInfo("graphicsShaderLevel:".PadRight(iIndent) + SystemInfo.graphicsShaderLevel);
        _AppendInfo("graphicsPixelFillrate:".PadRight(iIndent) + SystemInfo.graphicsPixelFillrate);
        _AppendInfo("supportsShadows:".PadRight(iIndent) + SystemInfo.supportsShadows);
        _AppendInfo("supportsRenderTextures:".PadRight(iIndent) + SystemInfo.supportsRenderTextures);
        _AppendInfo("supportsImageEffects:".PadRight(iIndent) + SystemInfo.supportsImageEffects);
        _AppendInfo("supportsVertexPrograms:".PadRight(iIndent) + SystemInfo.supportsVertexPrograms);
        _AppendInfo("RenderTargetFormat ARGB1555:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB1555));
        _AppendInfo("RenderTargetFormat ARGB32:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB32));
        _AppendInfo("RenderTargetFormat ARGB4444:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGB4444));
        _AppendInfo("RenderTargetFormat ARGBHalf:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.ARGBHalf));
        _AppendInfo("RenderTargetFormat Default:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Default));
        _AppendInfo("RenderTargetFormat Depth:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.Depth));
        _AppendInfo("RenderTargetFormat RGB565:".PadRight(iIndent) + SystemInfo.SupportsRenderTextureFormat(RenderTextureFormat.RGB565));
	}
	
	/// <summary>
	/// The toggle button is drawn before the active check, so it still works while the panel is
	/// hidden.
	/// </summary>
	void OnGUI ()
	{
        GUI.depth = m_iGUIDepth;

		// Invisible button for switching the mode of profiler.
		m_bBtnPressed = GUI.RepeatButton( new Rect( 0, 0, 50, 50 ), string.Empty, GUIStyle.none );
		if( !m_bActive )
			return;

        if (m_GUIStyle == null)
        {
            m_GUIStyle = new GUIStyle(GUI.skin.GetStyle("box"));
			m_GUIStyle.wordWrap = true;
			m_GUIStyle.alignment = TextAnchor.LowerLeft;
			m_GUIStyle.normal.textColor = UnityEngine.Color.white;
        }

        float minWidth, maxWidth;
        // The window takes the widest unwrapped text width, and its height is measured for that
        // width.
        m_GUIStyle.CalcMinMaxWidth(m_GUIContent, out minWidth, out maxWidth);
		
		// Adjust the width due to the inforamtion.
        m_rWindowRect.width = maxWidth;
		m_rWindowRect.height = m_GUIStyle.CalcHeight( m_GUIContent, maxWidth );

		// _WindowFunc makes the window draggable; the label is drawn separately into the rect that
		// GUI.Window returns.
		m_rWindowRect = GUI.Window(m_iWindowID, m_rWindowRect, _WindowFunc, string.Empty, GUIStyle.none );
		GUI.Label(m_rWindowRect, m_sInfo.ToString(), m_GUIStyle);
		
		// Add funcntion buttons.
		if ( GUI.Button( new Rect( m_rWindowRect.xMax, m_rWindowRect.yMin, 22, 22 ), m_bDetail ? "-" : "+" ) )
		{	m_bDetail = !m_bDetail;
			// Rebuilds the report at once, so the detail change shows without waiting for the next
			// interval.
			_OnInterval();
		}
		// Dump texture information to console;
		int iBtnIndex = 1;
		int iBtnDistance = 22;
		// The buttons sit in a row to the right of the window, each 22 pixels further along: index
		// 1 for m, 2 for a, 3 for w.
		if ( GUI.Button( new Rect( m_rWindowRect.xMax + iBtnIndex * iBtnDistance, m_rWindowRect.yMin, 22, 22 ), "m" ) )
		{	DumpTextureInfo();
		}
		++iBtnIndex;
		// Dump animation information to console;
		if ( GUI.Button( new Rect( m_rWindowRect.xMax + iBtnIndex * iBtnDistance, m_rWindowRect.yMin, 22, 22 ), "a" ) )
		{	DumpAnimationInfo();
		}
		++iBtnIndex;
		// Dump audio information to console;
		if ( GUI.Button( new Rect( m_rWindowRect.xMax + iBtnIndex * iBtnDistance, m_rWindowRect.yMin, 22, 22 ), "w" ) )
		{	DumpAudio();
		}
	}
	
	/// <summary>
	/// Prints every loaded animation clip, largest first, with memory, length in seconds and a
	/// "new" tag. It then records the names so the next dump compares against this one.
	/// </summary>
	public void DumpAnimationInfo()
	{
        AnimationClip[] arrAnims = (AnimationClip[])Resources.FindObjectsOfTypeAll( typeof(AnimationClip) );
		
		_WriteTitle( "Animations", arrAnims );
	
		Array.Sort( arrAnims, new CSortAnimation() );
		
        foreach (AnimationClip anim in arrAnims)
		{	
			string sTag = string.Empty;
			if( !m_mapTextureRecord.ContainsKey( anim.name ) )
			{	sTag = "new";
			}
			
			Console.Write( string.Format( "{2,12:n0} {1:00.0000} {3,3}  {0}\n", anim.name, anim.length, Profiler.GetRuntimeMemorySize(anim), sTag ) );
		}
		
		_StoreObjName( arrAnims );
	}
	
	/// <summary>
	/// Works like DumpAnimationInfo for audio clips, but also prints the channel count.
	/// </summary>
	public void DumpAudio()
	{
		AudioClip[] arrAnims = (AudioClip[])Resources.FindObjectsOfTypeAll( typeof(AudioClip) );
		
		_WriteTitle( "Audios", arrAnims );
		
	    Array.Sort( arrAnims, new CSortAudio() );
		
        foreach (AudioClip audio in arrAnims)
		{	
			string sTag = string.Empty;
			if( !m_mapTextureRecord.ContainsKey( audio.name ) )
			{	sTag = "new";
			}
			
			Console.Write( string.Format( "{3,12:n0} {1:00.00}/{2,4} {4,3}  {0}\n", audio.name, audio.length, audio.channels, Profiler.GetRuntimeMemorySize(audio), sTag ) );
		}
		
		_StoreObjName( arrAnims );
	}
	
	/// <summary>
	/// Adds only names that are not already recorded, since Dictionary.Add throws on a duplicate
	/// key.
	/// </summary>
	void _StoreObjName( UnityEngine.Object[] objs )
	{
		foreach( UnityEngine.Object obj in objs )
		{
			if( m_mapTextureRecord.ContainsKey( obj.name ) )
				continue;
			
			m_mapTextureRecord.Add( obj.name, 1 );
		}
	}
	
	public void DumpTextureInfo()
	{
        UnityEngine.Object[] arrTextures = Resources.FindObjectsOfTypeAll( typeof(Texture) );
		
		// Names are stored only after the dump, so the "new" and released marks compare against
		// the previous dump.
		_DumpTextureInfo( (Texture[])arrTextures );
		
		_StoreObjName(arrTextures);
	}
	
	void _WindowFunc (int iWindowID)
	{
		GUI.DragWindow();
	}
	
	void _ClearInfo()
	{
		m_sInfo.Remove( 0, m_sInfo.Length );
	}
	
	void _SetInfo( string sInfo )
	{
		_ClearInfo();
		
		m_sInfo.Append( sInfo );
	}
	
	void _ConcatInfo( string sInfo )
	{
        m_sInfo.Append( sInfo );
	}
	
	void _AppendInfo( string sInfo )
	{
        m_sInfo.AppendFormat( "\n{0}", sInfo );
	}
	
	void _AppendSeparator()
	{
		// Appends a newline and then 49 '=' characters, since PadRight counts the newline toward
		// 50.
		m_sInfo.Append( "\n".PadRight( 50, '='));
	}
	
	void _Active( bool bActive )
	{
		m_bActive = bActive;
		if( !m_bActive )
		{	_ClearRecordings();
		}
	}
	
	void _Create()
	{
	}
	
	void _ClearRecordings()
	{
		recordings.Clear();
       	recordingKeys.Clear();
	}
	
	string _MemorySizeToString( long lBytes )
	{
		// Integer division truncates the KB value: 1536000 gives "1,500 KB (1,536,000 Bytes)",
		// with the separators set by the current culture.
		return ( lBytes / 1024 ).ToString( "N0" ) + " KB (" + lBytes.ToString( "N0" ) + " Bytes)" ;
	}
	
	// Static interface
	/// <summary>
	/// Determines whether this object actived or not.
	/// </summary>
	public static void Active( bool bActive )
	{
		CDaemon<MProfile>.Instance._Active( bActive );
	}
	
	
	/// <summary>
	/// Beginning to record the time duration of specified identifier. If there is no the record, create one.
	/// </summary>
	public static void Begin( string id )
	{
		// Calls made while inactive are ignored; the first call for an id creates its recording.
		if( !m_bActive )
			return;
		
		// Create a new one for recording.
 		if( !recordings.ContainsKey( id ) )
        {
            recordings[id] = new ProfilerRecording( id );
            recordingKeys.Add(id);
        }
		
		// Beginning to record.
        recordings[id].Start();

	}
	
	/// <summary>
	/// End the record.
	/// </summary>
	public static void End ( string id )
	{
		if( !m_bActive )
			return;
		
        // An End for an id that has no recording is ignored.
        if ( recordings.ContainsKey(id) )
            recordings[id].Stop();
	}
	
	/// <summary>
	/// Gets the call stack.
	/// </summary>
	/// <returns>The call stack.</returns>
	public static string GetCallStack()
	{
		// Passes 1 so this overload's own frame is skipped as well.
		return GetCallStack( 1 );
	}
	
	public static string GetCallStack( int iSkipFrame )
	{
        List<string> arrCallStack = new List<string>();
		
		StackTrace srcStack = new StackTrace(true);
        for (int iFrame = (1 + iSkipFrame); iFrame < srcStack.FrameCount; ++iFrame)
        {
			string sFile = Path.GetFileName( srcStack.GetFrame( iFrame ).GetFileName() );
			arrCallStack.Add( string.Format( "{0}@{1}", srcStack.GetFrame(iFrame).GetMethod().Name, (sFile == null ? string.Empty : sFile) ) );
        }
        return string.Join(" / ", arrCallStack.ToArray());
	}
}

/// <summary>
/// Orders textures from largest to smallest runtime memory by subtracting the sizes.
/// </summary>
public class CSortTexture : IComparer<Texture>
{
    public int Compare(Texture lhs, Texture rhs)
    {
		int iSizeRhs = Profiler.GetRuntimeMemorySize( rhs );
		int iSizeLhs = Profiler.GetRuntimeMemorySize( lhs );
        return iSizeRhs - iSizeLhs;
    }
}

public class CSortAudio : IComparer<AudioClip>
{
    public int Compare(AudioClip lhs, AudioClip rhs)
    {
		int iSizeRhs = Profiler.GetRuntimeMemorySize( rhs );
		int iSizeLhs = Profiler.GetRuntimeMemorySize( lhs );
        return iSizeRhs - iSizeLhs;
    }
}

public class CSortAnimation : IComparer<AnimationClip>
{
    public int Compare(AnimationClip lhs, AnimationClip rhs)
    {
		int iSizeRhs = Profiler.GetRuntimeMemorySize( rhs );
		int iSizeLhs = Profiler.GetRuntimeMemorySize( lhs );
        return iSizeRhs - iSizeLhs;
    }
}
