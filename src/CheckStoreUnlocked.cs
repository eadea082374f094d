/*
 * Each time it is enabled, moves this object under unlockedParent if DeckManager reports storeKey
 * as unlocked, and under targetParent otherwise.
 */
using UnityEngine;

public class CheckStoreUnlocked : MonoBehaviour
{
	public string storeKey;
	public Transform targetParent;
	public Transform unlockedParent;

	void OnEnable()
	{
		CheckUnlocked();
	}

	public void CheckUnlocked()
	{
		bool unlocked = DeckManager.instance.GetDeckUnlocked(storeKey);

		if (!unlocked)
		{
			transform.SetParent(targetParent);
		}
		else
		{
			transform.SetParent(unlockedParent);
		}
	}
}
