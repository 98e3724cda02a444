/*
 * Restores asset references on a prefab instance from marker components that store asset paths. It
 * covers labels, sprites, mesh renderers, buttons and sound players, including inactive children.
 * For each marker found, it reads the saved name, destroys the marker, and assigns the font,
 * atlas, material or audio clip loaded from Resources.
 */
using System;
using UnityEngine;

public class PrefabInflator : MonoBehaviour
{
	private string resourcesStr = "Resources/";

	/// <summary>
	/// Turns a project path into a Resources.Load key by keeping the part after the last
	/// "Resources/" and dropping the extension, so Assets/UI/Resources/Fonts/Main.prefab gives
	/// Fonts/Main. The result is null when the asset is missing or is not a T.
	/// </summary>
	private T GetObjectFromResources<T>(string path) where T : class
	{
		string text = path.Substring(path.LastIndexOf(resourcesStr) + resourcesStr.Length);
		text = text.Substring(0, text.LastIndexOf('.'));
		return Resources.Load(text) as T;
	}

	public void Inflate(GameObject instance)
	{
		UILabel[] labels = instance.GetComponentsInChildren<UILabel>(true);
		foreach (UILabel uILabel in labels)
		{
			PrefabFont prefabFont = uILabel.GetComponent<PrefabFont>();
			if (prefabFont != null)
			{
				string fontName = prefabFont.savedName;
				UnityEngine.Object.Destroy(prefabFont);
				// Fonts and atlases are loaded as GameObjects and their UIFont or UIAtlas
				// component is taken, whereas materials and clips are loaded directly.
				uILabel.font = GetObjectFromResources<GameObject>(fontName).GetComponent<UIFont>();
			}
		}
		UISprite[] sprites = instance.GetComponentsInChildren<UISprite>(true);
		foreach (UISprite uISprite in sprites)
		{
			PrefabAtlas prefabAtlas = uISprite.GetComponent<PrefabAtlas>();
			if (prefabAtlas != null)
			{
				string atlasName = prefabAtlas.savedName;
				string spriteName = prefabAtlas.spriteName;
				UnityEngine.Object.Destroy(prefabAtlas);
				uISprite.atlas = GetObjectFromResources<GameObject>(atlasName).GetComponent<UIAtlas>();
				// The sprite name is reapplied after the atlas changes, using the value the marker
				// stored.
				uISprite.spriteName = spriteName;
			}
		}
		MeshRenderer[] renderers = instance.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer meshRenderer in renderers)
		{
			PrefabMaterial prefabMaterial = meshRenderer.GetComponent<PrefabMaterial>();
			if (prefabMaterial != null)
			{
				string materialName = prefabMaterial.savedName;
				UnityEngine.Object.Destroy(prefabMaterial);
				meshRenderer.sharedMaterial = GetObjectFromResources<UnityEngine.Object>(materialName) as Material;
			}
		}
		ButtonController[] buttons = instance.GetComponentsInChildren<ButtonController>(true);
		foreach (ButtonController buttonController in buttons)
		{
			PrefabSound buttonSound = buttonController.GetComponent<PrefabSound>();
			if (buttonSound != null)
			{
				string buttonSoundName = buttonSound.savedName;
				UnityEngine.Object.Destroy(buttonSound);
				buttonController.pressSound = GetObjectFromResources<UnityEngine.Object>(buttonSoundName) as AudioClip;
			}
		}
		PlayButtonSound[] soundButtons = instance.GetComponentsInChildren<PlayButtonSound>(true);
		foreach (PlayButtonSound playButtonSound in soundButtons)
		{
			PrefabSound playSound = playButtonSound.GetComponent<PrefabSound>();
			if (playSound != null)
			{
				string playSoundName = playSound.savedName;
				UnityEngine.Object.Destroy(playSound);
				playButtonSound.PressSound = GetObjectFromResources<UnityEngine.Object>(playSoundName) as AudioClip;
			}
		}
	}
}
