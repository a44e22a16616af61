/// <summary>
/// Carries the pad button that sent a rapid-fire or click action.
/// </summary>
public class ParamPapidFire
{
	public HUDPadRapidFire _Sender;
	
	public ParamPapidFire( HUDPadRapidFire sender )
	{
			_Sender = sender;
	}
}
