/*
 * Keeps every system mail template in a dictionary by table key. _MakeEntry creates and registers
 * one empty SystemMailInfo for each new key and returns null for a key already present; Mail looks
 * entries up here by negated sender ID.
 */
using System.Collections.Generic;
namespace Game
{
    public class SystemMailInfoTable : GUtTable
    {
        private Dictionary<int, SystemMailInfo>	m_Data;

        public SystemMailInfoTable( string fn ) : base(fn)
        {
            m_Data = new Dictionary<int, SystemMailInfo>();
        }

        protected override GUtEntry _MakeEntry( int iKey )
        {
            if(m_Data.ContainsKey(iKey))
            {
                return null;
            }
            
            SystemMailInfo tt = new SystemMailInfo();
            m_Data.Add(iKey, tt);
            return tt;
        }

        public Dictionary<int, SystemMailInfo> Data
        {
            get{ return m_Data; }
        }
    }
}
