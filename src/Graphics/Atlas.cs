/*
 * Loads a sprite-sheet description from an XML file and maps each sprite id to its source
 * rectangle within one shared texture. The constructor only reads the file into an XmlDocument and
 * parses nothing, so LoadAtlasData must run before GetSprite can find an id.
 * SpriteManager.AddAtlas runs the two steps in that order.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace LD39.Graphics
{
    public class Atlas : IDisposable
    {
        protected string DataFilePath;

        /// <summary>
        /// Filled only by LoadAtlasData, keyed by the text of each sprite's id element.
        /// </summary>
        private readonly Dictionary<string, Rectangle> _spriteRectangles;
        protected XmlDocument AtlasData { get; set; }

        public string AtlasName { get; set; }

        public Texture2D TextureAtlas { get; protected set; }

        /// <summary>
        /// Instantiates the Atlas object and loads the xml data file for the sprite rects from the disk.
        /// </summary>        
        public Atlas(string name, Texture2D textureAtlas, string dataFilePath)
        {
            this.AtlasName = name;
            this._spriteRectangles = new Dictionary<string, Rectangle>();
            this.AtlasData = new XmlDocument();
            // With no resolver, loading does not fetch external DTDs or entities that the XML
            // references.
            this.AtlasData.XmlResolver = null;
            this.DataFilePath = dataFilePath;
            this.TextureAtlas = textureAtlas;
            // Load throws if the file is missing or is not well-formed XML, so a bad path fails at
            // construction.
            this.AtlasData.Load(this.DataFilePath);
        }

        /// <summary>
        /// Parses out the sprite rects in the Atlas XML data. 
        /// </summary>
        public virtual void LoadAtlasData()
        {
            // Expects a root spriteatlas element whose sprite children each hold id, x, y, width
            // and height elements.
            var rectNodes = AtlasData.SelectNodes("spriteatlas/sprite");

            if(rectNodes == null)
            {
                throw new NullReferenceException("Atlas Data file must contain node data!");
            }

            foreach(XmlNode node in rectNodes)
            {
                var id = "";
                var x = 0;
                var y = 0;
                var w = 0;
                var h = 0;

                // The checks nest in the order id, x, y, width, height, so a sprite that lacks any
                // one of them is skipped without error. Convert.ToInt32 throws FormatException on
                // non-numeric text.
                var idNode = node.SelectSingleNode("id");

                if (idNode != null)
                {
                    id = idNode.InnerText;

                    XmlNode xNode = node.SelectSingleNode("x");

                    if (xNode != null)
                    {
                        x = Convert.ToInt32(xNode.InnerText);

                        XmlNode yNode = node.SelectSingleNode("y");

                        if (yNode != null)
                        {
                            y = Convert.ToInt32(yNode.InnerText);

                            XmlNode wNode = node.SelectSingleNode("width");

                            if (wNode != null)
                            {
                                w = Convert.ToInt32(wNode.InnerText);

                                XmlNode hNode = node.SelectSingleNode("height");

                                if (hNode != null)
                                {
                                    h = Convert.ToInt32(hNode.InnerText);

                                    var rect = new Rectangle(x, y, w, h);
                                    // Dictionary.Add throws ArgumentException on a repeated id, so
                                    // ids must be unique in the file. Calling LoadAtlasData twice
                                    // on the same instance fails the same way.
                                    _spriteRectangles.Add(id, rect);
                                }
                            }
                        }
                    }
                }
            }
        }

        public Rectangle GetSprite(string spriteId)
        {
            // Throws KeyNotFoundException for an unknown id.
            return _spriteRectangles[spriteId];
        }

        public void Dispose()
        {
            // Drops references only; the rectangle dictionary is kept.
            TextureAtlas = null;
            AtlasData = null;
            DataFilePath = "";
        }
    }
}
