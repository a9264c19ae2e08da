/*
 * Empty class with only a public parameterless constructor.
 */
namespace Escape
{
    class CustomActionConstants
    {
        public CustomActionConstants()
        {
        }
    }
}
