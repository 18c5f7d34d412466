/*
 * Monitoring grid layouts as int values; GridTypeUnknown is 0 and so the default.
 */
namespace Gardalor.Config
{
    /// <summary>
    /// Сетка для мониторинга
    /// </summary>
    public enum GridTypes : int
    {
        GridTypeUnknown = 0,
        /// <summary>
        /// Apart from GridType5 and GridType262, a name with a single count has that count as its
        /// value. For example, GridType25 = 0x19 = 25 and GridType256 = 0x100 = 256.
        /// </summary>
        GridType1 = 0x00000001,
        GridType2 = 0x00000002,
        GridType3 = 0x00000003,
        GridType4 = 0x00000004,
        /// <summary>
        /// GridType5, GridType262 and the layouts named by two dimensions take the values 1006 to
        /// 1011, 1051 and 1111. No counted layout up to 256 uses these values, so all members stay
        /// distinct.
        /// </summary>
        GridType5 = 1011,
        GridType5X1 = 1051,
        GridType3x2 = 0x000003ee,//1006
        GridType6 = 0x00000006,
        GridType7 = 0x00000007,
        GridType4x2 = 0x000003F0,//1008
        GridType8 = 0x00000008,
        GridType9 = 0x00000009,
        GridType10 = 0x0000000A,
        GridType12 = 0x0000000C,
        GridType13 = 0x0000000D,
        GridType16 = 0x00000010,
        GridType17 = 0x00000011,
        GridType20 = 0x00000014,
        GridType24 = 0x00000018,
        GridType25 = 0x00000019,
        GridType30 = 0x0000001E,
        GridType36 = 0x00000024,
        GridType42 = 0x0000002A,
        GridType49 = 0x00000031,
        GridType56 = 0x00000038,
        GridType64 = 0x00000040,
        GridType81 = 0x00000051,
        GridType100 = 0x00000064,
        GridType110 = 0x0000006E,
        GridType1x4 = 0x000003EF,//1007
        GridType150 = 0x00000096,
        GridType168 = 0x000000A8,
        GridType182 = 0x000000B6,
        GridType204 = 0x000000CC,
        GridType224 = 0x000000E0,
        GridType240 = 0x000000F0,
        GridType256 = 0x00000100,
        GridType262 = 1009,
        GridType2X4 = 1010,
        GridType12X11 = 1111,
    }
}
