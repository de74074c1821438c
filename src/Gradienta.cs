using UnityEngine;

/// <summary>
/// A two-colour vertical gradient on a UI text. The colours are fields so their alpha can be set
/// in place.
/// </summary>
public class Gradienta : MonoBehaviour
{
	public Color vertex1 = Color.white;
	public Color vertex2 = Color.white;
}
