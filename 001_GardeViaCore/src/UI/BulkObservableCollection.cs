/*
 * Extends ObservableCollection with a flag that drops change notifications, so AddRange can insert
 * many items silently and then raise a single Reset event. SuspendObservation and
 * ResumeObservation toggle the flag that OnCollectionChanged checks.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;

namespace GardeVia.Core.UI
{
    public class BulkObservableCollection<T> : ObservableCollection<T>
    {
        public bool IsObservationSuspended { get; private set; }

        public void SuspendObservation()
        {
            IsObservationSuspended = true;
        }

        public void ResumeObservation()
        {
            IsObservationSuspended = false;
        }

        public BulkObservableCollection() : base() { }

        public void AddRange(IEnumerable<T> list)
        {
            if (list == null)
                throw new ArgumentNullException();

            SuspendObservation();

            foreach (var item in list)
                Add(item);

            ResumeObservation();

            // Raised after resuming, or the override would drop it; Reset makes bound views reread
            // the whole list, so adding three items yields one event instead of three.
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (IsObservationSuspended == false)
                base.OnCollectionChanged(e);
        }
    }
}
