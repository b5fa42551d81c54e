/*
 * Internal buffer contract with position, limit and capacity, flip and clear, relative and
 * absolute gets and puts, and access to the backing array and its offset. It also reports
 * read-only, direct and pooled state, and can be duplicated or released.
 */
namespace IBM.Ws.Caching.Utils
{
    internal interface XsByteBuffer
    {
        int position();

        void position(int position);

        int limit();

        void limit(int limit);

        int capacity();

        int remaining();

        byte[] array();

        int arrayOffset();

        void flip();

        void clear();

        int put(XsByteBuffer input);

        void put(byte[] bytes);

        void put(byte[] bytes, int offset, int size);

        void put(byte value);

        void release();

        byte @get(int index);

        byte @get();

        XsByteBuffer @get(byte[] dst, int offset, int length);

        bool hasArray();

        bool hasRemaining();

        bool isReadOnly();

        bool isDirect();

        bool isPooled();

        XsByteBuffer duplicate();
    }
}
