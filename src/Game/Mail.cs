/*
 * Models one received mail and turns its stored title and content into display text. UpdateText
 * rewrites m_Sender, m_Title and m_Content in place. When the negated sender ID keys an entry in
 * CommonData.Instance.SystemMailTable, that entry supplies the sender, the title and a content
 * format chosen by attachment kind. Otherwise the JSON title and content are resolved through
 * translated string IDs and hex-decoded values. The Title and Content getters then pick the
 * current language out of the stored text, and timestamps of 0 mean unset.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GLib;

namespace Game
{
    public class Mail
    {
        /// <summary>
        /// 邮件Id
        /// <summary>
        public int m_MailID;
        /// <summary>
        /// 寄送时间 (unix micro timestamp, utc)
        /// <summary>
        public long m_SendTime;
        /// <summary>
        /// 阅读时间 (unix micro timestamp, utc) 0-为未读
        /// <summary>
        public long m_ReadTime;
        /// <summary>
        /// 附件
        /// <summary>
        public Attachment m_Attachment;
        /// <summary>
        /// 附件领取状态 （false-未领取， true-已领取）
        /// <summary>
        public bool m_AttachmentGot;
        /// <summary>
        /// 发送者
        /// </summary>
        public int m_SenderID;
        /// <summary>
        /// 发送者
        /// <summary>
        public string m_Sender = string.Empty;
        /// <summary>
        /// 接受者
        /// <summary>
        public string m_Receiver = string.Empty;
        /// <summary>
        /// 邮件标题
        /// <summary>
        public string m_Title = string.Empty;
        /// <summary>
        /// 邮件内容
        /// <summary>
        public string m_Content = string.Empty;

        public Mail()
        {
            // The attachment object is created up front so IsAttached and UpdateText can read
            // m_Attachment.m_Type without a null check; a mail with no attachment keeps m_Type at
            // 0.
            m_Attachment = new Attachment();
        }

        /// <summary>
        /// 邮件Id
        /// </summary>
        public int MailID
        {
            get { return m_MailID; }
            set { m_MailID = value; }
        }
        private bool Validate()
        {
            return MailID > 0;
        }
        /// <summary>
        /// 邮件发送者
        /// </summary>
        public string Sender
        {
            get
            {
                // An empty stored sender falls back to the Sender of the first entry in the system
                // mail table's enumeration. If that lookup throws, for example on an empty table,
                // the exception is swallowed and the empty name is returned.
                var name = m_Sender;
                if (string.IsNullOrEmpty(name))
                {
                    try
                    {
                        name = CommonData.Instance.SystemMailTable.Data.First().Value.Sender;
                    }
                    catch { }
                    
                }
                return name;
            }
            set { m_Sender = value; }
        }

        /// <summary>
        /// 邮件接受者
        /// </summary>
        public string Receiver
        {
            get { return m_Receiver; }
            set { m_Receiver = value; }
        }

        /// <summary>
        /// 邮件标题
        /// </summary>
        public string Title
        {
            get { return GetText(m_Title); }
            set { m_Title = value; }
        }

        /// <summary>
        /// 邮件内容
        /// </summary>
        public string Content
        {
            get { return GetText(m_Content); }
            set { m_Content = value; }
        }
        /// <summary>
        /// Parses the stored text as a CJsonValue and reads the field named after the current
        /// CommonData.lang, with the raw text itself passed as the default value of that lookup;
        /// the Title and Content getters both go through here on every read.
        /// </summary>
        private string GetText(string json)
        {
            return CJsonValue.Parse(json).Get<string>(CommonData.lang.ToString(), json);
        }

        /// <summary>
        /// Each value except the last replaces the next single "&lt;$t&gt;" marker, then Replace
        /// handles the rest. Example: "A&lt;$t&gt;B&lt;$t&gt;C&lt;$t&gt;" with [x, y] becomes
        /// "AxB&lt;$t&gt;C&lt;$t&gt;" after the loop and "AxByCy" after Replace. If the markers run
        /// out inside the loop, the partly filled text is returned at once. Callers pass only
        /// non-empty lists, since values[values.Count - 1] needs at least one value.
        /// </summary>
        private static string FillPlaceholders(string text, List<string> values)
        {
            for (int k = 0; k < values.Count - 1; k++)
            {
                int i = text.IndexOf("<$t>", StringComparison.Ordinal);
                if (i < 0)
                    return text;
                text = text.Substring(0, i) + values[k] + text.Substring(i + 4);
            }
            return text.Replace("<$t>", values[values.Count - 1]);
        }
        /// <summary>
        /// 已经读取
        /// </summary>
        public bool IsReaded
        {
            // A read time of 0 marks an unread mail; any positive timestamp counts as read.
            get { return m_ReadTime > 0; }
        }
        /// <summary>
        /// 发送时间
        /// </summary>
        public DateTime SendTime
        {
            // An unset send time of 0 reads as DateTime.Now rather than as the epoch; ReadTime
            // below follows the same rule.
            get { return m_SendTime > 0 ? GUtTime.TimeStampToLocalTime(m_SendTime) : DateTime.Now; }
        }
        /// <summary>
        /// 时间标题
        /// </summary>
        string TitleFormat
        {
            get { return CommonData.Instance.TranslatedString(0); }
        }
        /// <summary>
        /// 读取时间
        /// </summary>
        public DateTime ReadTime
        {
            get { return m_ReadTime > 0 ? GUtTime.TimeStampToLocalTime(m_ReadTime) : DateTime.Now; }
        }
        /// <summary>
        /// 是否有附件
        /// </summary>
        public bool IsAttached
        {
            get
            {
                // The attachment type is compared numerically, so an m_Type of 0 or below counts
                // as no attachment.
                return m_Attachment.m_Type > 0;
            }
        }

        /// <summary>
        /// 是否获取附件
        /// </summary>
        public bool AttachmentGot
        {
            get { return m_AttachmentGot; }
            set { m_AttachmentGot=value; }
        } 

        /// <summary>
        /// The result depends on the CommonData tables and translated strings, so those must be
        /// loaded before this runs. The branch is chosen by looking up the negated sender ID.
        /// </summary>
        public void UpdateText()
        {
            // Example: an m_SenderID of -3 looks up system mail entry 3, while a positive sender
            // ID of 3 looks up key -3.
            if (!CommonData.Instance.SystemMailTable.Data.ContainsKey(-m_SenderID))
            {
                var attachmentKind = (AttachmentKind)m_Attachment.m_Type;
                // Only the attachment kinds listed here get JSON text resolution; any other kind
                // leaves the title and content as received.
                switch (attachmentKind)
                {
                    case AttachmentKind.None:
                    case AttachmentKind.Card:
                    case AttachmentKind.FriendshipValue:
                    case AttachmentKind.SilverCoin:
                    case AttachmentKind.GoldCoin:
                    case AttachmentKind.GuildPoint:
                    case AttachmentKind.PVPPoint:
                    case AttachmentKind.ExpeditionPoint:
                    case AttachmentKind.Money:
                    case AttachmentKind.RealtimePoint:
                    case AttachmentKind.SilverEscortPoint:
                    case AttachmentKind.GoldEscortPoint:
                        // Both fields are parsed as JSONObject, and nothing changes unless the
                        // title object has at least one entry, in which case the content is
                        // resolved too. Each object's "uicontent" number, when present, is a
                        // translated string ID whose text replaces the whole field; otherwise the
                        // field keeps its text.
                        JSONObject aTitleJson = new JSONObject(m_Title, false);
                        JSONObject aContentJson = new JSONObject(m_Content, false);
                        if (aTitleJson.list.Count > 0)
                        {
                            m_Title = aTitleJson.GetField("uicontent") ? CommonData.Instance.TranslatedString((int)aTitleJson.GetField("uicontent").n) : m_Title;
                            m_Content = aContentJson.GetField("uicontent") ? CommonData.Instance.TranslatedString((int)aContentJson.GetField("uicontent").n) : m_Content;
                            List<string> aTitleList = new List<string>();
                            List<string> aContentList = new List<string>();
                            // value1 is read only when the object has more than one key, and
                            // value2 only when it has more than two, so a title of {uicontent,
                            // value1} yields one value. A field with an empty str is read as a
                            // numeric translated string ID; a non-empty str is passed through
                            // HexUTF8Decode.
                            if (aTitleJson.keys.Count > 1 && aTitleJson.GetField("value1"))
                            {
                                if (string.IsNullOrEmpty(aTitleJson.GetField("value1").str))
                                {
                                    string uiContent = CommonData.Instance.TranslatedString((int)aTitleJson.GetField("value1").n);
                                    aTitleList.Add(uiContent);
                                }
                                else
                                {
                                    string value = GLib.GUtJsSerializeRead.HexUTF8Decode(aTitleJson.GetField("value1").str);
                                    aTitleList.Add(value);
                                }
                            }
                            if (aTitleJson.keys.Count > 2 && aTitleJson.GetField("value2"))
                            {
                                if (string.IsNullOrEmpty(aTitleJson.GetField("value2").str))
                                {
                                    string uiContent = CommonData.Instance.TranslatedString((int)aTitleJson.GetField("value2").n);
                                    aTitleList.Add(uiContent);
                                }
                                else
                                {
                                    string value = GLib.GUtJsSerializeRead.HexUTF8Decode(aTitleJson.GetField("value2").str);
                                    aTitleList.Add(value);
                                }
                            }
                            // The content object follows the same key-count and value rules as the
                            // title, building its own list.
                            if (aContentJson.keys.Count > 1 && aContentJson.GetField("value1"))
                            {
                                if (string.IsNullOrEmpty(aContentJson.GetField("value1").str))
                                {
                                    string uiContent = CommonData.Instance.TranslatedString((int)aContentJson.GetField("value1").n);
                                    aContentList.Add(uiContent);
                                }
                                else
                                {
                                    string value = GLib.GUtJsSerializeRead.HexUTF8Decode(aContentJson.GetField("value1").str);
                                    aContentList.Add(value);
                                }
                            }
                            if (aContentJson.keys.Count > 2 && aContentJson.GetField("value2"))
                            {
                                if (string.IsNullOrEmpty(aContentJson.GetField("value2").str))
                                {
                                    string uiContent = CommonData.Instance.TranslatedString((int)aContentJson.GetField("value2").n);
                                    aContentList.Add(uiContent);
                                }
                                else
                                {
                                    string value = GLib.GUtJsSerializeRead.HexUTF8Decode(aContentJson.GetField("value2").str);
                                    aContentList.Add(value);
                                }
                            }
                            // Collected values fill "<$t>" in order; the last value fills every
                            // remaining "<$t>".
                            if (aTitleList.Count > 0)
                            {
                                m_Title = FillPlaceholders(m_Title, aTitleList);
                            }
                            if (aContentList.Count > 0)
                            {
                                m_Content = FillPlaceholders(m_Content, aContentList);
                            }
                        }
                        break;
                }
            }
            else
            {
                // Fields from the system mail entry replace the sender and title only where they
                // are non-empty, so blank columns keep what the mail carried.
                SystemMailInfo aInfo = CommonData.Instance.SystemMailTable.Data[-m_SenderID];
                m_Sender = string.IsNullOrEmpty(aInfo.Sender) ? m_Sender : aInfo.Sender;
                m_Title = string.IsNullOrEmpty(aInfo.Title) ? m_Title : aInfo.Title;
                var attachmentKind = (AttachmentKind)m_Attachment.m_Type;
                // The content format is picked by attachment kind through
                // SystemMailInfo.ContentFormat. None yields an empty format, and so does a null or
                // empty column; both leave m_Content unchanged.
                string aFormat = aInfo.ContentFormat(attachmentKind);
                if (!string.IsNullOrEmpty(aFormat))
                {
                    aFormat = MainUIGeneral.FormatString(aFormat);
                    // For Card attachments, {0} is the card name (or the numeric ID when
                    // FindCardInfo returns null) and {1} is the amount. The currency-like kinds
                    // fill {0} with the amount alone. Kinds not listed here, such as
                    // RealtimePoint, keep the received content even when a format exists.
                    switch (attachmentKind)
                    {
                        case AttachmentKind.Card:
                            CardInfo aCard = CommonData.Instance.FindCardInfo(m_Attachment.m_ID);
                            string aCardName = aCard != null ? aCard.Name : m_Attachment.m_ID.ToString();
                            m_Content = string.Format(aFormat, aCardName, m_Attachment.m_Amount);
                            break;
                        case AttachmentKind.FriendshipValue:
                        case AttachmentKind.SilverCoin:
                        case AttachmentKind.GoldCoin:
                        case AttachmentKind.GuildPoint:
                        case AttachmentKind.PVPPoint:
                        case AttachmentKind.ExpeditionPoint:
                        case AttachmentKind.Money:
                        case AttachmentKind.SilverEscortPoint:
                        case AttachmentKind.GoldEscortPoint:
                            m_Content = string.Format(aFormat, m_Attachment.m_Amount);
                            break;
                    }
                }      
            }       
        }

        /// <summary>
        /// 邮件附件
        /// </summary>
        public class Attachment
        {
            /// <summary>
            /// m_Type is cast to AttachmentKind in UpdateText. For Card attachments m_ID is looked
            /// up as a card ID, and m_Amount is the count placed into the formatted content.
            /// </summary>
            public int m_Type;
            public int m_ID;
            public int m_Amount;
        }
    }
}
