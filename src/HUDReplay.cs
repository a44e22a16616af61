/*
 * Holds public references to the replay HUD's camera-mode, pause and speed widgets, with no
 * behaviour of its own.
 */
using UnityEngine;

public class HUDReplay : MonoBehaviour
{
	public UISprite CameraModeSprite;
	public UILabel  CameraModeLabel;
	public UIButton CameraModeButton;
    public UISprite PauseSprite;
    public UIButton PauseButton;
    public UILabel  SpeedLabel;
    public UIButton SpeedButton;
}
