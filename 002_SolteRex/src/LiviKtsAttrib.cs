/*
 * Defines single-bit values at bits 6 through 9 (64, 128, 256 and 512), so any of them can be
 * combined with bitwise OR without overlap.
 */
namespace SolteRex
{
    public enum LiviKtsAttrib
    {
        [EnumText("Управление режимом")]
        CmdModeLock = 1 << 6,

        [EnumText("Управление режимом (принуждение)")]
        CmdModeForceLock = 1 << 7,

        [EnumText("Тревога длинным нажатием (~3с.)")]
        AlarmLock = 1 << 8,

        [EnumText("Тревога коротким нажатием (~0,2с.)")]
        AlarmShortLock = 1 << 9
    }
}
