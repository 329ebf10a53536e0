using System.Collections.Generic;
using Boomlagoon.JSON;

namespace RenreRia.EmbeddedAdvertising
{
	/// <summary>
	/// The index of cross-promotion ads: {"ads": [{"image": url, "version": number, "link": url}, ...]}.
	/// </summary>
	public class TallenorAdIndexData
	{
		public class AdItem
		{
			public string ImageUrl;
			public int ImageVersion;
			public string Link;
		}
		
		public List<AdItem> Ads = new List<AdItem>();
		
		/// <summary>
		/// Null when the ads array or a field of an ad is missing.
		/// </summary>
		public static TallenorAdIndexData PhaseData(JSONObject pJson)
		{
			JSONObject[] ads = pJson.GetArray("ads");
			
			if (ads == null)
			{
				return null;
			}
			
			TallenorAdIndexData indexData = new TallenorAdIndexData();
			
			foreach (JSONObject ad in ads)
			{
				if (ad == null)
				{
					return null;
				}
				
				string imageUrl = ad.GetString("image");
				double? imageVersion = ad.GetNumber("version");
				string link = ad.GetString("link");
				
				if (imageUrl == null || imageVersion == null || link == null)
				{
					return null;
				}
				
				indexData.Ads.Add(new AdItem { ImageUrl = imageUrl, ImageVersion = (int)imageVersion, Link = link });
			}
			
			return indexData;
		}
	}
}
