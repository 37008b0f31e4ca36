/*
 * Holds every loaded atlas by name and exposes the most recently constructed manager through the
 * static Instance, which the sprites and UI controls use to reach textures and rectangles.
 * AddAtlas loads the texture through the ContentManager, builds the Atlas, parses its XML and only
 * then stores it.
 */
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Graphics
{
    public class SpriteManager
    {
        public static SpriteManager Instance { get; private set; }

        public readonly Dictionary<string, Atlas> AtlasDictionary;

        private readonly ContentManager _content;

        public SpriteManager(ContentManager contentManager)
        {
            Instance = this;
            AtlasDictionary = new Dictionary<string, Atlas>();
            _content = contentManager;
        }

        public void AddAtlas(string name, string texturePath, string dataPath)
        {
            if (dataPath == "")
                throw new System.ArgumentException("Invalid data path");

            // dataPath is a plain file-system path checked here, while texturePath is a content
            // asset name resolved by the ContentManager.
            if (!File.Exists(dataPath))
                throw new FileNotFoundException("Unable to find data file at " + dataPath);

            Texture2D tex = _content.Load<Texture2D>(texturePath);

            if (tex == null)
            {
                throw new ContentLoadException("Failed to load atlas texture file." + texturePath);
            }

            var newAtlas = new Atlas(name, tex, dataPath);
            newAtlas.LoadAtlasData();

            // A repeated name throws ArgumentException here, after the texture is already loaded
            // and the XML parsed.
            AtlasDictionary.Add(name, newAtlas);
        }

        public Atlas GetAtlas(string atlasName)
        {
            return AtlasDictionary[atlasName];
        }
    }
}
