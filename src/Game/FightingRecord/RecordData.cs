/*
 * Holds one frame's position, facing, move speed, hp, sp, ds and timer, exposed only through
 * getters. ToSavedString writes twelve ';'-separated fields, and FromSavedString reads them back
 * in the same order, so any new field needs matching positions in both. CopyRecord overwrites
 * every field from another instance.
 */
using UnityEngine;
using System;


namespace Game.FightingRecord
{
	/// <summary>
	/// 每帧的位置、角度等数据
	/// </summary>
	public class RecordData
	{
		private int _frame;
		private float _moveSpeed;
		private int _hp;
		private int _sp;
		private int _ds;
		private int _timer;
		private Vector3 _position = Vector3.zero;
		private Vector3 _forward = Vector3.zero;
		
		/// <summary>
		/// Used by FromSavedString, which then sets the private fields directly.
		/// </summary>
		public RecordData(){}
		
		public RecordData(int keyframe, Vector3 APpos, Vector3 forward, float moveSpeed, int hp,int sp,int ds,int timer)
		{
			this._frame = keyframe;
			this._position = APpos;
			this._forward = forward;
			this._moveSpeed = moveSpeed;
			this._hp = hp;
			this._sp = sp;
			this._ds = ds;
			this._timer = timer;
		}
		
		public int frame
		{
			get { return _frame; }
		}

		public Vector3 position
		{
			get { return _position; }
		}
		
		public Vector3 forward
		{
			get { return _forward; }
		}
		
		public float moveSpeed
		{
			get { return _moveSpeed; }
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
		
		public int timer
		{
			get { return _timer; }
		}
				
		public void CopyRecord(RecordData recordData)
		{
			this._frame = recordData.frame;
			this._position = recordData.position;
			this._forward = recordData.forward;
			this._moveSpeed = recordData.moveSpeed;
			this._hp = recordData.hp;
			this._sp = recordData.sp;
			this._ds = recordData.ds;
			this._timer = recordData.timer;
		}
				
	public string ToSavedString()
	{
		 // The order is frame, position xyz, forward xyz, moveSpeed, hp, sp, ds, timer, with no
		 // trailing ';'. For example, frame 2 at (0,1,0) facing (1,0,0) with speed 2.5, hp 80, sp
		 // 40, ds 1 and timer 60 gives 2;0;1;0;1;0;0;2.5;80;40;1;60 under a culture that uses '.'
		 // as its decimal separator.
		 string actionString = frame.ToString() + ";"
						  + position.x.ToString() 		+ ";"
						  + position.y.ToString() 		+ ";"
						  + position.z.ToString() 		+ ";"
						  + forward.x.ToString() 		+ ";"
						  + forward.y.ToString()		+ ";"			
						  + forward.z.ToString()		+ ";"
						  + moveSpeed.ToString()		+ ";"
						  + hp.ToString()				+ ";"
						  + sp.ToString()				+ ";"
						  + ds.ToString()				+ ";"
						  + timer.ToString();
		return actionString;
	}
	
	public static RecordData FromSavedString(string str)
	{
		// Needs at least twelve terms or the indexing throws, and any extra terms are ignored.
		// Floats are parsed as double in the current culture, then narrowed to float.
		string[] terms = str.Split(';');
		RecordData recordData = new RecordData();
		recordData._frame = System.Convert.ToInt32(terms[0]);
		recordData._position = new Vector3((float)System.Convert.ToDouble(terms[1]), 
		                                     (float)System.Convert.ToDouble(terms[2]), 
		                                     (float)System.Convert.ToDouble(terms[3]));
		recordData._forward = new Vector3((float)System.Convert.ToDouble(terms[4]), 
		                                     (float)System.Convert.ToDouble(terms[5]), 
		                                     (float)System.Convert.ToDouble(terms[6]));
		// Index 7 holds moveSpeed here, where RecordAction keeps its integer action, so a
		// fractional speed such as 2.5 would make RecordAction's parser throw.
		recordData._moveSpeed = (float)System.Convert.ToDouble(terms[7]);
		recordData._hp = System.Convert.ToInt32(terms[8]);
		recordData._sp = System.Convert.ToInt32(terms[9]);
		recordData._ds = System.Convert.ToInt32(terms[10]);
		recordData._timer = System.Convert.ToInt32(terms[11]);
		
		return recordData;
	}
	}
}
