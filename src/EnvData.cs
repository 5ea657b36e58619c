using UnityEngine;

/// <summary>
/// EnvData.
/// Class with common variable for specific environment (wind applied to trees, sun light, ...)
/// </summary>
public class EnvData : MonoBehaviour 
{
	public static EnvData CurrentEnvData;


	public Light MainLight;
	public GameObject Env;

	void Awake () {
		// The last EnvData to wake becomes the static current one.
		CurrentEnvData = this;
	}
}
