/*
 * Numeric font identifiers kept as short constants, numbered from zero.
 */
namespace Escape
{
    class FontConstants
    {
        public const short FONT_VERDANA20 = 0;
        public const short FONT_VERDANA20STROKED = 1;

        public FontConstants()
        {
        }
    }
}
