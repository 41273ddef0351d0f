using System;
using System.Diagnostics;

namespace SolteRex.Charting
{
    /// <summary>
    /// Представляет интервал с минимальным и максимальным значениями.
    /// </summary>
    /// <typeparam name="T">
    /// Тип координат. В качестве типа рекомендуется использовать Double, Int32 или DateTime.
    /// </typeparam>
    [Serializable]
    [DebuggerDisplay("{Min} — {Max}")]
    public struct Range<T> : IEquatable<Range<T>>
    {
        private readonly T min;
        private readonly T max;

        /// <summary>
        /// Возвращает нижнюю границу.
        /// </summary>
        public T Min
        {
            get { return min; }
        }

        /// <summary>
        /// Возвращает верхнюю границу.
        /// </summary>
        public T Max
        {
            get { return max; }
        }

        /// <summary>
        /// A range counts as empty when both bounds are equal, even if it is otherwise valid.
        /// </summary>
        public bool IsEmpty
        {
            get { return min.Equals(max); }
        }

        /// <summary>
        /// Инициализирует экземпляр.
        /// </summary>
        /// <param name="min">Нижняя граница.</param>
        /// <param name="max">Верхняя граница.</param>
        public Range(T min, T max)
        {
            this.min = min;
            this.max = max;
        }



        /// <summary>
        /// Возвращает true, если значения границ второго интервала равны соответствующим значениям границ первого интервала.
        /// </summary>
        public static bool operator ==(Range<T> first, Range<T> second)
        {
            // Uses Equals on the bounds, so a reference-type T with a null min throws here.
            return first.min.Equals(second.min) && first.max.Equals(second.max);
        }

        /// <summary>
        /// Возвращает true, если хотя бы одно из значений границ второго интервала не равно соответствующему значению границ первого интервала.
        /// </summary>
        public static bool operator !=(Range<T> first, Range<T> second)
        {
            // True when either bound differs, the exact negation of ==.
            return !first.min.Equals(second.min) || !first.max.Equals(second.max);
        }

        public override bool Equals(object obj)
        {
            if (obj is Range<T>)
            {
                Range<T> range = (Range<T>)obj;
                return min.Equals(range.min) && max.Equals(range.max);
            }
            return false;
        }

        public override int GetHashCode()
        {
            // XOR of the bounds makes a range and its swap (a,b)/(b,a) hash alike, and every empty
            // range hash to 0.
            return min.GetHashCode() ^ max.GetHashCode();
        }

        public override string ToString()
        {
            return string.Format("{0} — {1}", min, max);
        }

        public bool Equals(Range<T> other)
        {
            return this == other;
        }
    }
}
