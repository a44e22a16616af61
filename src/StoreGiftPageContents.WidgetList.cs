/// <summary>
/// Indexes of this page's widgets in its WidgetCollector. The refill labels follow refillLable0
/// one after another.
/// </summary>
public partial class StoreGiftPageContents
{
	public enum WidgetList
	{
		button_store,
		button_receive,
		button_receive_label,
		button_receive_bg,
		button_return,
		button_return_label,
		countdown,
		eventTime,
		lable1,
		lable2,
		point_flag,
		refillBar,
		refillLable0,
	}
}
