// Stands in for the Google Analytics plugin for Unity: TransactionHitBuilder, the builder of an e-commerce transaction hit.

/// <summary>
/// An e-commerce transaction. The game only names it (CGAReportRule.LogTransaction takes one and does not send it),
/// so only the shared part of a builder is here.
/// </summary>
public class TransactionHitBuilder : HitBuilder<TransactionHitBuilder>
{
	public override TransactionHitBuilder GetThis()
	{
		return this;
	}
}
