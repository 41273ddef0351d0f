/*
 * Callback type that receives the PartiteGroupControl involved and returns nothing.
 */
namespace ValsaNex
{
	public delegate void PartiteLinkClickHandler(PartiteGroupControl group);
}
