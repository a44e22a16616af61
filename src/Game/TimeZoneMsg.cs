/*
 * Requests the server's time zone. When reading, it fills the zone name and UTC offset from the
 * reply's "zoneName" and "utfOffset" keys; in write mode it adds nothing.
 */
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using GLib;

namespace Game
{
    public class TimeZoneMsg : WebMsg
    {
        public int m_UTC_Offset;
        public string m_ZoneName = string.Empty;

        public TimeZoneMsg(): base("activity/timeZone", null){ }

        public override bool Serialize(GUtJsSerializer serializer)
        {
            if (serializer.WriteMode){
            }
            else{
                // The fields are reset first, so values from an earlier reply do not remain if the
                // serializer leaves a field unset.
                m_ZoneName = string.Empty;
                m_UTC_Offset = 0;
                serializer.Serialize("zoneName", ref m_ZoneName);
                serializer.Serialize("utfOffset", ref m_UTC_Offset);
            }

            return true;
        }
    }
}
