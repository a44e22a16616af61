/// <summary>
/// Plain data for a message box: title, body text and its pivot, checkbox prompt and warning, and
/// button captions, all defaulting to empty strings and a top pivot.
/// </summary>
public class UIMessageBoxInfo
{
    public string title = string.Empty;//标题
    public string infomation = string.Empty; //内容
    public UIWidget.Pivot infoPivot = UIWidget.Pivot.Top; //信息内容居位，默认顶对齐
    public string chechInfo = string.Empty;  //checkbox提示文字
    public string warningInfo = string.Empty; //选中checkbox时警示信息
    public string okString = string.Empty; //ok按钮文字
    public string cancelBtnstring = string.Empty; //取消按钮上的文字
    public string QandAString = string.Empty; //问号按钮显示的文字
}
