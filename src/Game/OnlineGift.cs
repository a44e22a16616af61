/*
 * Reads online gift rows into a list of OnlineGift objects, each wrapping one Attachment reached
 * through the static import of Game.Mail. OnlineGiftTable's _MakeEntry ignores the key and appends
 * a new OnlineGift per call, so Data keeps every row in call order, duplicates included. Serialize
 * then decides from the row whether the Attachment gets a type, id and amount.
 */
using System.Collections.Generic;
using static Game.Mail;

namespace Game
{
    public class OnlineGift : GUtEntry
    {
        private int m_Day;
        public int Day
        {
            get { return m_Day; }
            set { m_Day = value; }
        }
        private int m_VipDoubleLevel;
        public int VipDoubleLevel
        {
            get { return m_VipDoubleLevel; }
            set { m_VipDoubleLevel = value; }
        }

        private Attachment m_GiftInfo;
        public Attachment GiftInfo
        {
            get { return m_GiftInfo; }
            set { m_GiftInfo = value; }
        }

        public OnlineGift()
        {
            this.m_GiftInfo = new Attachment();
        }

        public override void Serialize(string[] row)
        {
            // The index starts at 0 and is pre-incremented, so column 0 is skipped and columns 1
            // to 4 hold kind, card id, amount and VIP level. Day is not read from the row.
            int columnIndex = 0;

            AttachmentKind reqType      = (AttachmentKind)_ToInt32(row , ++columnIndex , 0);

            int cardId                  = _ToInt32(row , ++columnIndex , 0);
            int amount                  = _ToInt32(row , ++columnIndex , 0);
            int vipLevel                = _ToInt32(row , ++columnIndex , 0);

            switch (reqType)
            {
                case AttachmentKind.Card:
                    // A card gift needs both a positive card id and a positive amount; otherwise
                    // the Attachment and VipDoubleLevel keep their defaults.
                    if (cardId > 0 && amount > 0)
                    {
                        this.m_GiftInfo.m_Type = (int)reqType;
                        this.m_GiftInfo.m_ID = cardId;
                        this.m_GiftInfo.m_Amount = amount;

                        this.VipDoubleLevel = vipLevel;
                    }
                    break;
                case AttachmentKind.FriendshipValue:
                case AttachmentKind.SilverCoin:
                case AttachmentKind.GoldCoin:
                    // These three kinds need only a positive amount and leave m_ID as constructed.
                    // Any kind not listed falls through with nothing set.
                    if (amount > 0)
                    {
                        this.m_GiftInfo.m_Type = (int)reqType;
                        this.m_GiftInfo.m_Amount = amount;

                        this.VipDoubleLevel = vipLevel;
                    }
                    break;
            }
        }
    }

    public class OnlineGiftTable : GUtTable
    {
        private List<OnlineGift> m_Data = new List<OnlineGift>();
        
        public List<OnlineGift> Data 
        {
            get { return m_Data; }
        }

        public OnlineGiftTable(string fn)
            : base(fn)
        { }

        protected override GUtEntry _MakeEntry(int iKey)
        {
            OnlineGift info = new OnlineGift();
            this.m_Data.Add(info);
            return info;
        }
    }
}
