namespace GoogleMobileAds.Api
{
	/// <summary>
	/// AdPosition designates where your BannerView should be on your screen.
	/// </summary>
	public enum AdPosition
	{ 
		/// <summary>
		/// Positioned at the top of the screen.
		/// </summary>
		Top,

		/// <summary>
		/// Positioned at the bottom of the screen.
		/// </summary>
		Bottom,

		/// <summary>
		/// Positioned at the top left of the screen.
		/// </summary>
		TopLeft,

		/// <summary>
		/// Positioned at the top right of the screen.
		/// </summary>
		TopRight,

		/// <summary>
		/// Positioned at the bottom left of the screen.
		/// </summary>
		BottomLeft,

		/// <summary>
		/// Positioned at the bottom right of the screen.
		/// </summary>
		BottomRight,

		/// <summary>
		/// Centered at screen.
		/// </summary>
		Center
	}
}
