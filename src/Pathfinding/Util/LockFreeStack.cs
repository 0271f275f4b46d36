using UnityEngine;
using System.Threading;


namespace Pathfinding.Util {
	/* Lock free stack, (only one thread may pop any number of times, any number of - different - threads may push)
	 * Using busy waiting, but the wait should in theory be extremely short since only a couple of instructions are needed for each operation (on the order of 1 ns or so)
	 */
	public class LockFreeStack {
		/** Top of the stack */
		public Path head;
	
		/** Creates a new empty LockFreeStack */
		public LockFreeStack () {
			head = null;
		}
	
		/** Pushes a path on top of the stack. */
		public void Push (Path p) {
			while (true) {
				p.next = head;
				
				// p.next holds the head seen before the swap, and the swap only happens if head
				// still equals it; otherwise another push got in first and we retry.
				if (Interlocked.CompareExchange (ref head,p,p.next) == p.next) {
					break;
				}
			}
		}

		/** Pop all items/paths from the stack and return them as a linked list. */
		public Path PopAll () {
			// Detaches the whole chain at once and leaves the stack empty; the list runs newest
			// push first.
			return Interlocked.Exchange (ref head,null);
		}
	}
}
