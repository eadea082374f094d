/*
 * Walks the Image components under this transform, or under each GameObject loaded from a
 * Resources path. Depending on checkType, it logs every image's sprite, only the images with a
 * null sprite, or only those using spriteToMatch. Each log line starts with the image's
 * slash-separated path from its hierarchy root.
 */
using UnityEngine;
using UnityEngine.UI;

public class DebugCheckImageSprites : MonoBehaviour 
{
	public enum DebugCheckType
	{
		DebugLogAll,
		CheckForNull,
		CheckForMatching
	}

	public DebugCheckType checkType;
	public string uiResourcePath;
	public Sprite spriteToMatch;

	public void CheckImageSprites()
	{
		CheckImagesOnTransform(transform);
	}

	public void CheckResourcePathSprites()
	{
		Object[] objects = Resources.LoadAll(uiResourcePath);

		for(int i = 0; i < objects.Length; ++i)
		{
			// Loaded assets that are not GameObjects are skipped.
			GameObject g = objects[i] as GameObject;

			if(null != g)
				CheckImagesOnTransform(g.transform);
		}
	}

	void CheckImagesOnTransform(Transform p_target)
	{
		// GetComponentsInChildren includes the target itself but leaves out inactive children by
		// default.
		Image[] images = p_target.gameObject.GetComponentsInChildren<Image>();

		switch(checkType)
		{
			case DebugCheckType.CheckForMatching:
				CheckForMatching(images);
				break;
			case DebugCheckType.DebugLogAll:
				DebugLogAllImages(images);
				break;
			case DebugCheckType.CheckForNull:
				CheckForNull(images);
				break;
		}
	}

	void CheckForMatching(Image[] p_images)
	{
		for(int i = 0; i < p_images.Length; ++i)
		{
			if(p_images[i].sprite == spriteToMatch)
			{
				Debug.Log(GetHierarchyPath(p_images[i].transform) + " matches target sprite: " + p_images[i].sprite);
			}
		}
	}

	void CheckForNull(Image[] p_images)
	{
		for(int i = 0; i < p_images.Length; ++i)
		{
			if(p_images[i].sprite == null)
			{
				Debug.Log(GetHierarchyPath(p_images[i].transform) + " has null sprite");
			}
		}
	}

	void DebugLogAllImages(Image[] p_images)
	{
		for(int i = 0; i < p_images.Length; ++i)
		{
			Debug.Log(GetHierarchyPath(p_images[i].transform) + ": " + p_images[i].sprite);
		}
	}

	string GetHierarchyPath(Transform p_transform)
	{
		// The path is built from the leaf upward by prepending each parent's name, so child "B"
		// under root "A" gives "/A/B".
		string path = "/" + p_transform.name;

		while(p_transform.parent != null)
		{
			p_transform = p_transform.parent;
			path = "/" + p_transform.name + path;
		}

		return path;
	}
}
