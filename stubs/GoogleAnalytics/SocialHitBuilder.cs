// Stands in for the Google Analytics plugin for Unity: SocialHitBuilder, the builder of a social interaction hit.

/// <summary>
/// A social interaction. The game only names it (CGAReportRule.LogSocial takes one and does not send it),
/// so only the shared part of a builder is here.
/// </summary>
public class SocialHitBuilder : HitBuilder<SocialHitBuilder>
{
	public override SocialHitBuilder GetThis()
	{
		return this;
	}
}
