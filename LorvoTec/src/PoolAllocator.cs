using System.Collections.Generic;

namespace LorvoTec
{
    //! keeps released items to hand out again, so steady use makes no garbage
    public class PoolAllocator<T> where T : new()
    {
        //! items ready to hand out
        Stack<T> m_Free;

        //! how many items to make when the pool runs dry
        int m_GrowSize;

        //! items handed out and not released
        int m_Allocated;

        //! ctor: makes InitialSize items now, and GrowSize more each time it runs dry
        public PoolAllocator(int InitialSize, int GrowSize)
        {
            m_Free = new Stack<T>(InitialSize);
            m_GrowSize = GrowSize;
            m_Allocated = 0;
            Grow(InitialSize);
        }

        //! hand out an item
        public T Allocate()
        {
            if (m_Free.Count == 0)
            {
                Grow(m_GrowSize);
            }
            m_Allocated++;
            return m_Free.Pop();
        }

        //! take an item back
        public void Release(T Item)
        {
            m_Allocated--;
            m_Free.Push(Item);
        }

        //! items handed out and not released
        public int Allocated
        {
            get { return m_Allocated; }
        }

        //! items ready to hand out
        public int FreeItemsCount
        {
            get { return m_Free.Count; }
        }

        //! make Count new items
        void Grow(int Count)
        {
            for (int i = 0; i < Count; i++)
            {
                m_Free.Push(new T());
            }
        }
    }
}
