/*
 * Two integration event kinds and a callback taking just the kind.
 */
namespace ValsaNex
{
	public enum IntegrationEventTyp
	{
		ActiveRegular,
		ActiveStrelecOrAstra,
	}

	public delegate void IntegrationCallback(IntegrationEventTyp typ);
}
