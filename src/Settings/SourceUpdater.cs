/*
 * Pairs each change tracker with an action that writes its value back to the source, and on update
 * runs the actions only for trackers that report a change. The collection and the dictionary are
 * kept in step by Add and Remove.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;

namespace QuareFen.Presentation.Settings
{
    public class SourceUpdater
    {
        private readonly ChangeTrackingCollection changeTrackings = new ChangeTrackingCollection();
        private readonly Dictionary<IChangeTracking, Func<object, CancellationToken, Task>> updateSourceMappings = new Dictionary<IChangeTracking, Func<object, CancellationToken, Task>>();

        public void Add(IChangeTracking changeTracking, Func<object, CancellationToken, Task> action)
        {
            changeTrackings.Add(changeTracking);
            // A tracker can be registered once; a second Add for the same tracker throws from the
            // dictionary.
            updateSourceMappings.Add(changeTracking, action);
        }

        public void Remove(IChangeTracking changeTracking)
        {
            changeTrackings.Remove(changeTracking);
            updateSourceMappings.Remove(changeTracking);
        }

        public async Task UpdateSourceAsync(object context, CancellationToken cancellationToken)
        {
            foreach (IChangeTracking changeTracking in changeTrackings.SelectOnlyChanged())
            {
                // Actions run one at a time, and a tracker is accepted only after its action
                // completes. If one throws, it and the ones after it stay changed and are written
                // again on the next call.
                await updateSourceMappings[changeTracking].Invoke(context, cancellationToken);
                changeTracking.AcceptChanges();
            }
        }

        public bool HasChanges()
        {
            return changeTrackings.HasChanges();
        }
    }
}
