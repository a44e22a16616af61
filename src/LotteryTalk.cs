/// <summary>
/// Talk of the roulette shop's girl: shop talk kind times 1000 plus the event.
/// </summary>
public enum LotteryTalk
{
    Start = 9001,
    Mouse = 9002,
    Complete = 9003,
    Leave = 9004,
    ForceLeave = 9005,
}
