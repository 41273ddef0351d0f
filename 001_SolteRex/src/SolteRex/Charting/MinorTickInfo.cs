/*
 * Holds an immutable pair: a double Value and a Tick of any type T. Only code in the same assembly
 * can create one, through the internal constructor, and ToString and the debugger view both show
 * it as "value @ tick".
 */
using System.Diagnostics;
namespace SolteRex.Charting
{
    [DebuggerDisplay("{Value} @ {Tick}")]
    public struct MinorTickInfo<T>
    {
        private readonly double value;
        private readonly T tick;

        public double Value
        {
            get { return value; }
        }

        public T Tick
        {
            get { return tick; }
        }

        internal MinorTickInfo(double value, T tick)
        {
            this.value = value;
            this.tick = tick;
        }

        public override string ToString()
        {
            return string.Format("{0} @ {1}", value, tick);
        }
    }
}
