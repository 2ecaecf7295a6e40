// Stands in for the Google Analytics plugin for Unity: ExceptionHitBuilder, the builder of an exception hit.

/// <summary>An exception: a description and whether it was fatal, both optional.</summary>
public class ExceptionHitBuilder : HitBuilder<ExceptionHitBuilder>
{
	private string exceptionDescription = string.Empty;
	private bool fatal = false;

	public string GetExceptionDescription()
	{
		return exceptionDescription;
	}

	public ExceptionHitBuilder SetExceptionDescription(string exceptionDescription)
	{
		if(exceptionDescription != null)
		{
			this.exceptionDescription = exceptionDescription;
		}
		return this;
	}

	public bool IsFatal()
	{
		return fatal;
	}

	public ExceptionHitBuilder SetFatal(bool fatal)
	{
		this.fatal = fatal;
		return this;
	}

	public override ExceptionHitBuilder GetThis()
	{
		return this;
	}
}
