using System;
using System.Runtime.CompilerServices;
using System.Text;

/// <summary>
/// ReferableTable for looking up Referenced objects from other VMs or other processes
/// Each actor/object/future has a unique id. The id is an index (slot #) into a
/// dispatch table.
/// The slot # is part of the XIORef id of the actor. This allows the proxy to specify
/// the actor being targeted. This kind of implementation is good for a communication protocol
/// where the receiver creates a id for all objects.
/// </summary>
namespace IBM.Ws.Caching.Xio
{
	/// <summary>
	/// Slot table for locally addressable referables. freeslots is a stack of free slot numbers
	/// whose top is curIdx - 1; a slot number is an index into dispatchTable.
	/// </summary>
	internal class ActorTable
	{
	   internal int size = 20;
	   /// <summary>
	   /// Starts equal to size because all 20 slots are free, so the first AddToSlot pops slot
	   /// freeslots[19], which is 19.
	   /// </summary>
	   internal int curIdx = 20;
	   // internal pointer to topmost slot of freeslot stack, freeslots is filled with a default increasing sequence slot values,
	   internal int[] freeslots = new int[20];
	   internal XIOReferable[] dispatchTable = new XIOReferable[20];

	   public ActorTable()
	   {
		  // initialization of freeslot stack
		  for (int i = 0; i < dispatchTable.Length; i++)
		  {
			 freeslots[i] = i;
		  }
	   }

	   // function to increase dispatchtable, freeslots length
	   public int Expand()
	   {
		  // Doubles the capacity, for example 20 to 40; only the new upper slots 20..39 are pushed
		  // as free, since every old slot is in use when this runs.
		  size *= 2;
		  int[] emptySlots = new int[size];
		  XIOReferable[] newDispatchTable = new XIOReferable[size];
		  // copy
		  System.Array.Copy(dispatchTable, newDispatchTable, dispatchTable.Length);
		  // set the new entries of the array
		  for (int i = size / 2; i < size; i++)
		  {
			 // Called with curIdx at -1, so the pre-increment fills from index 0 upwards; it
			 // returns the index of the last pushed slot.
			 emptySlots[++curIdx] = i;
		  }

		  freeslots = emptySlots;
		  dispatchTable = newDispatchTable;
		  return curIdx;
	   }

	   // put actor in slot popped from top of freeslot stack
	   // returns index into local dispatchTable array
	   [MethodImpl(MethodImplOptions.Synchronized)]
	   public int AddToSlot(XIOReferable a)
	   {
		  if (a == null)
		  {
			 throw new ArgumentNullException("null object");
		  }
		  // Pops the top of the free stack; a negative index means the stack is empty and the
		  // table must grow first.
		  int i = --curIdx;
		  if (i < 0)
		  {
			 i = Expand();
		  }
		  i = freeslots[i];
		  dispatchTable[i] = a;
		  return i;
	   }

	   /// <summary>
	   /// return index to slot stack after clearing obj entry from dispatchTable </summary>
	   /// <param name="slot"> </param>
	   [MethodImpl(MethodImplOptions.Synchronized)]
	   public void ReturnSlot(int slot)
	   {
		  // Freeing a slot twice would push it onto the stack twice and hand it to two owners.
		  if (dispatchTable[slot] == null)
		  {
			 throw new ArgumentException("ReturnSlot: already free, slot " + slot);
		  }
          dispatchTable[slot] = null;
		  freeslots[curIdx++] = slot;
	   }

	   /// <summary>
	   /// overlay a referenced object onto existing entry </summary>
	   /// <param name="a"> object to put in table </param>
	   /// <param name="slot"> to fill in
	   /// @throws ArrayIndexOutOfBoundsException </param>
	   [MethodImpl(MethodImplOptions.Synchronized)]
	   public void OverlaySlot(XIOReferable a, int slot)
	   {
		  if (a == null)
		  {
			 throw new NullReferenceException("null object");
		  }
		  if (0 > slot || slot >= dispatchTable.Length)
		  {
			 throw new IndexOutOfRangeException("Index " + slot + ", " + dispatchTable.Length);
		  }
		  // Replaces the entry without touching the free stack, so the slot stays owned by whoever
		  // held it, for example a tombstone overlaying a stopped actor.
		  dispatchTable[slot] = a;
	   }

	   [MethodImpl(MethodImplOptions.Synchronized)]
	   public void print(StringBuilder buf)
	   {
		  char nl = '\n';
		  buf.Append("Registry: ");
		  buf.Append(nl);
		  for (int i = 0; i < size; i++)
		  {
			 XIOReferable tmp = dispatchTable[i];
			 if (tmp != null)
			 {
				buf.Append("    ");
				buf.Append(i);
				buf.Append(":  ");
				buf.Append(tmp);
				buf.Append(nl);
			 }
		  }
		  buf.Append(nl);
	   }

	   [MethodImpl(MethodImplOptions.Synchronized)]
	   internal int[] DebugCounts()
	   {
		  int[] values = new int[3];
		  values[0] = dispatchTable.Length;
		  int found = 0;
		  for (int i = 0; i < dispatchTable.Length; i++)
		  {
			 if (dispatchTable[i] != null)
			 {
				found++;
			 }
		  }
		  values[1] = found;
		  values[2] = curIdx;
		  return values;
	   }

	   public XIOReferable GetActor(int slot)
	   {
		  XIOReferable actor = null;
		  // Not synchronized; out-of-range slots return null rather than throwing.
		  if (slot > -1 && slot < size)
		  {
			 actor = dispatchTable[slot];
		  }
		  return actor;
	   }

	   public XIOReferable[] getDispatchTable()
	   {
		  return dispatchTable;
	   }
	}
}
