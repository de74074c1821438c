using UnityEngine;

/// <summary>
/// One seat's crew member in a match: the model and its bones, gun and state.
/// </summary>
public class SpaceMonkey
{
	public GameObject Model;
	public Transform Head;
	public Transform Torso;
	public Transform Spine;
	public Transform RightShoulder;
	public Transform RightArm;
	public Transform RightForearm;
	public Transform LeftShoulder;
	public Transform LeftArm;
	public Transform LeftForearm;
	public GameObject Gun;
	public ParticleSystem GunParticle;
	public LensFlare GunFlare;
	public string ChatColor;
	public Quaternion LookDirection = Quaternion.identity;
	public bool WeaponDrawn;
	public bool Stunned;
	public bool HasProPack;
	public int StunCounter;
	public string PlanetName;
	public string PlanetString;
}
