
namespace Game
{
    /// <summary>
    /// Card slot limits shared by the card screens.
    /// </summary>
    public struct Common
    {
        public const int MaxCardGroupMemberNum = 7;
        public const int MaxGeneralCardNum = 3; // 一般卡格
        public const int MaxEquipmentCardNum = 4; // 裝備卡格
        public const int MaxEquipmentCardNumNew = 3; // 裝備卡格
        public const int MaxFeedCardNum = 6;	// 最多素材卡格
        public const int MaxSaleCardNum = 10;	// 最多賣出卡格數
        public const int MaxCardMaterialNum = 6;	// 最多素材卡格
        public const int MaxUpdateCardPropertyNum = 25; // 卡片更新屬性最大量
        public const int MaxCrossPvpCardNum = 6;	// 跨服Pvp出戰卡格
        /// <summary>
        /// Weapon types (CardInfo.WeaponType) the card screens set apart.
        /// </summary>
        public static class CombatWeaponType
        {
            public const int Animal = 22;   // kept out of the team's equipment list
        }
        /// <summary>
        /// This is not a constant. It follows the player's current card groups, so it only holds
        /// once player data is loaded.
        /// </summary>
        public static int MaxCardGroupNum
        {
            get
            {
                return GameApp.Instance.SelfData.CardGroupList.Count;
            }
        }
    }
}
