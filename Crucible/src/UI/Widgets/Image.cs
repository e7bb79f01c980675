/*
 * Image widget that draws a texture into its rect, either whole with optional aspect preservation
 * or as a sub-rectangle given in normalized texture coordinates. TextureSize and
 * GetPreferredHeight size it from the texture and those coordinates.
 */
using UnityEngine;

namespace Crucible.UI.Widgets
{
    public class Image : Widget
    {

        [SerializeField] Texture texture;
        [SerializeField] Rect textureCoords;
        
        /// <summary>
        /// Pixel size of the selected region: a 256x128 texture with coords (0, 0, 0.5, 1) gives
        /// (128, 128). Abs keeps flipped (negative) coords positive, and no texture gives zero.
        /// </summary>
        public Vector2 TextureSize {
            get {
                if (texture != null)
                {
                    return new Vector2(Mathf.Abs(texture.width * textureCoords.width),
                                       Mathf.Abs(texture.height * textureCoords.height));
                }
                return Vector2.zero;
            }
        }

        [SerializeField] bool maintainAspectRatio = true;
        public bool MaintainAspectRatio {
            get { return maintainAspectRatio; }
            set {
                maintainAspectRatio = value;
                LocalRect = LocalRect;
            }
        }
        
        public Texture Texture {
            get { return texture; }
            set {
                texture = value;
                LocalRect = LocalRect;
            }
        }

        public Rect TextureCoords {
            get { return textureCoords; }
            set { textureCoords = value; }
        }

        public Image()
        {
            MaintainAspectRatio = true;
            textureCoords       = new Rect(0, 0, 1, 1);
        }

        /// <summary>
        /// Expects a texture to be set. A 256x128 texture with full coords gives a ratio of 2, so
        /// width 100 returns 50; zero-height coords return 0.
        /// </summary>
        public float GetPreferredHeight(float width)
        {
            float ratio = texture.width * textureCoords.width / texture.height;

            if (textureCoords.height != 0)
                return width / ratio * textureCoords.height;
           
            return 0;
        }

        public override void DrawGUI()
        {
            if (texture != null)
            {
                if (textureCoords.xMin == 0 && textureCoords.yMin == 0 && textureCoords.xMax == 1 && textureCoords.yMax == 1)
                {
                    // An imageAspect of 0 keeps the texture's own aspect; passing the rect's
                    // aspect instead makes the image fill the rect.
                    GUI.DrawTexture(DrawRect,
                                    texture,
                                    ScaleMode.ScaleToFit,
                                    true,
                                    maintainAspectRatio ? 0 : (DrawRect.width / DrawRect.height));
                }
                else
                {
                    // Sub-region drawing stretches to the rect, so MaintainAspectRatio has no
                    // effect here.
                    GUI.DrawTextureWithTexCoords(DrawRect,
                                                 texture,
                                                 textureCoords,
                                                 true);
                }
            }
        }

    }

}
