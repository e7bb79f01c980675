using UnityEngine;
using System.Runtime.CompilerServices;
using Crucible.Extensions;

namespace Crucible.UI.Widgets {
	[RequireComponent(typeof(Camera))]
	[RequireComponent(typeof(GUILayer))]
	internal class ViewportRenderer : MonoBehaviour {
		public Viewport Viewport;
		public bool Dirty;
		
		void OnPostRender() {	
			// Draws only after a Repaint request, so the Render event is not raised every frame.
			if (!Dirty) {
				return;
			}
			
			GL.PushMatrix();
			// Switches to pixel coordinates for the render handler, and the matrix is popped after
			// the call.
			GL.LoadPixelMatrix();
			
			Viewport.DoRender();

			GL.PopMatrix();
			
			Dirty = false;
		}
	}
	
	public class Viewport : Widget {
		public delegate void RenderHandler(Vector2 size);
		
		public event RenderHandler Render;
		
		RenderTexture image;
		Vector2 cachedSize;
		
		Camera camera;
		ViewportRenderer renderer;

		[SerializeField] float texture_scale = 1.0f;
		[SerializeField] bool maintainAspectRatio = true;
		[SerializeField] bool scale_and_crop = false;
		[SerializeField] bool enable_filtering = false;
		
		public Vector2 Size {
			get {
				if (image != null) {
					return new Vector2(image.width, image.height);
				}
				
				return Vector2.zero;
			}
		}

		public bool MaintainAspectRatio {
			get {
				return maintainAspectRatio;
			} set {
				maintainAspectRatio = value;
				// Assigning LocalRect to itself runs its setter again so layout picks up the new
				// value.
				LocalRect = LocalRect;
			}
		}

		public new RenderTexture Texture {
			get {
				return image;
			}
		}

		public float TextureScale {
			get {
				return texture_scale;
			} set {
				texture_scale = value;
				LocalRect = LocalRect;
			}
		}

		public bool ScaleAndCrop {
			get {
				return scale_and_crop;
			} set {
				scale_and_crop = value;
			}
		}

		public bool EnableFiltering {
			get {
				return enable_filtering;
			} set {
				enable_filtering = value;
			}
		}

		/// <summary>
		/// The camera associated with this viewport.
		/// </summary>
		public new Camera Camera {
			get {
				return camera;
			} set {
				camera = value;
				CacheSize();
			}
		}

		// This starts out as true as a dirty hack to bypass the update() initialization, which
		// does not need to be executed if the user set a specific camera.
		bool rendererInitialized = true;

		/// <summary>
		/// Both setters reassign LocalRect, so this relies on the base widget being usable during
		/// construction.
		/// </summary>
		public Viewport() {
			MaintainAspectRatio = true;
			TextureScale = 1.0f;
		}

		void OnEnable() {
		}

		public void UseOwnCamera() {
			rendererInitialized = false;
		}

		public override void Update() {
			if (!rendererInitialized && Application.isPlaying) {
				// Builds a hidden-content camera whose culling mask is 0. It draws only what the
				// Render handler issues and clears depth only.
				var go = new GameObject();
				renderer = go.AddComponent<ViewportRenderer>();
				camera = renderer.GetComponent<Camera>();
				
				camera.cullingMask = 0;
				camera.clearFlags = CameraClearFlags.Depth;

				renderer.Viewport = this;
				renderer.Dirty = true;
				
				rendererInitialized = true;
			}
			
			CacheSize();
			
			// Points the camera back at the current texture if something else changed its target.
			if (camera != null && camera.targetTexture != image) {
				camera.targetTexture = image;
			}
		}
		
		public override void DrawGUI() {
			if (image != null) {
				// When aspect is not maintained, the draw rect's own aspect is passed, which
				// stretches the image to fill it.
				GUI.DrawTexture(DrawRect, image, scale_and_crop ? ScaleMode.ScaleAndCrop : ScaleMode.ScaleToFit, true, maintainAspectRatio ? 0.0f : DrawRect.width / DrawRect.height);
			}
		}
		
		void CacheSize() {
			Vector2 size = ScreenRect.GetSize() * texture_scale;
				
			// The texture is remade only on a size change, and the old one destroyed. Sizes are
			// clamped to at least 1, before they are compared, so the RenderTexture never has a
			// zero dimension, and with no camera no texture is created.
			if (image == null || Mathf.Max(1.0f, size.x) != cachedSize.x || Mathf.Max(1.0f, size.y) != cachedSize.y) {
				cachedSize.x = Mathf.Max(1.0f, size.x);
				cachedSize.y = Mathf.Max(1.0f, size.y);
				
				if (camera != null) {
					if (image != null)
						Destroy(image);
					image = new RenderTexture((int)cachedSize.x, (int)cachedSize.y, 24, RenderTextureFormat.ARGB32);
					if (enable_filtering) {
						image.filterMode = FilterMode.Bilinear;
					} else {
						image.filterMode = FilterMode.Point;
					}
					
					// The aspect matches the texture, so for 800x400 it is 2.
					camera.aspect = cachedSize.x / cachedSize.y;
					camera.targetTexture = image;
				
					Repaint();
				}
			}
		}
		
		/// <summary>
		/// Force a repaint of this viewport.  Currently this is the only way to trigger
		/// another paint.
		/// 
		/// (This triggers calling the render delegate.  It does not actually
		/// imply OnGUI()).
		/// </summary>
		public void Repaint() {
			if (renderer != null) {
				renderer.Dirty = true;
			}
		}
		
		internal void DoRender() {
			if (Render != null) {
				Render(ScreenRect.GetSize());
			}
		}
	}
}
