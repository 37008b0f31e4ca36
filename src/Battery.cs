/*
 * A pickup worth 10 energy that shows a floating message and plays the pickup2 sound when
 * collected.
 */
using LD39.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39
{
    public class Battery : Item
    {
        public float Energy = 10;
        private string _pickupSound = "pickup2";

        public Battery()
        {
            Sprite = new Sprite("items", "Battery");
            Sprite.OriginIsCenter = true;
            Sprite.Center = new Vector2(0.5f, 1f);



            // Modifier and message copy Energy here, so setting Energy in an object initializer
            // afterwards changes neither of them.
            Modifier = new PickupModifier
            {
                Stat = "Energy",
                Value = Energy
            };
            FloatingTextMessage = $"+{Energy} ENERGY";
            PickupSound = _pickupSound;
        }

        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
        }

        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);
        }
    }
}
