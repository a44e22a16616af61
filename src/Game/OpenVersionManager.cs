/*
 * Holds five unlock levels in a process-wide singleton and defines the message that fetches such
 * levels from the server. OpenVersionManager exposes plain get/set properties over its private
 * fields. GetOpenVersionMsg reads the reply through Read(CJsonValue) into its own public fields,
 * and nothing here copies them into the singleton.
 */
using GLib;

namespace Game
{
    public class OpenVersionManager
    {

        private int m_version_freeShop;            //自由商店解禁等级
        private int m_version_pvpShop;              //PVP商店解禁等级
        private int m_version_Collect;              //珍藏解禁等级
        private int m_version_Gacha;                //转蛋解禁等级
        private int m_version_LevelGroup;           //主线关卡解禁等级


        private enum VersionList
        {
            FreeShop,
            PvpShop,
            Collection,
            GaCha,
            LevelGroup,
        }

        #region 单例

        /// <summary>
        /// The private constructor plus a static readonly instance created at type initialization
        /// mean that Instance always returns the same object.
        /// </summary>
        private OpenVersionManager(){}

        private static readonly OpenVersionManager _instance = new OpenVersionManager();

        public static OpenVersionManager Instance{
            get{
                return _instance;
            }
        }
        #endregion

        /// <summary>
        /// Each level is 0 until a caller assigns it.
        /// </summary>
        public int version_freeShop
        {
            get { return m_version_freeShop; }
            set { m_version_freeShop = value; }
        }

        public int version_pvpShop
        {
            get { return m_version_pvpShop; }
            set { m_version_pvpShop = value; }
        }

        public int version_Collect
        {
            get { return m_version_Collect; }
            set { m_version_Collect = value; }
        }

        public int version_Gacha
        {
            get { return m_version_Gacha; }
            set { m_version_Gacha = value; }
        }

        public int version_LevelGroup
        {
            get { return m_version_LevelGroup; }
            set { m_version_LevelGroup = value; }
        }

    }


    public class GetOpenVersionMsg : WebMsg
    {
        public GetOpenVersionMsg() : base("player/getOpenVersion") { }

        public bool result;
        public string msg;
        public int freeshop;        //自由商店解禁等级
        public int pvpshop;         //PVP商店解禁等级
        public int collect;         //珍藏解禁等级
        public int gacha;           //转蛋解禁等级
        public int levelgroup;      //主线关卡解禁等级

        public override bool Read(CJsonValue value)
        {
            // Each key is read separately by name: result and msg come first, then the five levels
            // in the manager's field order.
            result = value.Get<bool>("result");
            msg = value.Get<string>("msg");
            freeshop = value.Get<int>("freeshop");
            pvpshop = value.Get<int>("pvpshop");
            collect = value.Get<int>("collect");
            gacha = value.Get<int>("gacha");
            levelgroup = value.Get<int>("levelgroup");
              
            return true;
        }

        public override bool UseJsonValue
        {
            get
            {
                // Returns true unconditionally for this message, alongside the Read override
                // above.
                return true;
            }
        }
    }
}
