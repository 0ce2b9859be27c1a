/*
 * A binary min-heap of TrafficLineGroup ordered by AStarCost. It is stored in a List but indexed
 * from 1: node i has children 2i and 2i+1 and parent i/2, and each is read at list index one
 * lower. Insert sifts a new element up, Heapify sifts one down, BuildHeap orders a starting set
 * bottom-up, and RemoveRoot returns the element at list index 0.
 */
using System.Collections.Generic;
using UnityEngine;

namespace ParkingGame.Traffic_v2
{
  public class PriorityQueue
  {
    public List<TrafficLineGroup> heap = new List<TrafficLineGroup>();

    public PriorityQueue(List<TrafficLineGroup> startingSet)
    {
      if (startingSet != null)
      {
        heap.AddRange(startingSet);
        BuildHeap();
      }
    }

    public PriorityQueue()
    {
    }

    public void Clear()
    {
      heap.Clear();
    }

    /// <summary>
    /// a is a 1-based node index. If the cheaper child costs less than the node, the two are
    /// swapped and the check repeats from the child's slot. On ties the node stays, because the
    /// comparison is strict.
    /// </summary>
    public void Heapify(int a)
    {
      int min = a;
      if (2 * a <= heap.Count)
      {
        if (heap[(2 * a) - 1].AStarCost < heap[min - 1].AStarCost)
        {
          min = 2 * a;
        }
      }
      if (2 * a + 1 <= heap.Count)
      {
        if(heap[(2 * a) - 1 + 1].AStarCost < heap[min - 1].AStarCost)
        {
          min = 2 * a + 1;
        }
      }

      if(min != a)
      {
        //swap
        TrafficLineGroup tmp = heap[a - 1];
        heap[a - 1] = heap[min - 1];
        heap[min - 1] = tmp;
        Heapify(min);
      }
    }

    public void BuildHeap()
    {
      // Visits nodes Count down to 1.
      for(int i = heap.Count - 1; i >= 0; i--)
      {
        this.Heapify(i + 1);
      }
    }

    public void Insert(TrafficLineGroup element)
    {
      heap.Add(element);
      int index = heap.Count;
      // Example: with three elements already, the new one is 1-based index 4. It is compared with
      // parent 4/2 = 2, at list index 1, and after a swap it is compared with index 1.
      while (index > 1 && heap[index - 1].AStarCost < heap[index/2 - 1].AStarCost)
      {
        TrafficLineGroup tmp = heap[index - 1];
        heap[index - 1] = heap[index / 2 - 1];
        heap[index / 2 - 1] = tmp;
        index /= 2;
      }
    }

    /// <summary>
    /// Throws on an empty heap, since heap[0] is read first. With two or more left after the
    /// removal, the last element is moved to the front and sifted down from node 1.
    /// </summary>
    public TrafficLineGroup RemoveRoot()
    {
      TrafficLineGroup root = heap[0];
      heap.RemoveAt(0);
      if (heap.Count > 1)
      {
        heap.Insert(0, heap[heap.Count - 1]);
        heap.RemoveAt(heap.Count - 1);
        this.Heapify(1);
      }
      return root;
    }

    public void PrintHeap()
    {
      if(heap.Count == 0)
      {
        return;
      }
      // Any cost below 1e10 replaces min. The second log shows whether the root holds the smallest
      // cost.
      float min = 10000000000;
      string values = string.Empty;
      for (int i = 0; i < heap.Count; i++)
      {
        values += heap[i].AStarCost + " ; ";

        if (min > heap[i].AStarCost)
        {
          min = heap[i].AStarCost;
        }
      }
      Debug.Log(values);
      Debug.Log((min == heap[0].AStarCost).ToString() + "    " + min + string.Empty);
    }
  }
}
