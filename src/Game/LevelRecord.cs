/*
 * A plain holder for one level's player progress: its ID, rank and star count, with no parsing or
 * checks.
 */
using Game;

namespace Game
{
	//------------------------------------------------------------
    //玩家关卡信息
    //------------------------------------------------------------
    public class LevelRecord 
	{
		public LevelRecord()
		{
		}

        public int ID { get; set; }
        public int Rank { get; set; }
        public int StarCount { get; set; }
	}
}
