using System.Collections;
using UnityEngine;

/// <summary>
/// The first-person stun guns: equipping, firing from the screen centre and reloading.
/// </summary>
public class Guns : MonoBehaviour
{
	public Camera GunCamera;
	public GameObject[] WeaponModels;
	public AudioClip[] FireSounds;
	public AudioSource FireSource;
	public ParticleSystem SparkParticles;
	public StunGun[] Weapons;

	public static Camera CameraGuns;
	public static GameObject Weapon;
	public static bool AllowFireReload;
	public static int AmmoRemaining;
	public static int EquippedTier;
	public static int TierACount;
	public static int TierBCount;
	public static int TierCCount;
	public static int TierADecreasePerGame = 1;
	public static int TierBDecreasePerGame = 1;
	public static int TierCDecreasePerGame = 1;

	static Guns Instance;
	static int Equipped;
	Vector3[] RestPositions;

	public static bool UseVibration
	{
		get { return !Saver.GetBoolean("VibrationOff"); }
	}

	public static void ToggleVibration(bool On)
	{
		Saver.Set("VibrationOff", !On);
		Saver.Save();
	}

	public virtual void Initialize()
	{
		Instance = this;
		CameraGuns = GunCamera;
		Weapon = null;
		AllowFireReload = false;
		AmmoRemaining = 0;
		Weapons = new StunGun[WeaponModels.Length];
		RestPositions = new Vector3[WeaponModels.Length];
		for (int I = 0; I < Weapons.Length; I++)
		{
			Weapons[I] = new StunGun();
			Weapons[I].Model = WeaponModels[I];
			Weapons[I].Fire = FireSounds[I];
			RestPositions[I] = WeaponModels[I].transform.localPosition;
			WeaponModels[I].SetActive(false);
		}
	}

	/// <summary>
	/// Takes the gun with this index (the saved gun minus one) into the hands. The gun fires only
	/// after a reload.
	/// </summary>
	public static void Equip(int WeaponIndex)
	{
		Unequip();
		Equipped = WeaponIndex;
		Weapon = Instance.Weapons[WeaponIndex].Model;
		Weapon.transform.localPosition = Instance.RestPositions[WeaponIndex];
		Weapon.SetActive(true);
		AmmoRemaining = 0;
	}

	public static void Unequip()
	{
		if (Weapon != null)
		{
			Weapon.SetActive(false);
		}
		Weapon = null;
		AmmoRemaining = 0;
	}

	/// <summary>
	/// Runs every frame in a match. The gun goes back to its rest pose, so the game's lowering offset
	/// never adds up, and a new touch above the chat strip fires while firing is allowed.
	/// </summary>
	public virtual void UpdateGun()
	{
		if (Weapon == null)
		{
			return;
		}
		Weapon.transform.localPosition = RestPositions[Equipped];
		if (!AllowFireReload || AmmoRemaining <= 0)
		{
			return;
		}
		for (int I = 0; I < Menus.Touches.Length; I++)
		{
			if (Menus.Touches[I].phase == TouchPhase.Began && Menus.Touches[I].position.y >= 67 * Menus.MainCanvas.scaleFactor)
			{
				Fire();
				return;
			}
		}
	}

	public virtual void Fire()
	{
		AmmoRemaining--;
		if (!Menus.MuteSounds && FireSource)
		{
			FireSource.clip = Weapons[Equipped].Fire;
			FireSource.Play();
		}
		Ray Aim = Camera.main.ScreenPointToRay(new Vector3(Camera.main.pixelWidth / 2, Camera.main.pixelHeight / 2, 0));
		RaycastHit Hit;
		Physics.Raycast(Aim, out Hit);
		StartCoroutine(GetComponent<Game>().GunsFiredRayHit(Hit));
	}

	public virtual IEnumerator Reload()
	{
		AmmoRemaining = 1;
		yield break;
	}

	public virtual void ExecuteSpark(Vector3 Point, Vector3 Normal)
	{
		SparkParticles.transform.position = Point;
		SparkParticles.Play();
	}
}
