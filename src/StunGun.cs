using UnityEngine;

/// <summary>
/// One first-person stun gun: its model and its firing sound.
/// </summary>
public class StunGun
{
	public GameObject Model;
	public AudioClip Fire;
}
