// Stands in for NGUI's UIFilledSprite (the older name): a sprite whose type is always Filled.
public class UIFilledSprite : UISprite
{
	public override Type type { get { return Type.Filled; } }
}
