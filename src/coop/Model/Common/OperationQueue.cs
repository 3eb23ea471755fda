/*
 * Runs queued actions from Update once their delay has passed since they were added. Every access
 * to the list is locked, so producers on other threads and the Update loop never touch it at the
 * same time.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class OperationQueue : MonoBehaviour
{
    private struct Operation
    {
        public DateTime Time;
        public Action Action;
        public TimeSpan Delay;
    }

    private List<Operation> _waitingOperations = new List<Operation>();

    public void AddOperation(Action operation, TimeSpan delay)
    {
        lock (_waitingOperations)
        {
            // Stamped with DateTime.Now, so delays are measured in wall-clock time, not game time.
            _waitingOperations.Add(new Operation() { Time = DateTime.Now, Action = operation, Delay = delay });
        }
    }

    public void AddOperation(Action operation)
    {
        // A zero delay runs the action on the next Update.
        AddOperation(operation, TimeSpan.Zero);
    }

    void Update()
    {
        lock (_waitingOperations)
        {
            var now = DateTime.Now;

            // The count is taken before the loop and i only advances past kept entries. Actions
            // queued by a running action land beyond the count and wait until the next frame; the
            // same thread can reenter the lock.
            var condition = _waitingOperations.Count;
            for (var i = 0; i < condition;)
            {
                var operation = _waitingOperations[i];
                if (now - operation.Time >= operation.Delay)
                {
                    // Exceptions from an action are swallowed, and the action is still removed.
                    try
                    {
                        operation.Action();
                    }
                    catch (Exception)
                    {
                    }

                    _waitingOperations.RemoveAt(i);
                    --condition;
                }
                else
                {
                    ++i;
                }
            }
        }
    }
}
