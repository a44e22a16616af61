/*
 * Names the player/getStamina route and adds no fields or Serialize override.
 */
namespace Game
{
    public class GetStaminaMsg : WebMsg
    {
        public GetStaminaMsg() : base("player/getStamina")
        {

        }
    }
}
