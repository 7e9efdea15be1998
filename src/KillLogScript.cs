/*
 * Shows kill feed entries. showKill takes an item from the pool and fills it with the killer,
 * weapon, victim and team flags. It moves the item to the end under this object's first child,
 * then hides the oldest visible entry once more than five are active.
 */
using UnityEngine;

public class KillLogScript : MonoBehaviour
{
	private void Awake()
	{
		KillLogScript.Instance = this;
		this.content = base.transform.GetChild(0);
	}

	public void showKill(string killerName, PlayerScript.WeaponType weaponKilledWith, string killedName, bool isFriendlyKiller, bool isFriendlyKilled)
	{
		GameObject itemObject = GameObjectPoolManager.current.CreateLimitedObject(GameObjectPoolManager.PoolObjectType.KillLogItem, this.itemPrefab, Vector3.zero, Quaternion.identity);
		KillLogItem item = itemObject.GetComponent<KillLogItem>();
		item.SetValues(killerName, weaponKilledWith, killedName);
		item.SetIsFriendlyKiller(isFriendlyKiller);
		item.SetIsFriendlyKilled(isFriendlyKilled);
		itemObject.transform.SetAsLastSibling();
		int oldestShownIndex = -1;
		int shownCount = 0;
		for (int i = 0; i < this.content.childCount; i++)
		{
			if (this.content.GetChild(i).gameObject.activeSelf)
			{
				shownCount++;
				if (oldestShownIndex == -1)
				{
					oldestShownIndex = i;
				}
			}
		}
		// Only one entry is hidden per call, so when a new entry makes six visible, five stay
		// shown.
		if (shownCount > 5)
		{
			this.content.GetChild(oldestShownIndex).gameObject.SetActive(false);
		}
	}

	public static KillLogScript Instance;

	public GameObject itemPrefab;

	[HideInInspector]
	public Transform content;
}
