/*
 * Asks card/newbieGachaRecord with no parameters and reads the record and record_10 flags from the
 * reply.
 */
namespace Game
{
    public class NewbieGachaRecord : WebMsg
    {

        public bool m_HasData;
        public bool m_HasData_10;
        
        public NewbieGachaRecord() : base("card/newbieGachaRecord") 
        {
            
        }

        public override bool Serialize(GLib.GUtJsSerializer serializer)
        {
            if (serializer.WriteMode)
            {

            }
            else
            {
                // Only m_HasData is reset before reading, so m_HasData_10 keeps its earlier value
                // until it is read.
                m_HasData = false;
                serializer.Serialize("record", ref m_HasData);
                serializer.Serialize("record_10", ref m_HasData_10);
            }
            return true;
        }
    }
}
