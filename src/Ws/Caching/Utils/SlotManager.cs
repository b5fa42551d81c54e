using System;
using System.Collections.Generic;

namespace IBM.Ws.Caching.Utils
{
   /// <summary>
   /// This class will track used slots per a given name
   /// </summary>
   sealed class SlotManager
   {
      /// <summary>
      /// a map of names to assigned slots
      /// </summary>
      private IDictionary<String, Int32> assignedSlots;

      internal SlotManager()
      {
         this.assignedSlots = new Dictionary<string, int>();
      }

      /// <summary>
      /// Reserve the unassigned slot for the given name
      /// </summary>
      [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
      internal Int32 reserveSlot( String name )
      {
         // The first reservation for a name gets 0, each later one the previous slot plus 1.
         int nextSlot = 0;
         if ( this.assignedSlots.TryGetValue( name, out nextSlot ))
         {
            ++nextSlot;
         }
         this.assignedSlots[name] = nextSlot;
         return nextSlot;
      }
   }
}
