/*
 * Pairs an untyped Info object with an integer MayorLabelsCount; both can be set freely.
 */
namespace SolteRex.Charting
{
    internal struct MayorLabelsInfo
    {
        public object Info
        {
            get;
            set;
        }

        public int MayorLabelsCount
        {
            get;
            set;
        }
    }
}
