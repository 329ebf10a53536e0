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
				if (ad == null || ad.GetString("image") == null || ad.GetNumber("version") == null || ad.GetString("link") == null)
				{
					return null;
				}
				
				indexData.Ads.Add(new AdItem { ImageUrl = ad.GetString("image"), ImageVersion = (int)ad.GetNumber("version"), Link = ad.GetString("link") });
			}
			
			return indexData;
		}
	}
}
