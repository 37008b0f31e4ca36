using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Graphics
{
    /// <summary>
    /// One named rectangle of an atlas plus the settings it is drawn with.
    /// </summary>
    public class Sprite
    {
        public string AtlasId { get; }
        public string DataId { get; }

        /// <summary>
        /// Looked up in the atlas on every read; an unknown id throws KeyNotFoundException.
        /// </summary>
        public Rectangle SourceRect => SpriteManager.Instance.GetAtlas(AtlasId).GetSprite(DataId);

        public Rectangle DestinationRect { get; set; }
        public float Rotation { get; set; }
        public float RotationOffset { get; set; }
        public SpriteEffects SpriteEffects { get; set; }
        public Color DrawColor { get; set; } = Color.White;
        public float Layer { get; private set; }

        /// <summary>
        /// With OriginIsCenter the origin is Center, an anchor from 0 to 1 across the source
        /// rectangle: (0.5, 1) is the bottom centre. Otherwise it is the top-left corner.
        /// </summary>
        public bool OriginIsCenter { get; set; }
        public Vector2 Center { get; set; } = new Vector2(0.5f, 0.5f);

        public Vector2 Origin => OriginIsCenter
            ? Center * new Vector2(SourceRect.Width, SourceRect.Height)
            : Vector2.Zero;

        public Sprite(string atlasId, string dataId)
        {
            AtlasId = atlasId;
            DataId = dataId;
        }

        public void SetDrawLayer(float layer)
        {
            Layer = layer;
        }
    }
}
