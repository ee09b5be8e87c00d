/*
 * Keeps an ordered list of change trackers and reports whether any has changed or which ones have,
 * leaving accepting and rejecting to the callers.
 */
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace QuareFen.Presentation.Settings
{
    public class ChangeTrackingCollection : IEnumerable<IChangeTracking>
    {
        /// <summary>
        /// Duplicates are allowed, and Remove takes out only the first occurrence, as
        /// List&lt;T&gt;.Remove does.
        /// </summary>
        private readonly List<IChangeTracking> changeTrackings = new List<IChangeTracking>();

        public void Add(IChangeTracking changeTracking)
        {
            changeTrackings.Add(changeTracking);
        }

        public void Remove(IChangeTracking changeTracking)
        {
            changeTrackings.Remove(changeTracking);
        }

        public bool HasChanges()
        {
            // Stops at the first changed tracker, so later trackers are not queried.
            for (int i = 0; i < changeTrackings.Count; i++)
            {
                if (changeTrackings[i].IsChanged)
                {
                    return true;
                }
            }

            return false;
        }

        public IEnumerator<IChangeTracking> GetEnumerator()
        {
            return changeTrackings.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IEnumerable<IChangeTracking> SelectOnlyChanged()
        {
            // Yields lazily through an index loop, so IsChanged is read only as the caller
            // advances. Accepting a tracker during the loop does not disturb it, but adding or
            // removing trackers meanwhile shifts the indices.
            for (int index = 0; index < changeTrackings.Count; index++)
            {
                if (changeTrackings[index].IsChanged)
                {
                    yield return changeTrackings[index];
                }
            }
        }
    }
}
