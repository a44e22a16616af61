// Stand-in for the engine's Behaviour: a component that can be enabled and disabled.
using System;

namespace UnityEngine
{
	public partial class Behaviour : Component
	{
		internal bool m_Enabled = true;

		public bool enabled
		{
			get { return m_Enabled; }
			set
			{
				if (m_Enabled == value)
					return;
				m_Enabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if ((object)mb != null && (object)m_GameObject != null)
					Lifecycle.Refresh(mb);
			}
		}
	}
}
