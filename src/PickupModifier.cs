/*
 * Stat name and amount that Player.HandleItemPickup applies.
 */
namespace LD39
{
    public class PickupModifier
    {
        public string Stat { get; set; }
        public float Value { get; set; }
    }
}
