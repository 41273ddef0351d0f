using System;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс математических операций.
    /// </summary>
    public class MathEx
    {
        /// <summary>
        /// Получить адрес, кратный заданному размеру блока.
        /// </summary>
        /// <param name="addr">Исходный адрес.</param>
        /// <param name="blockSize">Размер блока. </param>
        /// <returns>Адрес, выровненный по длине блока.</returns>
        public static UInt32 GetAlignAddr(UInt32 addr, int blockSize)
        {
            // Rounds down to a multiple of blockSize. For example, 0x1234 with a block of 0x100
            // gives 0x1200. A blockSize of 0 throws DivideByZeroException.
            uint res1 = (uint)((long)addr / blockSize);
            res1 = (uint)((long)res1 * blockSize);
            return res1;
        }
    }
}
