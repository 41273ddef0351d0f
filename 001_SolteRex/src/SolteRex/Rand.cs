using System;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс генератора случайных чисел.
    /// </summary>
    public class Rand
    {
        /// <summary>
        /// Текущее случайное число.
        /// </summary>
        public static readonly System.Random Value;
        //--------------------------------------------
        static Rand()
        {
            // This is the shared instance, and the Get overloads below use it.
            Value = new System.Random();
        }
        /// <summary>
        /// Получить случайное число в диапазоне min..max
        /// </summary>
        /// <param name="min">Минимальное значение</param>
        /// <param name="max">Максимальное значение</param>
        /// <returns>Случайное число от min до max - 1</returns>
        public static uint Get(uint min, uint max)
        {
            // The range runs from min inclusive to max exclusive, as with Random.Next. When min
            // equals max the result is min, and after the casts to int a min above max throws
            // ArgumentOutOfRangeException.
            int count;
            lock (Value)
            {
                count = Value.Next((int)min, (int)max);
            }
            return (uint)count;
        }
        //--------------------------------------------
        /// <summary>
        /// Получить случайное число в диапазоне 0..max
        /// </summary>
        /// <param name="max">Максимальное значение</param>
        /// <returns>Случайное число от 0 до max - 1</returns>
        public static uint Get(uint max)
        {
            return Rand.Get((uint)0, max);
        }
        //--------------------------------------------
        /// <summary>
        /// Получить случайное число.
        /// </summary>
        /// <returns>Случайное число</returns>
        public static uint Get()
        {
            // Gives 0 through 0x7ffffffe, since the upper bound is exclusive.
            return Rand.Get(0, 0x7fffffff);
        }
    }
}
