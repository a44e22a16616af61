// Stands in for NGUI's UISlicedSprite (the older name): a sprite whose type is always Sliced.
public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}
