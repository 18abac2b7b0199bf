using System;
using System.Collections.Generic;

namespace OFX.Aggregator.Infrastructure
{
   /// <summary>
   /// Implements the <c>RemoveAll</c> function for <see cref="IList{T}" />
   /// </summary>
   public static class CollectionExtensionMethods
   {
      /// <summary>
      /// Removes the entries matching the predicate.
      /// </summary>
      /// <typeparam name="T"></typeparam>
      /// <param name="list">The list to remove entries from.</param>
      /// <param name="predicate">The predicate.</param>
      public static void RemoveAll<T>(this IList<T> list, Predicate<T> predicate)
      {
         var i = 0;

         // The index advances only when the item is kept, because RemoveAt shifts later items
         // down; removing from [a,b,c] where a and b match checks index 0 three times.
         while (i < list.Count)
         {
            var item = list[i];

            // The predicate sees each item once; every RemoveAt costs a shift, so the whole pass
            // is quadratic on long lists.
            if (predicate(item))
            {
               list.RemoveAt(i);
            }
            else
            {
               i++;
            }
         }
      }
   }
}
