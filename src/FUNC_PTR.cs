using Escape;

namespace Escape
{
    // Quick little callback that can be called when a blob download is finished. It's just called
    // with the current object to modify.
    public delegate void FUNC_PTR(object sender);
}
