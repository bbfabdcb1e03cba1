using UnityEngine;

/// <summary>
/// Battle display settings and the folder that downloaded assets go to.
/// </summary>
public static class Config
{
	public static bool damageShowTotal = true;
	public static bool battleMultiTargeting;

	public static string PersistentAssetsDirectory => Application.persistentDataPath;
}
