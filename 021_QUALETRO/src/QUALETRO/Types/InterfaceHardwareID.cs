/*
 * IDs for button LEDs, buttons and an LCD, plus action button numbers.
 */
namespace QUALETRO.Types
{
    public enum InterfaceHardwareID
    {
        /// <summary>
        /// The high bits give the kind (0x400 for LEDs, 0x800 for buttons, 0xC00 for the LCD) and
        /// the low bits give the index.
        /// </summary>
        ButtonLED0      = 0x400,
        ButtonLED1      = 0x401,
        ButtonLED2      = 0x402,
        ButtonLED3      = 0x403,
        ButtonLED4      = 0x404,
        ButtonLED5      = 0x405,
        ButtonBackLight = 0x406,
        Button0         = 0x800,
        Button1         = 0x801,
        Button2         = 0x802,
        Button3         = 0x803,
        Button4         = 0x804,
        Button5         = 0x805,
        LCD0            = 0xC00
    }

    public enum ActionButtonID
    {
        /// <summary>
        /// Invalid takes 0 and None takes 1, so Button1 is 2, not 1.
        /// </summary>
        Invalid,
        None,
        Button1,
        Button2,
        Button3,
        Button4
    }
}
