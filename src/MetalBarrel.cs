using UnityEngine;

/// <summary>
/// A metal barrel that dents and can be crushed: shots wear it down, an explosion crushes it at once,
/// swapping the whole model for the crushed one.
/// </summary>
public class MetalBarrel : MonoBehaviour
{
	public float health = 100f;
	public GameObject wholeModel;
	public GameObject crushedModel;

	bool mCrushed;

	public void damage(float amount)
	{
		health -= amount;
		if (health <= 0f)
			Crushing();
	}

	public void Crushing()
	{
		if (mCrushed)
			return;
		mCrushed = true;
		health = 0f;
		wholeModel.SetActive(false);
		crushedModel.SetActive(true);
		GetComponent<AudioSource>().Play();
	}
}
