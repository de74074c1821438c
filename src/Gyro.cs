using System.Collections;
using UnityEngine;

/// <summary>
/// Turns the camera in a match: from the device attitude when the gyroscope is used and present,
/// otherwise from swipes. It starts with Reorient at the seat and stays still while frozen or once
/// the match has ended, so scripted camera moves are left alone.
/// </summary>
public class Gyro : MonoBehaviour
{
	public float DefaultYRotation;
	public static bool FreezeGyro;

	bool Steering;
	Quaternion BaseAttitude = Quaternion.identity;
	Vector2 Look;
	Vector2 LastTouch;

	public static bool UseGyro
	{
		get { return !Saver.GetBoolean("GyroOff"); }
	}

	public static void ToggleGyro(bool On)
	{
		Saver.Set("GyroOff", !On);
		Saver.Save();
	}

	/// <summary>
	/// Makes the current attitude look straight ahead along DefaultYRotation.
	/// </summary>
	public virtual IEnumerator Reorient()
	{
		Input.gyro.enabled = UseGyro && SystemInfo.supportsGyroscope;
		BaseAttitude = Input.gyro.attitude;
		Look = Vector2.zero;
		Steering = true;
		yield break;
	}

	public virtual void Update()
	{
		if (Menus.GameEnded)
		{
			Steering = false;
		}
		if (!Steering || FreezeGyro)
		{
			return;
		}
		if (Input.gyro.enabled)
		{
			transform.rotation = Quaternion.Euler(0, DefaultYRotation, 0) * Quaternion.Inverse(BaseAttitude) * Input.gyro.attitude;
			return;
		}
		for (int I = 0; I < Menus.Touches.Length; I++)
		{
			if (Menus.Touches[I].phase == TouchPhase.Moved)
			{
				Look += (Menus.Touches[I].position - LastTouch) * (90f / Screen.height);
			}
			LastTouch = Menus.Touches[I].position;
		}
		Look.x = Mathf.Clamp(Look.x, -90, 90);
		Look.y = Mathf.Clamp(Look.y, -70, 60);
		transform.rotation = Quaternion.Euler(-Look.y, DefaultYRotation + Look.x, 0);
	}
}
