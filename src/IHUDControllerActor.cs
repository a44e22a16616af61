/// <summary>
/// Receiver of the seven HUD pad buttons while a story or tutorial state has the pad.
/// </summary>
public interface IHUDControllerActor
{
    void OnHCButton1();
    void OnHCButton2();
    void OnHCButton3();
    void OnHCButton4();
    void OnHCButton5();
    void OnHCButton6();
    void OnHCButton7();
}
