namespace RenreRia.GlobalCommon
{
	public class TallenorStoreProductItemData
	{
		public string BundleId { get; set; }
		
		/// <summary>
		/// Localization key of the product title.
		/// </summary>
		public string Title { get; set; }
		
		/// <summary>
		/// Resources name of the preview texture.
		/// </summary>
		public string UIPreviewTexture { get; set; }
	}
}
