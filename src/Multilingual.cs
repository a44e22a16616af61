/// <summary>
/// String table ids named by the card selector. Ids that other pages also use keep their numbers;
/// the rest sit in their own block (5099001 and up) of the string table.
/// </summary>
public class Multilingual
{
    /// <summary>
    /// These are const ints, so their values are compiled into every caller; changing one needs the
    /// callers rebuilt too.
    /// </summary>
    public static class StringTag
    {
        public const int UI_GENERAL_BUTTON_BACK = 5000011;
        public const int UI_GENERAL_BUTTON_ENTER = 5000014;
        /// <summary>
        /// Shares 5000014 with UI_GENERAL_BUTTON_ENTER, so both tags show the same string.
        /// </summary>
        public const int UI_GENERAL_AGREE = 5000014;
        public const int UI_GENERAL_BUTTON_CANCEL = 5000023;
        public const int UI_TIP_TITLE = 5000031;
        public const int UI_SORT_LV = 5000178;
        public const int UI_SORT_RANK = 5000961;
        /// <summary>
        /// The card-selector block runs without gaps from 5099001 to 5099022; the next free id in
        /// it is 5099023.
        /// </summary>
        public const int UI_GENERAL_SELECT_CARD = 5099001;
        public const int UI_GENERAL_BUTTON_RESET = 5099002;
        public const int UI_GENERAL_BUTTON_SALE = 5099003;
        public const int UI_GENERAL_BUTTON_SORT = 5099004;
        public const int UI_GENERAL_SORT_FILTER = 5099005;
        public const int UI_GENERAL_MARTIAL_HALL = 5099006;
        public const int UI_SORT_NAME = 5099007;
        public const int UI_SORT_QUALITY = 5099008;
        public const int UI_ATTR_ATTACK = 5099009;
        public const int UI_ATTR_INTEL = 5099010;
        public const int UI_ATTR_HP = 5099011;
        public const int UI_CARD_TRAINING = 5099012;
        public const int UI_CARD_EQUIP = 5099013;
        public const int UI_CARD_EVOLVE = 5099014;
        public const int UI_CARD_FRAGMENT = 5099015;
        public const int UI_INFO_TEAM_EXPIRED_CARD_DELETED = 5099016;
        public const int UI_InfoCardAbandon = 5099017;
        /// <summary>
        /// The four team-attribute ids are consecutive, so attribute n maps to 5099017 + n; for
        /// example, attribute 3 gives 5099020.
        /// </summary>
        public const int UI_TEAM_ADD_ATTR_1 = 5099018;
        public const int UI_TEAM_ADD_ATTR_2 = 5099019;
        public const int UI_TEAM_ADD_ATTR_3 = 5099020;
        public const int UI_TEAM_ADD_ATTR_4 = 5099021;
        public const int UI_TEAM_EQUIP_NUM = 5099022;
    }
}
