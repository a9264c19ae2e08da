/*
 * Keeps a plain integer reference count that subclasses raise with incRef and lower with unref,
 * which returns the count left.
 */
namespace ELVEVIO {
    public class elvevioRefObject {
        protected int m_refCount = 0;

        protected elvevioRefObject() {
        }

        protected elvevioRefObject(elvevioRefObject pObj) {
        }

        public virtual void incRef() {
            ++m_refCount;
        }

        public virtual int unref() {
            --m_refCount;
            return m_refCount;
        }
    };
}
