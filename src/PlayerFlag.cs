using UnityEngine;

/// <summary>
/// Shows a country's flag: on a UI sprite when the object has one, otherwise as the texture of the
/// model it sits on (the flag on a base).
/// </summary>
public class PlayerFlag : MonoBehaviour
{
	private const string SPRITE_PREFIX = "Flag_";
	private const string TEXTURE_PATH = "Flags/";

	public void Init(string countryCode)
	{
		string code = string.IsNullOrEmpty(countryCode) ? "Unknown" : countryCode.ToUpper();
		UISprite sprite = GetComponentInChildren<UISprite>();
		if (sprite != null)
		{
			sprite.spriteName = SPRITE_PREFIX + code;
			return;
		}
		Renderer flagRenderer = GetComponentInChildren<Renderer>();
		Texture texture = Resources.Load(TEXTURE_PATH + code) as Texture;
		if (flagRenderer != null && texture != null)
		{
			flagRenderer.material.mainTexture = texture;
		}
	}
}
