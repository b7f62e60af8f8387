using System.Collections.Generic;

namespace GoogleMobileAds.Api.Mediation
{
	// This class represents the base class for every mediation extras object
	public abstract class MediationExtras
	{
		// AndroidMediationExtraBuilderClassName Property
		public abstract string AndroidMediationExtraBuilderClassName
		{ get; }

		// IOSMediationExtraBuilderClassName Property
		public abstract string IOSMediationExtraBuilderClassName
		{ get; }

		// Extras Property
		public Dictionary<string, string> Extras
		{ get; protected set; }
	}
}
