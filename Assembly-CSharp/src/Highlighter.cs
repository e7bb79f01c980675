/*
 * Swaps the materials of target renderers among prepared sets: originals, a highlight copy
 * (outline shader or flat colour), and pulsing warning and glowy copies. Start builds the sets
 * once per renderer into three dictionaries keyed by renderer. Update compares the requested flags
 * (On, WarningOn, GlowyOn) with the applied flags and swaps at most one set per frame. It then
 * animates _Level on the pulsing sets and refreshes the highlight colour and outline width.
 * PushColor and PopColor change the highlight colour temporarily and restore it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Crucible.Collections;
using UnityEngine;

public class Highlighter : MonoBehaviour
{
    /// <summary>
    /// Being static, one value serves every instance; Start reads it for OutlineOnly materials.
    /// </summary>
    public static Shader HighlightShader;
    public float OutlineWidth = 1f;
	public Transform[] Targets;
	public Color WarningColor;
	public bool WarningOn;
	private bool warningApplied;
	public bool GlowyOn;
	private bool glowyApplied;
	public Color GlowyColor;
	public bool OutlineOnly;
	[SerializeField]
    private Color highlightColor;
	/// <summary>
	/// Earlier highlight colours saved by PushColor, restored last-in first-out by PopColor.
	/// </summary>
	private Stack<Color> colorStack = new Stack<Color>();
	public bool On
	{
		get
		{
			return on;
		}
		set
		{
			on = value;
		}
	}
	public Color HighlightColor
	{
		get
		{
			return this.highlightColor;
		}
		set
		{
			this.highlightColor = value;
		}
	}
	
	[SerializeField]
    private bool on = false;
	private bool applied = false;
	/// <summary>
	/// Per renderer, each slot pairs the original material (First) with its highlight version
	/// (Second); both are the same object when the slot was not cloned.
	/// </summary>
	private Dictionary<Renderer, Pair<Material>[]> renderers;
	private Dictionary<Renderer, Material[]> warningMaterials;
	private Dictionary<Renderer, Material[]> glowyMaterials;

	public bool RetainDiffuse = false;

	private void Awake()
	{
		// Objects with an Area component use pure red for warnings, others a lighter red.
		if (GetComponent<Area>() == null)
		{
			this.WarningColor = new Color(1f, 0.211f, 0.211f);
		}
		else
		{
			this.WarningColor = new Color(1f, 0f, 0f);
		}
		this.GlowyColor = new Color(0.3f, 1f, 0.4f);
		this.renderers = new Dictionary<Renderer, Pair<Material>[]>();
		this.warningMaterials = new Dictionary<Renderer, Material[]>();
		this.glowyMaterials = new Dictionary<Renderer, Material[]>();
	}

	private void Start()
	{
		IEnumerable<Renderer> targetRenderers;
		// With no Targets, every renderer under this object is collected; otherwise the renderers
		// under each target.
		if (this.Targets.Length == 0)
		{
			targetRenderers = GetComponentsInChildren<Renderer>();
		}
		else
		{
			targetRenderers = this.Targets.SelectMany(t => t.GetComponentsInChildren<Renderer>());
		}
		foreach (Renderer renderer in targetRenderers)
		{
			Material[] materials = renderer.materials;
			Pair<Material>[] highlightPairs = new Pair<Material>[materials.Length];
			Material[] warningSet = new Material[materials.Length];
			Material[] glowySet = new Material[materials.Length];
			for (int i = 0; i < materials.Length; i++)
			{
				Material highlight = materials[i];
				Material warning = materials[i];
				Material glowy = materials[i];
				// Only Diffuse or Specular materials, or every material when an Area component is
				// present, get three cloned variants; any other material fills all three slots
				// itself, so switching modes leaves that slot unchanged.
				if (materials[i].shader.name == "Diffuse" || materials[i].shader.name == "Specular" || GetComponent<Area>() != null)
				{
					highlight = new Material(materials[i]);
					warning = new Material(materials[i]);
					glowy = new Material(materials[i]);

					if(highlight.shader.name == "Transparent/Diffuse"){
						warning.shader = Shader.Find("GrayscaleLolTransparent");
						glowy.shader = Shader.Find("GrayscaleLolTransparent");
					}else{
						warning.shader = Shader.Find("GrayscaleLol");
						glowy.shader = Shader.Find("GrayscaleLol");
					}

					// The grayscale shader gets the original colour in _OtherColor and the mode
					// colour in color; _Level starts at 0 and Update pulses it.
					warning.SetColor("_OtherColor", warning.color);// original color
					warning.color = this.WarningColor; // target color
					glowy.SetColor("_OtherColor", glowy.color);
					glowy.color = this.GlowyColor;

					warning.SetFloat("_Level", 0f);
					glowy.SetFloat("_Level", 0f);
					if (OutlineOnly && !highlight.shader.name.Contains("Transparent"))
					{
						highlight.shader = Highlighter.HighlightShader;
						highlight.SetColor("_OutlineColor", this.highlightColor);
						// Outline width scales with field of view: width 1 at fov 60 gives 1 × 60
						// / 15000 = 0.004.
						highlight.SetFloat("_Outline", this.OutlineWidth * Camera.mainCamera.fov / 15000f);
						if (!this.RetainDiffuse)
						{
							highlight.color = Color.white;
						}
					}
					else
					{
						// Without an outline, the highlight drops the texture and shows a flat
						// highlight colour.
						highlight.mainTexture = null;
						highlight.color = this.highlightColor;
					}
				}
				highlightPairs[i] = new Pair<Material>(materials[i], highlight);
				warningSet[i] = warning;
				glowySet[i] = glowy;
			}
			this.renderers.Add(renderer, highlightPairs);
			this.warningMaterials.Add(renderer, warningSet);
			this.glowyMaterials.Add(renderer, glowySet);
		}
	}

    public void ResetState()
    {
        WarningOn = false;
        GlowyOn = false;
        // applied is set true while on is false, so the next Update sees them differ and, with
        // both modes off, restores the original materials.
        applied = true;
        on = false;
    }

	public void ApplyHighlight(bool on)
	{
		foreach (var keyValuePair in this.renderers)
		{
			var materials =
                keyValuePair.Value.Select(x => on ? x.Second : x.First).ToArray();
			keyValuePair.Key.materials = materials;
		}
	}

	private void ApplyWarningHighlight(bool on)
	{
		foreach (KeyValuePair<Renderer, Material[]> keyValuePair in this.warningMaterials)
		{
			keyValuePair.Key.materials=
                keyValuePair.Value;
		}
	}

	public void ApplyGlowyHighlight(bool on)
	{
		foreach (KeyValuePair<Renderer, Material[]> keyValuePair in this.glowyMaterials)
		{

			keyValuePair.Key.materials=
				keyValuePair.Value;
		}
	}

	public void ForceNormal()
	{
		this.GlowyOn = false;
		this.WarningOn = false;
		this.on = false;
		// Clears every mode flag and restores the originals immediately instead of waiting for
		// Update.
		this.applied = false;
		this.ApplyHighlight(false);
	}

	public void ForceGlowy()
	{
		// Clearing glowyApplied makes the next Update reapply the glowy set, provided GlowyOn is
		// set and WarningOn is not.
		this.glowyApplied = false;
	}

	/// <summary>
	/// Priority is normal highlight, then warning, then glowy, and at most one swap happens per
	/// frame. Warning wins over glowy when both are on. The applied flags still hold last frame's
	/// modes here, so a mode switched off is replaced by the normal or glowy materials.
	/// </summary>
	private void Update()
	{
		// The normal branch runs when on and applied differ or a mode was applied last frame, but
		// only while neither mode is requested; for example, WarningOn turning false with on false
		// restores the originals.
		if ((this.on != this.applied || this.warningApplied || this.glowyApplied) && !WarningOn && !GlowyOn)
		{
			this.applied = on;
			this.ApplyHighlight(on);
		}
		else if (WarningOn && !warningApplied)
		{
			this.applied = WarningOn;
			this.warningApplied = WarningOn;
			this.ApplyWarningHighlight(WarningOn);
		}
		else if (GlowyOn && (!glowyApplied || warningApplied && !WarningOn))
		{
			// Glowy is also reapplied when warning was applied last frame and is now off, so glowy
			// takes over again from warning.
			this.applied = GlowyOn;
			this.glowyApplied = GlowyOn;
			this.ApplyGlowyHighlight(GlowyOn);
		}

		// The applied mode flags follow the requests every frame, even when no swap happened.
		this.warningApplied = WarningOn;
		this.glowyApplied = GlowyOn;

		if (WarningOn)
		{
			foreach (KeyValuePair<Renderer, Material[]> keyValuePair in this.warningMaterials)
			{

				foreach (var material in keyValuePair.Value)
				{
					// _Level follows sin(2πt)/2 + 0.5, cycling between 0 and 1 once per second; at
					// t = 0.25 s it is 1.
					material.SetFloat("_Level", Mathf.Sin(Time.time * Mathf.PI * 2f) / 2f + 0.5f);
				}
				
			}
		}

		if (GlowyOn)
		{
			foreach (KeyValuePair<Renderer, Material[]> keyValuePair in this.glowyMaterials)
			{
				foreach (var material in keyValuePair.Value)
				{
					material.SetFloat("_Level", Mathf.Sin(Time.time * Mathf.PI * 2f) / 2f + 0.5f);
				}
			}
		}

		// While plainly highlighted, colour and outline width are rewritten each frame, so pushed
		// colours and field-of-view changes show.
		if (on && !WarningOn && !GlowyOn && Camera.main != null)
		{
			foreach (var keyValuePair in this.renderers)
			{
				foreach (var pair in keyValuePair.Value)
				{
					// Slots that were never cloned share First and Second and are left alone.
					if (pair.First != pair.Second)
					{
						if (OutlineOnly)
						{
							pair.Second.SetFloat("_Outline",
								OutlineWidth * Camera.main.fov / 15000f);
							pair.Second.SetColor("_OutlineColor", this.highlightColor);
						}
						else
						{
							pair.Second.color = this.highlightColor;
						}
					}
				}
			}
		}
	}

	public void PushColor(Color c)
	{
		// The current colour is saved before it is replaced; while highlighted, Update applies the
		// new colour next frame.
		this.colorStack.Push(this.highlightColor);
		this.highlightColor = c;
	}

	public void PopColor()
	{
		// Popping an empty stack keeps the current colour.
		if (this.colorStack.Count > 0)
		{
			this.highlightColor = this.colorStack.Pop();
		}
	}
}
