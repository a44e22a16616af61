/// <summary>
/// Indexes of the dialog box's widgets in its WidgetCollector.
/// </summary>
public partial class StoreGiftPageContentsDialogBox
{
	public enum WidgetList
	{
		dialogBoxTitle,
		dialogBoxMessage,
		dialogBoxButtonTitle,
		Contents,
		btnOK,
	}
}
