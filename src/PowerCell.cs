/*
 * Pickup that raises the player's maximum energy by 5, showing "+5 MAX ENERGY" and playing
 * "pickup2" when collected.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using LD39.Graphics;

namespace LD39
{
    public class PowerCell : Item
    {
        /// <summary>
        /// Read once in the constructor; changing it later alters neither the modifier nor the
        /// message.
        /// </summary>
        public float MaxEnergy = 5.0f;
        private string _pickupSound = "pickup2";
        public PowerCell()
        {
            Sprite = new Sprite("items", "PowerCell")
            {
                OriginIsCenter = true,
                Center = new Vector2(0.5f, 1)
            };

            Modifier = new PickupModifier
            {
                Stat = "MaxEnergy",
                Value = MaxEnergy
            };

            FloatingTextMessage = $"+{MaxEnergy} MAX ENERGY";
            PickupSound = _pickupSound;
        }

    }
}
