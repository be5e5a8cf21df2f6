// Stands in for Cocos2D-XNA (sprites, textures, frames, animations, 9-slice sprites, progress timers, render textures,
// content manager). No art is loaded or drawn: a sprite keeps its file name and a fixed placeholder size.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Cocos2D
{
    internal static class CCPlaceholder
    {
        /// <summary>The size given to every image, since none is loaded. Wider than high, as the bars and frames that the
        /// games scale to a width and stack are: with square images their lists would be left no height.</summary>
        public static readonly CCSize ImageSize = new CCSize(64, 16);
    }

    public class CCTexture2D
    {
        internal string FileName;

        public CCTexture2D()
        {
        }

        /// <summary>Keeps the file name; no image is read.</summary>
        public bool InitWithFile(string file)
        {
            FileName = file;
            return true;
        }

        /// <summary>Always null: no art is loaded.</summary>
        public Texture2D XNATexture
        {
            get { return null; }
        }
    }

    public class CCTextureCache
    {
        private static CCTextureCache sharedTextureCache;
        private readonly Dictionary<string, CCTexture2D> textures = new Dictionary<string, CCTexture2D>();

        public static CCTextureCache SharedTextureCache
        {
            get { return sharedTextureCache ?? (sharedTextureCache = new CCTextureCache()); }
        }

        public CCTexture2D AddImage(string fileimage)
        {
            CCTexture2D texture;
            if (!textures.TryGetValue(fileimage, out texture))
            {
                texture = new CCTexture2D();
                texture.InitWithFile(fileimage);
                textures[fileimage] = texture;
            }
            return texture;
        }

        public void RemoveUnusedTextures()
        {
            textures.Clear();
        }
    }

    public class CCSpriteFrame
    {
        internal CCTexture2D Texture;
        internal CCRect Rect;

        public CCSpriteFrame(CCTexture2D pobTexture, CCRect rect)
        {
            Texture = pobTexture;
            Rect = rect;
        }
    }

    public class CCSpriteFrameCache
    {
        private static CCSpriteFrameCache sharedSpriteFrameCache;

        public static CCSpriteFrameCache SharedSpriteFrameCache
        {
            get { return sharedSpriteFrameCache ?? (sharedSpriteFrameCache = new CCSpriteFrameCache()); }
        }

        public bool AllowFrameOverrite { get; set; }

        /// <summary>The sheet's frames are not read.</summary>
        public void AddSpriteFramesWithFile(string pszPlist)
        {
        }
    }

    public class CCAnimation
    {
        internal readonly List<CCSpriteFrame> Frames;
        internal readonly float DelayPerUnit;

        public CCAnimation(List<CCSpriteFrame> frames, float delay)
        {
            Frames = frames ?? new List<CCSpriteFrame>();
            DelayPerUnit = delay;
        }
    }

    public class CCSprite : CCNodeRGBA
    {

        public CCSprite()
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);
        }

        public CCSprite(string fileName) : this()
        {
            InitWithFile(fileName);
        }

        public CCSprite(CCSpriteFrame pSpriteFrame) : this()
        {
            SetDisplayFrame(pSpriteFrame);
        }

        public CCTexture2D Texture { get; private set; }

        /// <summary>The image file the sprite shows.</summary>
        public string TextureFile { get; private set; }

        public CCRect TextureRect { get; private set; }

        public virtual bool InitWithFile(string fileName)
        {
            TextureFile = fileName;
            Texture = CCTextureCache.SharedTextureCache.AddImage(fileName);
            // Every file gets the same fixed placeholder rectangle, so every sprite has the same
            // content size; Cocos2D-XNA takes the rectangle from the loaded texture's size.
            SetTextureRect(new CCRect(0, 0, CCPlaceholder.ImageSize.Width, CCPlaceholder.ImageSize.Height));
            return true;
        }

        public void SetTextureRect(CCRect rect)
        {
            TextureRect = rect;
            ContentSize = rect.Size;
        }

        internal void SetDisplayFrame(CCSpriteFrame frame)
        {
            Texture = frame.Texture;
            if (frame.Texture != null)
            {
                TextureFile = frame.Texture.FileName;
            }
            SetTextureRect(frame.Rect);
        }
    }

    public class CCScale9Sprite : CCNodeRGBA
    {
        protected CCScale9Sprite(string fileName)
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            // The file name is ignored and the size is the fixed placeholder, whereas Cocos2D-XNA
            // loads the image and sizes the sprite from it.
            ContentSize = CCPlaceholder.ImageSize;
            CapInsets = new CCRect(0, 0, ContentSize.Width, ContentSize.Height);
        }

        public CCRect CapInsets { get; set; }
    }

    public class CCScale9SpriteFile : CCScale9Sprite
    {
        public CCScale9SpriteFile(string file) : base(file)
        {
        }
    }

    public class CCScale9SpriteFrame : CCScale9Sprite
    {
        public CCScale9SpriteFrame(string alias) : base(alias)
        {
        }
    }

    public class CCProgressTimer : CCNodeRGBA
    {
        public CCProgressTimer(CCSprite sp)
        {
            AnchorPoint = new CCPoint(0.5f, 0.5f);
            ContentSize = sp != null ? sp.ContentSize : new CCSize();
        }

        public CCProgressTimerType Type { get; set; }

        /// <summary>0..100.</summary>
        public float Percentage { get; set; }

        public CCPoint BarChangeRate { get; set; }

        public CCPoint Midpoint { get; set; }
    }

    /// <summary>An off-screen image of the given size. Nothing is drawn into it: it keeps the clear colour.</summary>
    public class CCRenderTexture : CCNode
    {
        private readonly int width;
        private readonly int height;
        private Microsoft.Xna.Framework.Color clearColor = Microsoft.Xna.Framework.Color.Transparent;

        public CCRenderTexture(int w, int h)
        {
            width = w;
            height = h;
            ContentSize = new CCSize(w, h);
        }

        public CCRenderTexture(int w, int h, SurfaceFormat format, DepthFormat depthFormat, RenderTargetUsage usage) : this(w, h)
        {
        }

        public void BeginWithClear(float r, float g, float b, float a)
        {
            clearColor = new Microsoft.Xna.Framework.Color(r, g, b, a);
        }

        public virtual void End()
        {
        }

        /// <summary>
        /// Writes the image: a JPEG through MonoGame when a graphics device exists, else a 24-bit BMP of the clear colour.
        /// </summary>
        public bool SaveToStream(Stream stream, CCImageFormat format)
        {
            // The format argument is ignored here, whereas Cocos2D-XNA writes the image in the
            // requested format.
            GraphicsDevice device = CCDrawManager.CurrentDevice;
            if (device != null)
            {
                using (var texture = new Texture2D(device, width, height, false, SurfaceFormat.Color))
                {
                    var pixels = new Microsoft.Xna.Framework.Color[width * height];
                    for (int i = 0; i < pixels.Length; i++)
                    {
                        pixels[i] = clearColor;
                    }
                    texture.SetData(pixels);
                    texture.SaveAsJpeg(stream, width, height);
                }
                return true;
            }

            int rowSize = (width * 3 + 3) & ~3;
            var writer = new BinaryWriter(stream);
            writer.Write((byte)'B');
            writer.Write((byte)'M');
            writer.Write(54 + rowSize * height);
            writer.Write(0);
            writer.Write(54);
            writer.Write(40);
            writer.Write(width);
            writer.Write(height);
            writer.Write((short)1);
            writer.Write((short)24);
            writer.Write(0);
            writer.Write(rowSize * height);
            writer.Write(2835);
            writer.Write(2835);
            writer.Write(0);
            writer.Write(0);
            var row = new byte[rowSize];
            for (int x = 0; x < width; x++)
            {
                row[x * 3] = clearColor.B;
                row[x * 3 + 1] = clearColor.G;
                row[x * 3 + 2] = clearColor.R;
            }
            for (int y = 0; y < height; y++)
            {
                writer.Write(row);
            }
            writer.Flush();
            return true;
        }
    }

    public class CCContentManager : ContentManager
    {
        public static CCContentManager SharedContentManager;

        public CCContentManager(IServiceProvider serviceProvider, string rootDirectory) : base(serviceProvider, rootDirectory)
        {
        }

        /// <summary>Loads the asset, or gives the default value when it can't be loaded.</summary>
        public T TryLoad<T>(string assetName, bool weakReference = false)
        {
            try
            {
                return Load<T>(assetName);
            }
            catch (Exception)
            {
                return default(T);
            }
        }
    }
}
