// Stands in for NGUI's UISlider: a progress bar the player drags; sliderValue is the older name of its value.
public class UISlider : UIProgressBar
{
	public float sliderValue
	{
		get { return value; }
		set { this.value = value; }
	}
}
