using UnityEngine;

/// <summary>
/// Singleton set in Awake; a later instance replaces the earlier one.
/// </summary>
public class KillLogScript : MonoBehaviour
{
	private void Awake()
	{
		KillLogScript.Instance = this;
		this.content = base.transform.GetChild(0);
	}

	public void showKill(string killerName, PlayerScript.WeaponType weaponKilledWith, string killedName, bool isFriendlyKiller, bool isFriendlyKilled)
	{
		GameObject gameObject = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.KillLogItem, this.itemPrefab, Vector3.zero, Quaternion.identity);
		KillLogItem component = gameObject.GetComponent<KillLogItem>();
		component.SetValues(killerName, weaponKilledWith, killedName);
		component.SetIsFriendlyKiller(isFriendlyKiller);
		component.SetIsFriendlyKilled(isFriendlyKilled);
		// The newest entry goes last, so the first active child found below is the oldest one
		// shown.
		gameObject.transform.SetAsLastSibling();
		int num = -1;
		int num2 = 0;
		for (int i = 0; i < this.content.childCount; i++)
		{
			if (this.content.GetChild(i).gameObject.activeSelf)
			{
				num2++;
				if (num == -1)
				{
					num = i;
				}
			}
		}
		// Only one entry is hidden per call, so the feed stays at five only while each call adds a
		// single entry.
		if (num2 > 5)
		{
			this.content.GetChild(num).gameObject.SetActive(false);
		}
	}

	public static KillLogScript Instance;

	public GameObject itemPrefab;

	[HideInInspector]
	public Transform content;
}
