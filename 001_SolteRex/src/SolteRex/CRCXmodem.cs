using System;

namespace SolteRex
{
    //===========================================================================
    /// <summary>
    /// Класс расчета контрольной суммы CRC XMODEM
    /// </summary>
    public class CRCXmodem
    {
        /// <summary>
        /// Вычислить CRC XMODEM для блока памяти.
        /// </summary>
        /// <param name="arr">Блок памяти</param>
        /// <param name="index">Начальное смещение</param>
        /// <param name="size">Длина блока</param>
        /// <returns>Контрольная сумма блока памяти.</returns>
        public static UInt16 Get(byte[] arr, int index, int size)
        {
            // MSB-first CRC with polynomial 0x1021, initial value 0 and no final XOR. Size 0
            // returns 0. The bytes read are arr[index] through arr[index + size - 1], and they
            // must lie inside arr.
            UInt16 crc = 0;
            for (;size > 0;size--)
            {
                // Each byte enters the high half of the register before its eight shift steps.
                crc = (UInt16)(crc ^ (UInt16)(arr[index++]<<8));
                for (uint i=0; i<8; i++)
                {
                    if ((crc & 0x8000) != 0)
                    {
                        crc = (UInt16)((crc<<1) ^ 0x1021);
                    }
                    else
                    {
                        crc = (UInt16)(crc << 1);
                    }

                }
            }
            return crc;
        }
        /// <summary>
        /// Вычислить CRC XMODEM для блока памяти.
        /// </summary>
        /// <param name="arr">Блок памяти</param>
        /// <returns>Контрольная сумма блока памяти.</returns>
        public static UInt16 Get(byte[] arr)
        {
            // A null arr throws when its Length is read.
            return Get(arr, 0, arr.Length);
        }        
    }
}
