/*
 * Shows VIP and gold prompts on a given panel, each a message box with the same title string. The
 * upgrade tip looks up the entry for the player's next VIP level: when it exists, an OK/cancel box
 * runs the optional callback on OK; when the table has none, a single-button notice appears. The
 * info and buy-gold tips always offer OK and cancel, and cancel only closes the box.
 */
namespace Window
{
	using Game;
	
	public class Vip
	{
		public static void ShowUpgrageVIPTip(UIPanel panel, System.Action callback = null)
		{
			// Looks up the entry one level above the player's current VIP level.
			VipEntry vipEntry = CommonData.Instance.VipTable[GameApp.Instance.SelfData.vipLevel + 1];
			if(vipEntry != null)
			{
				UIMessageBox.Show(panel, CommonData.Instance.TranslatedString(5000031)
	                                    , CommonData.Instance.TranslatedString(8503006)
	                                    , CommonData.Instance.TranslatedString(5000014)
	                                    , delegate
				{
	            	// The callback is optional; OK then just closes the box.
	            	if (callback != null)
	            	{
	                	callback();
	            	}
	        	}
	            , CommonData.Instance.TranslatedString(5000023)
	            , delegate { }
	        	);
			}
			else
			{
				// With no entry for the next level, only an OK button is shown and it does nothing
				// extra.
				UIMessageBox.Show(panel, CommonData.Instance.TranslatedString(5000031)
	                                    , MainUIGeneral.FormatString(8503004)
	                                    , CommonData.Instance.TranslatedString(5000014)
	                                    , delegate
				{
				}
	        	);
			}			
		}
		
		/// <summary>
		/// Shows the caller's own text as the message body.
		/// </summary>
		public static void ShowVipInfoTip(UIPanel panel, string info, System.Action callback = null)
		{
			UIMessageBox.Show(panel, CommonData.Instance.TranslatedString(5000031)
	                                    , info
	                                    , CommonData.Instance.TranslatedString(5000014)
	                                    , delegate
			{
				if(callback != null) {
					callback();
				}
			}
	            , CommonData.Instance.TranslatedString(5000023)
	            , delegate { }
	        );
		}

        /// <summary>
        /// Uses the same OK/cancel pattern with its own message and confirm texts.
        /// </summary>
        public static void ShowBuyGold(UIPanel panel, System.Action callback = null)
        {
            UIMessageBox.Show(panel, CommonData.Instance.TranslatedString(5000031)
                                        , CommonData.Instance.TranslatedString(5000624)
                                        , CommonData.Instance.TranslatedString(5001112)
                                        , delegate
            {
                if (callback != null)
                {
                    callback();
                }
            }
                , CommonData.Instance.TranslatedString(5000023)
                , delegate { }
            );
        }
	}
}
