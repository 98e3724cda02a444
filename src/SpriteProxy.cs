/*
 * Shows a texture on this object's renderer by replacing its first material with a textured copy
 * of the original. ChangeAsset first looks for the name, minus its extension, in Resources;
 * otherwise it restores the original material and starts the base UpdateAsset coroutine, whose
 * loaded texture arrives in ProcessAsset.
 */
using System.Collections;
using UnityEngine;

public class SpriteProxy : BaseProxy<Texture>
{
	public string ShaderTextureName = "_MainTex";
	private float				fadeDuration = 0.5f;
	private Material			originalMaterial;
	private float				fadeRemaining;
	private Coroutine			updateOperation = null;
	
	public SpriteProxy()
		: base()
	{}

	private void Awake()
	{
		// SetOriginalAsset and ProcessAsset copy from this cached material, so they depend on
		// Awake having run first.
		originalMaterial = renderer.materials[0];
	}
	
	public void ChangeAsset(string assetName, int bundleId, bool disableRender = true)
	{
		this.assetName = assetName;
		this.bundleId = bundleId;

		if (disableRender)
		{
			renderer.enabled = false;
		}
		
		assetReady = false;
		if (updateOperation != null)
		{
			// Cancels a load still in progress so an older asset cannot replace the new one; this
			// stops every coroutine on the behaviour.
			StopAllCoroutines();
			updateOperation = null;
		}
		
		// Example: "icons/star.png" becomes "icons/star" for Resources.Load; names without a dot
		// skip the local lookup.
		int typeIndex = assetName.LastIndexOf('.');
		if (typeIndex >= 0)
		{
			string resPath = assetName.Remove(typeIndex);
			Texture tex = Resources.Load(resPath) as Texture;
			
			if (tex != null)
			{
				StartCoroutine(ProcessAsset(tex));
				return;
			}
		}
		
		SetOriginalAsset();
		
		//	load asset from bundle
		if (!string.IsNullOrEmpty(assetName))
		{
			updateOperation = StartCoroutine(UpdateAsset(true));
		}
	}
	
	public void SetOriginalAsset()
	{
		originalMaterial.color = Color.white;
		// Carries the current material's offset and scale onto the original, so tiling is kept
		// across the swap.
		originalMaterial.SetTextureOffset(ShaderTextureName, renderer.materials[0].GetTextureOffset(ShaderTextureName));
		originalMaterial.SetTextureScale(ShaderTextureName, renderer.materials[0].GetTextureScale(ShaderTextureName));
		renderer.materials = new Material[] { originalMaterial };
	}
	
	protected override IEnumerator ProcessAsset(Texture tex)
	{
		// A fresh copy for each asset leaves the cached original unchanged.
		Material mat = new Material(originalMaterial);
		mat.SetTexture(ShaderTextureName, tex);
		renderer.enabled = true;
		if (this.gameObject.activeInHierarchy && Time.realtimeSinceStartup - startTime > 0.05f)
		{
			renderer.materials = new Material[] { mat };
		}
		else
		{
			//	instant swap
			renderer.materials = new Material[] { mat };
		}
		assetReady = true;
		yield break;
	}
	
	private IEnumerator DoFade()
	{
		Material	m0 = renderer.materials[0];
		Material	m1 = renderer.materials[1];
		Color		c = m1.color;
		
		fadeRemaining = fadeDuration;
		while (fadeRemaining > 0.0f)
		{
			c.a = 1.0f - fadeRemaining / fadeDuration;
			m1.color = c;
			yield return 0;
			fadeRemaining -= Time.deltaTime;
		}
		
		c.a = 1.0f;
		m1.color = c;
		m1.SetTextureScale(ShaderTextureName, m0.GetTextureScale(ShaderTextureName));
		m1.SetTextureOffset(ShaderTextureName, m0.GetTextureOffset(ShaderTextureName));
		renderer.materials = new Material[] { m1 };
	}
}
