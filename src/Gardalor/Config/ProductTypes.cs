namespace Gardalor.Config
{
    /// <summary>
    /// Zero is Unknown, so an unset value matches no product.
    /// </summary>
    public enum ProductTypes
    {
        Unknown   = 0,

        Mc        = 1,

        CALLEVEL       = 2, // Старый продукт

        McBeward  = 3, // Tvt (Beward)

        McDahua   = 4, // Dahua

        McAxis    = 5, // ONVIF server

        McBosch   = 6, // Bosch DVR

        Lornelio  = 7
    }

}
