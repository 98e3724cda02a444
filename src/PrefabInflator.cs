using System;
using UnityEngine;

/// <summary>
/// Restores fonts, atlases, materials and sounds from paths saved in Prefab* marker components, and
/// removes each marker.
/// </summary>
public class PrefabInflator : MonoBehaviour
{
	private string resourcesStr = "Resources/";

	private T GetObjectFromResources<T>(string path) where T : class
	{
		// For example, "Assets/Art/Resources/Fonts/Main.prefab" becomes "Fonts/Main". If the path
		// has no dot after its last separator, Substring throws.
		string text = path.Substring(path.LastIndexOf(resourcesStr) + resourcesStr.Length);
		text = text.Substring(0, text.LastIndexOf('.'));
		return Resources.Load(text) as T;
	}

	public void Inflate(GameObject instance)
	{
		// Passing true includes inactive children.
		UILabel[] componentsInChildren = instance.GetComponentsInChildren<UILabel>(true);
		foreach (UILabel uILabel in componentsInChildren)
		{
			PrefabFont component = uILabel.GetComponent<PrefabFont>();
			if (component != null)
			{
				string savedName = component.savedName;
				// Destroy takes effect at the end of the frame, so the saved name is read first.
				UnityEngine.Object.Destroy(component);
				// If the load fails, this throws on the null result.
				uILabel.font = GetObjectFromResources<GameObject>(savedName).GetComponent<UIFont>();
			}
		}
		UISprite[] componentsInChildren2 = instance.GetComponentsInChildren<UISprite>(true);
		foreach (UISprite uISprite in componentsInChildren2)
		{
			PrefabAtlas component2 = uISprite.GetComponent<PrefabAtlas>();
			if (component2 != null)
			{
				string savedName2 = component2.savedName;
				string spriteName = component2.spriteName;
				UnityEngine.Object.Destroy(component2);
				uISprite.atlas = GetObjectFromResources<GameObject>(savedName2).GetComponent<UIAtlas>();
				uISprite.spriteName = spriteName;
			}
		}
		MeshRenderer[] componentsInChildren3 = instance.GetComponentsInChildren<MeshRenderer>(true);
		foreach (MeshRenderer meshRenderer in componentsInChildren3)
		{
			PrefabMaterial component3 = meshRenderer.GetComponent<PrefabMaterial>();
			if (component3 != null)
			{
				string savedName3 = component3.savedName;
				UnityEngine.Object.Destroy(component3);
				// The resource is loaded as Object and then cast. If the type does not match, the
				// field is left null.
				meshRenderer.sharedMaterial = GetObjectFromResources<UnityEngine.Object>(savedName3) as Material;
			}
		}
		ButtonController[] componentsInChildren4 = instance.GetComponentsInChildren<ButtonController>(true);
		foreach (ButtonController buttonController in componentsInChildren4)
		{
			PrefabSound component4 = buttonController.GetComponent<PrefabSound>();
			if (component4 != null)
			{
				string savedName4 = component4.savedName;
				UnityEngine.Object.Destroy(component4);
				buttonController.pressSound = GetObjectFromResources<UnityEngine.Object>(savedName4) as AudioClip;
			}
		}
		PlayButtonSound[] componentsInChildren5 = instance.GetComponentsInChildren<PlayButtonSound>(true);
		foreach (PlayButtonSound playButtonSound in componentsInChildren5)
		{
			PrefabSound component5 = playButtonSound.GetComponent<PrefabSound>();
			if (component5 != null)
			{
				string savedName5 = component5.savedName;
				UnityEngine.Object.Destroy(component5);
				playButtonSound.PressSound = GetObjectFromResources<UnityEngine.Object>(savedName5) as AudioClip;
			}
		}
	}
}
