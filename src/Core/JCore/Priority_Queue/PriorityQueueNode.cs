namespace JCore.Priority_Queue
{
	/// <summary>
	/// Base of the items a HeapPriorityQueue holds: the queue keeps the item's priority and its place in the heap
	/// on the item itself, so Contains and UpdatePriority need no search.
	/// </summary>
	public class PriorityQueueNode
	{
		/// <summary>
		/// Lower comes out first.
		/// </summary>
		public double Priority { get; internal set; }

		/// <summary>
		/// Order of insertion: among equal priorities the older item comes out first.
		/// </summary>
		internal long InsertionIndex { get; set; }

		/// <summary>
		/// Place in the heap (1-based); 0 when not queued.
		/// </summary>
		internal int QueueIndex { get; set; }
	}
}
