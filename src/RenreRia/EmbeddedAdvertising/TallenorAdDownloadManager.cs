/*
 * Fetches advertising data over HTTP with Unity's WWW inside coroutines and hands each result to a
 * callback instead of returning it. The index download parses the response text as JSON and
 * converts it through TallenorAdIndexData.PhaseData. The image download uses a versioned file in
 * the temporary cache when one exists and otherwise downloads the image. Either method passes null
 * to its callback when any step fails, and the callback runs only after the request has finished.
 */
using UnityEngine;
using System;
using System.Collections;
using System.IO;
using System.Collections.Generic;
using Boomlagoon.JSON;
using RenreRia.GlobalCommon;

namespace RenreRia.EmbeddedAdvertising
{
	class TallenorAdDownloadManager
	{
		public TallenorAdDownloadManager ()
		{

		}

		/// <summary>
		/// Downloads the index data.
		/// </summary>
		/// <returns>The index data.</returns>
		public IEnumerator DownloadIndexData (string pUrl, Action<TallenorAdIndexData> pEndAction)
		{
			// Stays null unless both the JSON parse and PhaseData succeed, so the callback can
			// test for null.
			TallenorAdIndexData indexData = null;

			using (WWW www = new WWW(pUrl))
			{
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning(this.GetType() + "->DownloadIndexData: www error [" + www.error + "]");
				}
				else
				{
					JSONObject jo = JSONObject.Parse(www.text);

					if (jo == null)
					{
						Debug.LogWarning(www.text);
						Debug.LogWarning(this.GetType() + "->DownloadIndexData: json parse failed.");
					} 
					else
					{
						indexData = TallenorAdIndexData.PhaseData(jo);

						if (indexData == null)
						{
							Debug.LogWarning(this.GetType() + "->DownloadIndexData: index data parse failed.");
						}
					}
				}
			}

			if (pEndAction != null)
			{
				pEndAction(indexData);
			}
		}

		/// <summary>
		/// Downloads the image.
		/// </summary>
		/// <returns>The image.</returns>
		public IEnumerator DownloadImage (string pUrl, int pVersion, Action<Texture2D> pEndAction)
		{
			Texture2D texture = null;
			// The version goes into the file name, so a new version never reuses an old image: a
			// URL ending in "banner.png" with version 3 maps to temporaryCachePath +
			// "/banner_3.png".
			string cachePath = Application.temporaryCachePath + "/" + Path.GetFileNameWithoutExtension(pUrl) + "_" + pVersion + Path.GetExtension(pUrl);

			if (File.Exists(cachePath))
			{
				// The cached file is loaded through the same WWW path as a remote one, using the
				// local protocol prefix.
				pUrl = TallenorPlatformSpecialSettings.LocalPathProtocalHeader + cachePath;
			}

			using (WWW www = new WWW(pUrl))
			{
				yield return www;
				
				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.LogWarning(this.GetType() + "->DownloadIndexData: www error [" + www.error + "]");
				}
				else
				{
					texture = www.textureNonReadable;
					// The bytes are written after every successful load, including loads that came
					// from the cache file itself.
					File.WriteAllBytes(cachePath, www.bytes);
				}
			}
			
			if (pEndAction != null)
			{
				pEndAction(texture);
			}
		}
	}
}
