using System;

namespace GoogleMobileAds.Api
{
	/// <summary>
	/// Enum used in computing ad targeting information.
	/// </summary>
	public enum Gender
	{
		///<summary>Gender is unknown.</summary>
		Unknown,

		///<summary>Indicates male.</summary>
		Male,

		///<summary>Indicates female.</summary>
		Female,
	}
}
