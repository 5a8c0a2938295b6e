/*
 * Keeps a queue of reusable T values made by the subclass's Create. New dequeues the oldest item,
 * first creating cacheCount fresh ones if the queue is empty. Free puts items back with no cap or
 * duplicate check, so the queue can grow past cacheCount. PopulateCache only tops the queue up to
 * cacheCount.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Integrity.Utils
{
    public abstract class Factory <T> 
    {
        protected abstract T Create();
        
        private int cacheCount = 20;

        Queue<T> cache;

        public Factory() 
        {
            cache = new Queue<T>(cacheCount);            
        }

        public Factory(int cacheCount) 
        {
            this.cacheCount = cacheCount;
            cache = new Queue<T>(cacheCount);
        }


        public virtual void PopulateCache() 
        {
            if (cache.Count < cacheCount) 
            {
                // Example: with cacheCount 20 and 5 queued, dif is 15 and the queue ends at 20.
                int dif = cacheCount - cache.Count;
                for (int i = 0; i < dif; i++)
                {
                    cache.Enqueue(Create());
                }
            }
        }

        public virtual T New()
        {
            if (cache.Count == 0) 
            {
                // Refills a whole cacheCount, not one item; with 20, the call returns one and
                // leaves 19 queued.
                for (int i = 0; i < cacheCount; i++) 
                {
                    cache.Enqueue(Create());
                }                
            }
                       
            return cache.Dequeue();
        }

        public virtual void Free(T item)
        {
            cache.Enqueue(item);
        }

        public void FreeListItems(List<T> l) 
        {
            for (int i = 0; i < l.Count; i++) 
            {
                Free(l[i]);
            }
        }


        protected bool Contains(T o) 
        {
            bool contains = false;
            for (int i = 0; i < cache.Count; i++) 
            {
                if (cache.ElementAt(i).Equals(o))
                    contains = true;            
            }
            return contains;
        }
    }
}
