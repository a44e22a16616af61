/*
 * Holds one frame's recorded pad action along with position, facing, hp, sp, ds and a JSON text,
 * all readable only through getters. ToSavedString flattens a record into twelve ';'-separated
 * fields, and FromSavedString reads them back in that same order, so the two methods must change
 * together. copyRecord overwrites every field of this record from another one.
 */
using UnityEngine;

namespace Game.FightingRecord
{
	/// <summary>
	/// 每帧的行为数据
	/// </summary>
	public class RecordAction
	{
		private int _frame;
		private GamePadAction _action;
		private int _hp;
		private int _sp;
		private int _ds;
		private Vector3 _position = Vector3.zero;
		private Vector3 _forward = Vector3.zero;
		private string _json = string.Empty;
	
		/// <summary>
		/// Used by FromSavedString, which then sets the private fields directly.
		/// </summary>
		public RecordAction(){}
		
		public RecordAction(int keyframe, Vector3 pos, Vector3 forward, GamePadAction action, int hp, int sp, int ds, string json)
		{
			this._frame = keyframe;
			this._position = pos;
			this._forward = forward;
			this._action = action;
			this._hp = hp;
			this._sp = sp;
			this._ds = ds;
			this._json = json;
		}
		
		public int frame
		{
			get { return _frame; }
		}
		
		public GamePadAction action
		{
			get { return _action; }
		}
		
		public int hp
		{
			get { return _hp; }
		}
		
		public int sp
		{
			get { return _sp; }
		}
		
		public int ds
		{
			get { return _ds; }
		}
		
		public Vector3 position
		{
			get { return _position; }
		}

		public Vector3 forward
		{
			get { return _forward; }
		}
		
		public string json
		{
			get { return _json; }
		}
				
		/// <summary>
		/// Copies all eight fields; position and forward are Vector3 structs, so they are copied by
		/// value.
		/// </summary>
		public void copyRecord(RecordAction recordAction)
		{
			this._frame = recordAction.frame;
			this._position = recordAction.position;
			this._forward = recordAction.forward;
			this._action = recordAction.action;
			this._hp = recordAction.hp;
			this._sp = recordAction.sp;
			this._ds = recordAction.ds;
			this._json = recordAction.json;
		}
		
		public string ToSavedString()
		{
			 // The order is frame, position xyz, forward xyz, action as its integer value, hp, sp,
			 // ds, json. For example, frame 3 at (1,2,3) facing (0,0,1) with action 5, hp 100, sp
			 // 50, ds 0 and json "x" gives 3;1;2;3;0;0;1;5;100;50;0;x. Numbers are written in the
			 // current culture's format, and the parser reads them with that format too.
			 string actionString = frame.ToString() 			+ ";"
							  + position.x.ToString() 			+ ";"
							  + position.y.ToString() 			+ ";"
							  + position.z.ToString() 			+ ";"
							  + forward.x.ToString() 			+ ";"
							  + forward.y.ToString()			+ ";"			
							  + forward.z.ToString()			+ ";"
							  + ((int)action).ToString()		+ ";"
							  + hp.ToString()					+ ";"
							  + sp.ToString()					+ ";"
							  + ds.ToString()					+ ";"
							  + _json;
			return actionString;
		}
		
		/// <summary>
		/// Expects at least twelve ';'-separated terms, or the indexing throws; a non-numeric term
		/// makes Convert throw FormatException. Only terms[11] is kept as json, so a json text
		/// containing ';' comes back cut at its first ';'.
		/// </summary>
		public static RecordAction FromSavedString(string savedString)
		{
			string[] terms = savedString.Split(';');
			RecordAction recordAction = new RecordAction();
			recordAction._frame = System.Convert.ToInt32(terms[0]);
			recordAction._position = new Vector3((float)System.Convert.ToDouble(terms[1]), 
			                                     (float)System.Convert.ToDouble(terms[2]), 
			                                     (float)System.Convert.ToDouble(terms[3]));
			recordAction._forward = new Vector3((float)System.Convert.ToDouble(terms[4]), 
			                                     (float)System.Convert.ToDouble(terms[5]), 
			                                     (float)System.Convert.ToDouble(terms[6]));
			recordAction._action = (GamePadAction)System.Convert.ToInt32(terms[7]);
			recordAction._hp = System.Convert.ToInt32(terms[8]);
			recordAction._sp = System.Convert.ToInt32(terms[9]);
			recordAction._ds = System.Convert.ToInt32(terms[10]);
			recordAction._json =terms[11];
			
			return recordAction;
		}
	}
}
