/*
 * Copies a circle of diameter width, centred at (width/2, height/2) in the source, into a
 * width-by-width texture and clears the pixels outside it.
 */
using UnityEngine;

public class UIRoundTexture : MonoBehaviour 
{

	public static void GetRoundTexture(Texture2D sourceTex, out Texture2D destinationTex)
	{
		int height = sourceTex.height;
		int width = sourceTex.width;
		var sourcePixels = sourceTex.GetPixels(0,0,sourceTex.width,sourceTex.height);
		float radius = width/2;
		float center_y = height/2;

		// The circle spans width pixels on both axes, so the destination is width by width.
		destinationTex = new Texture2D(width,width);

		int halfsize = width/2;
		for (int i = (int)(radius - halfsize); i < (radius + halfsize); i++)
		{
			for (int j = (int)(center_y - halfsize); j < (center_y + halfsize); j++)
			{
				float distance_x =i - radius;
				float distance_y = j - center_y;
				float distance = Mathf.Sqrt(distance_x*distance_x + distance_y*distance_y);
				// For example, width 100 gives radius and halfsize 50, so i runs 0–99 and j runs
				// from height/2−50 to height/2+49, each shifted to start at 0.
				if(distance <= halfsize)
				{
					destinationTex.SetPixel(i - (int)(radius - halfsize),j - (int)(center_y - halfsize),sourceTex.GetPixel(i,j));
				}
				else 
				{
					destinationTex.SetPixel(i - (int)(radius - halfsize),j - (int)(center_y - halfsize),Color.clear);
				}
			}
		}
		// Apply uploads the SetPixel writes to the GPU.
		destinationTex.Apply();
	}
}
