/*
 * Defines the mail web messages; each pairs an endpoint with a Serialize that writes request
 * fields in WriteMode and reads response fields otherwise. The inbox message builds Mail objects
 * from a "maillist" array and decodes the hex-encoded UTF-8 text fields. The attachment messages
 * turn JSON card entries into Card objects through MsgHelper.SerializeCard. The read, delete and
 * send messages carry mail ids or text, and several of them reset fields to defaults before
 * reading a response.
 */
using UnityEngine;
using System;
using GLib;
using MiniJSON;
using System.Collections.Generic;

namespace Game
{
    //get mail inbox
    public class GetPersonalInboxMsg : WebMsg
    {
        public List<Mail> m_List;

        public GetPersonalInboxMsg()
            : base("mail/inbox", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
            }
            else
            {
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("maillist", ref k);
                // The capacity comes from the array length, and one reader is reused for every
                // element by pointing its JsonData at each mail in turn.
                m_List = new List<Mail>(k.list.Count);
                GUtJsSerializeRead temp = new GUtJsSerializeRead();
                foreach (JSONObject jsonMail in k.list)
                {
                    temp.JsonData = jsonMail;
                    Mail mail = new Mail();
                    string tempstr = string.Empty;
                    temp.Serialize("index", ref mail.m_MailID);
                    temp.Serialize("senderid", ref mail.m_SenderID);
                    // All four text fields share tempstr; each one is read and then decoded with
                    // HexUTF8Decode before the next key overwrites it.
                    temp.Serialize("sender", ref tempstr);
                    mail.m_Sender = GLib.GUtJsSerializeRead.HexUTF8Decode(tempstr);
                    temp.Serialize("receiver", ref tempstr);
                    mail.m_Receiver = GLib.GUtJsSerializeRead.HexUTF8Decode(tempstr);
                    temp.Serialize("title", ref tempstr);
                    mail.m_Title = GLib.GUtJsSerializeRead.HexUTF8Decode(tempstr);
                    temp.Serialize("context", ref tempstr);
                    mail.m_Content = GLib.GUtJsSerializeRead.HexUTF8Decode(tempstr);
                    temp.Serialize("timeSend", ref mail.m_SendTime);
                    temp.Serialize("timeRead", ref mail.m_ReadTime);
                    temp.Serialize("isattachmentgot", ref mail.m_AttachmentGot);
                    // The attachment type, id and amount are read straight into the mail's
                    // m_Attachment member.
                    temp.Serialize("attachmenttype", ref mail.m_Attachment.m_Type);
                    temp.Serialize("attachmentid", ref mail.m_Attachment.m_ID);
                    temp.Serialize("attachment", ref mail.m_Attachment.m_Amount);
                    // No later key is read into tempstr, so it still holds the raw context text
                    // and m_Content gets the same decoded value again.
                    mail.m_Content = GLib.GUtJsSerializeRead.HexUTF8Decode(tempstr);
                    m_List.Add(mail);
                }
            }
            return true;
        }
    }

    //read mail msg
    public class ReadMailMsg : WebMsg
    {
        public int m_MailID;
        public long m_Time;

        public ReadMailMsg()
            : base("mail/read", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("index", ref m_MailID);
            }
            else
            {
                // Both values are zeroed before reading, so they start from 0 for this response.
                m_MailID = 0;
                serializer.Serialize("index", ref m_MailID);
                m_Time = 0;
                serializer.Serialize("time", ref m_Time);
            }
            return true;
        }
    }

    //to get attachment
    public class GetAttachmentMsg : WebMsg
    {
        public int m_MailID;
        public List<Card> cards;
        public AttachmentResult m_Result = AttachmentResult.OtherFault;
		public string giftPackItemsJson;
        public long m_Time;

        public GetAttachmentMsg()
            : base("mail/attachment", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("index", ref m_MailID);
            }
            else
            {
                m_MailID = 0;
                serializer.Serialize("index", ref m_MailID);
                // ReadEnum is given OtherFault as its fallback, which is the same as the field's
                // initial value.
                m_Result = MsgHelper.ReadEnum<AttachmentResult>(serializer, "result", AttachmentResult.OtherFault);
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("card", ref k);
                // Null results from SerializeCard are skipped, so cards can be shorter than the
                // JSON array.
                cards = new List<Card>(k.list.Count);
                GUtJsSerializeRead temp = new GUtJsSerializeRead();
                foreach (JSONObject jsonCard in k.list)
                {
                    temp.JsonData = jsonCard;
                    Card c = MsgHelper.SerializeCard(temp);
                    if(c != null)
                        cards.Add(c);
                }

                JSONObject giftItems = JSONObject.obj;
                // giftPackItemsJson is set only when giftPack is read successfully; otherwise it
                // keeps its earlier value, which is null on a fresh instance.
                if (serializer.Serialize("giftPack", ref giftItems))
                {
                    this.giftPackItemsJson = giftItems.ToString();
                }
                serializer.Serialize("readtime", ref m_Time);
            }
            return true;
        }
    }

    //to delte mail
    public class DeleteMailMsg : WebMsg
    {
        public List<int> m_MailIDList = new List<int>();
        public bool m_Result;

        public DeleteMailMsg()
            : base("mail/delete", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                // All ids go out as one JSON array under "index"; an empty list sends an empty
                // array.
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                for (int i = 0; i < m_MailIDList.Count; ++i)
                {
                    k.AddField(m_MailIDList[i]);
                }
                serializer.Serialize("index", ref k);
            }
            else
            {
                JSONObject k = new JSONObject(JSONObject.Type.ARRAY);
                serializer.Serialize("index", ref k);
                // The ids in the response are appended to m_MailIDList without clearing it first,
                // and each number is truncated to int.
                foreach(JSONObject jsonID in k.list)
                {
                    m_MailIDList.Add((int)jsonID.n);
                }
                // m_Result stays false unless the response supplies result.
                m_Result = false;
                serializer.Serialize("result", ref m_Result);
            }
            return true;
        }
    }

     //发邮件
    public class SendMailMsg : WebMsg
    {
        public int m_ReceiverID;
        public string m_ReceiverName = string.Empty;
        public string m_Content = string.Empty;

        public SendMailMsg()
            : base("mail/sendMail", null) { }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            // Only the request side is filled; nothing is read from the response.
            if (serializer.WriteMode)
            {
                serializer.Serialize("receiverID", ref m_ReceiverID);
                serializer.Serialize("receiverName", ref m_ReceiverName);
                serializer.Serialize("content", ref m_Content);
            }
            else
            {
            }
            return true;
        }
    }

    //to get all attachments
    public class GetAllAttachmentMsg : WebMsg
    {
        /// <summary>
        /// The mail index here is a string, unlike the int ids used by the single-mail messages.
        /// </summary>
        public string m_MailIndex = string.Empty;
        public bool m_endl = false;
        public List<Card> m_lCard = new List<Card>();
        public Card m_Card;
        public AttachmentResult m_Result = AttachmentResult.OtherFault;
        public GetAllAttachmentMsg()
            : base("mail/getallattach", null) { }
        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {
                serializer.Serialize("index", ref m_MailIndex);
            }
            else
            {
                serializer.Serialize("index", ref m_MailIndex);
                m_Result = MsgHelper.ReadEnum<AttachmentResult>(serializer, "result", AttachmentResult.OtherFault);
                JSONObject k = new JSONObject();
                serializer.Serialize("endl", ref m_endl);
                // A response carries at most one card. It is appended to m_lCard, so a reused
                // instance collects cards across responses, while m_Card holds only the latest
                // one.
                if (serializer.Serialize("card", ref k) == true)
                {
                    GUtJsSerializeRead temp = new GUtJsSerializeRead(k);
                    m_Card = MsgHelper.SerializeCard(temp);
                    m_lCard.Add(m_Card);
                }
            }
            return true;
        }
    }
}
