/*
 * Fills a rank info panel from a VariationData: the image loaded from Resources at the resources
 * folder path plus info.image, the heading and up to four statements.
 */
#pragma warning disable 649 // Assigned through the editor.
using UnityEngine;

public class RankPrefabController : MonoBehaviour
{
	public UILabel statement;
	public UILabel heading;
	public UILabel statement2;
	public UILabel statement3;
	public UILabel statement4;
	public UITexture rankImage;
	public RemoteImage remoteImg;

	public void LoadPrefabContent(VariationData info)
	{
		rankImage.mainTexture = Resources.Load(Util.GetResourcesFolder() + info.image) as Texture2D;
		// An empty description field leaves that label's prefab text in place, while the heading
		// is always overwritten.
		if (!string.IsNullOrEmpty(info.description))
		{
			statement.text = info.description;
		}
		if (!string.IsNullOrEmpty(info.description2))
		{
			statement2.text = info.description2;
		}
		if (!string.IsNullOrEmpty(info.description3))
		{
			statement3.text = info.description3;
		}
		if (!string.IsNullOrEmpty(info.description4))
		{
			statement4.text = info.description4;
		}

		heading.text = info.heading;
	}
}
