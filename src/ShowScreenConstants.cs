/*
 * Declares an empty internal class with no members.
 */
using ELVEVIO;

namespace Escape
{
    class ShowScreenConstants
    {
    }
}
