using Stellar_Sprites;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// A generated planet shown in the Image on the same object. Generate draws a small disc from the
/// settings: ocean or first colour inside, the other colours as bands, clouds and city lights as
/// lighter dots.
/// </summary>
public class Planet : MonoBehaviour
{
	public int Seed;
	public Color[] Colors = new Color[] { Color.white, Color.white, Color.white };
	public SS_PlanetType PlanetType;
	public bool Oceans;
	public bool Clouds;
	public bool City;
	public float CloudDensity;
	public float CloudTransparency;
	public float CityDensity;
	public Color OceanColor = new Color(0.1f, 0.3f, 0.8f);
	public float LightAngle;

	public virtual void Generate()
	{
		int Size = 32;
		System.Random Rand = new System.Random(Seed);
		Texture2D Texture = new Texture2D(Size, Size);
		Color[] Pixels = new Color[Size * Size];
		for (int I = 0; I < Pixels.Length; I++)
		{
			float X = I % Size - Size / 2 + 0.5f;
			float Y = I / Size - Size / 2 + 0.5f;
			if (X * X + Y * Y > Size * Size / 4)
			{
				continue;
			}
			// Terrain planets are banded by height, circle planets by distance from the centre.
			float Band = PlanetType == SS_PlanetType.Terrain ? (Y + Size / 2) / Size : Mathf.Sqrt(X * X + Y * Y) * 2 / Size;
			Color Pixel = Colors[Mathf.Clamp((int)(Band * Colors.Length), 0, Colors.Length - 1)];
			if (Oceans && Band < 0.3f)
			{
				Pixel = OceanColor;
			}
			if (Clouds && Rand.NextDouble() < CloudDensity * 0.3f)
			{
				Pixel = Color.Lerp(Pixel, Color.white, 1 - CloudTransparency);
			}
			if (City && Rand.NextDouble() < CityDensity * 0.05f)
			{
				Pixel = Color.Lerp(Pixel, new Color(1f, 0.9f, 0.5f), 0.8f);
			}
			Pixels[I] = Pixel;
		}
		Texture.SetPixels(Pixels);
		Texture.Apply();
		GetComponent<Image>().sprite = Sprite.Create(Texture, new Rect(0, 0, Size, Size), new Vector2(0.5f, 0.5f), Size);
	}
}
