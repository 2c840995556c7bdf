/*
 * Keeps lists of shared content keyed by an integer. MapChanged fires with every record from all
 * lists flattened into one array whenever a list is added, set, removed, cleared or reports its
 * own change. Add, Remove, Clear and the indexer hide the Dictionary members so they can subscribe
 * to or unsubscribe from each list's ElementsChanged. Calls made through a Dictionary-typed
 * reference reach the base members and skip both the subscription and the event.
 */
using System;
using CalriNia.VeldeLin.Utilities.ListUtils;
using System.Collections.Generic;
using System.Linq;

namespace CalriNia.Services.MultiUser.FileSharing
{
    public class SharedContentArgs
    {
        public SharedContentMap Sender;

        public RemoteModelData[] Content;

        public SharedContentArgs(SharedContentMap map)
        {
            Sender = map;
        }
    }

    public class SharedContentMap : Dictionary<int, ListChangeObserver<RemoteModelData>>
    {
        public event Action<SharedContentArgs> MapChanged;

        protected string Name = "Shared content map";

        private MultiUserService _service;

        public new ListChangeObserver<RemoteModelData> this[int index]
        {
            get
            {
                if (!ContainsKey(index))
                {
                    // Reading a missing key goes through the setter, so it creates and subscribes
                    // an empty list and raises MapChanged before returning.
                    this[index] = new ListChangeObserver<RemoteModelData>();
                }

                return base[index];
            }
            set
            {
                base[index] = value;
                base[index].ElementsChanged += List_Changed;
                OnSharedContentChanged();
            }
        }

        public SharedContentMap(MultiUserService service)
        {
            _service = service;
        }

        public new void Add(int index, ListChangeObserver<RemoteModelData> value)
        {
            base.Add(index, value);
            base[index].ElementsChanged += List_Changed;
            OnSharedContentChanged();
        }

        public new void Remove(int index)
        {
            // A missing key throws from the base indexer before anything changes.
            base[index].ElementsChanged -= List_Changed;
            base.Remove(index);
            OnSharedContentChanged();
        }

        public new void Clear()
        {
            foreach (var key in Keys)
            {
                base[key].ElementsChanged -= List_Changed;
            }

            base.Clear();
            // Raised once after all lists are removed, with an empty Content array.
            OnSharedContentChanged();
        }

        private void List_Changed()
        {
            OnSharedContentChanged();
        }

        private void OnSharedContentChanged()
        {
            // A new array is built on every change, so handlers get their own array rather than a
            // live view of the lists.
            var allContent = Values.SelectMany(v => v).ToArray();
            var args = new SharedContentArgs(this) { Content = allContent };
            MapChanged?.Invoke(args);
        }
    }
}
