/*
 * Builds one view per item of a bound collection and acts as the view factory for an
 * IDynamicController on the same object. Start checks the template and the controller and picks
 * either a shared pool or a local view pool. It then fills the binding list with a
 * ListDynamicBinding and, when CollectionViewPath is set, a one-way-to-source binding that exports
 * the collection view. After initialising the controller it registers the list with the data
 * context and subscribes to the context source's PropertyChanged. The controller obtains and
 * returns item views through CreateItemView and ReleaseItemView. _listContentInitialized fires
 * when the source reports a change to the collection property.
 */
using Peppermint.DataBinding;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace CalriNia.ARES.Runtime.GlobalGUI.DataBinding.Binders
{
    public class SpaceListDynamicBinder : ListEntriesProvider, IDynamicViewFactory
    {
        public BindingPath CollectionPath;

        public BindingPath CollectionViewPath;

        public GameObject ViewTemplate;
        public Transform Container;
        public bool UsePool;

        [SerializeField]
        [Tooltip("Gets triggered if the bound List is set or is overwritten with new entries.")]
        [UnityEngine.Space(5f)]
        private UnityEvent _listContentInitialized;

        private IDataContext _dataContext;
        private IDynamicController _dynamicController;
        private IViewPool _viewPool;
        private int _viewIndex;
        private INotifyPropertyChanged _notifyInterface;


        /// <summary>
        /// All bindings are kept in one list so they are added to and removed from the data context
        /// together.
        /// </summary>
        readonly List<IBinding> _bindingList = new List<IBinding>();
        public ListDynamicBinding ListDynamicBinding { get; private set; }

        public override bool IsInitialized
        {
            get { return ListDynamicBinding.IsBound; }
        }

       

        /// <summary>
        /// Reports 0 until the list binding is bound, for example while no source object has been
        /// supplied.
        /// </summary>
        public override int Count
        {
            get
            {
                if (!IsInitialized)
                    return 0;
                return ListDynamicBinding.ItemsSource.Count;
            }
        }

        /// <summary>
        /// A collection view exists only when CreateBinding called CreateCollectionView, which
        /// happens when CollectionViewPath has a selected path.
        /// </summary>
        public ICollectionView CollectionView => ListDynamicBinding.CollectionView;

        void Start()
        {
            if (ViewTemplate.GetComponent<IDataContext>() == null)
            {
                Debug.LogError("ViewTemplate need IDataContext component", this.gameObject);
                return;
            }
            _dynamicController = GetComponent<IDynamicController>();
            if (_dynamicController == null)
            {
                Debug.LogError(name + " needs a IDynamicController component", this.gameObject);
                return;
            }

            // With UsePool the view pool comes from ViewPoolManager, keyed by the template.
            // Otherwise a pool is created on this transform.
            if (UsePool)
            {
                _viewPool = ViewPoolManager.Instance.GetViewPool(ViewTemplate);
            }
            else
            {
                _viewPool = LocalViewPool.Create(this.transform);
            }

            // The order matters. CreateBinding fills _bindingList, AddBinding then registers it
            // and sets _dataContext, and the subscription step reads _dataContext.Source.
            CreateBinding();
            BindingUtility.AddBinding(_bindingList, transform, ref _dataContext);
            RegisterForPropertyUpdatedEvent();
        }


        private void RegisterForPropertyUpdatedEvent()
        {
            // The handler is attached to the source present at Start, and only if that source
            // implements INotifyPropertyChanged.
            if (_dataContext?.Source != null)
            {
                _notifyInterface = _dataContext.Source as INotifyPropertyChanged;

                if (_notifyInterface != null)
                {
                    _notifyInterface.PropertyChanged += DataContextSource_PropertyChanged;
                }
            }
        }

        private void DataContextSource_PropertyChanged(object sender, string propertyName)
        {
            // Notifications from any object other than the current context source are ignored.
            if (sender != _dataContext.Source)
            {
                return;
            }
            // A null propertyName passes through, so a change notice without a property name also
            // raises the event. A named change to any other property is ignored.
            string replacementPropertyName = BindingUtility.GetPropertyName(CollectionPath.SelectedPath);
            if (propertyName != null && replacementPropertyName != propertyName)
            {
                return;
            }
            OnListContentInitialized();
        }
        private void OnListContentInitialized()
        {
            _listContentInitialized?.Invoke();
        }

        void OnDestroy()
        {
            if (_notifyInterface != null)
            {
                _notifyInterface.PropertyChanged -= DataContextSource_PropertyChanged;
            }

            // The bindings are removed only while the data context is still bound.
            if (_dataContext?.IsBound != true)
            {
                return;
            }
            BindingUtility.RemoveBinding(_bindingList, _dataContext);
        }

        void CreateBinding()
        {
            // Clearing first stops a repeated call from registering duplicate bindings.
            _bindingList.Clear();

            ListDynamicBinding = new ListDynamicBinding(CollectionPath.SelectedPath, this);
            _bindingList.Add(ListDynamicBinding);

            if (!string.IsNullOrEmpty(CollectionViewPath.SelectedPath))
            {
                ListDynamicBinding.CreateCollectionView();
                // OneWayToSource pushes this component's CollectionView into the source property
                // at CollectionViewPath, instead of reading from it.
                var collectionViewBinding = new Binding(CollectionViewPath.SelectedPath, this, nameof(CollectionView), Binding.BindingMode.OneWayToSource);
                collectionViewBinding.SetFlags(Binding.ControlFlags.DisableConversion);
                _bindingList.Add(collectionViewBinding);
            }

            InitDynamicController();
        }

        private void InitDynamicController()
        {
            // This must follow the creation of ListDynamicBinding, because the controller receives
            // that binding's accessor together with the view template.
            _dynamicController.Init(ListDynamicBinding.DynamicBindingAccessor, ViewTemplate);
        }

        public GameObject CreateItemView(object item)
        {
            // Pooled instances may come back inactive, and they are activated below. In the editor
            // each instance is named after the template with a running counter, such as "Row 0"
            // and "Row 1", and the counter is never reset.
            GameObject viewInstance = _viewPool.GetViewObject(ViewTemplate);
            if (Application.isEditor)
            {
                viewInstance.name = string.Format("{0} {1}", ViewTemplate.name, _viewIndex++);
            }
            // Passing false keeps the view's local position, rotation and scale instead of its
            // world placement.
            viewInstance.transform.SetParent(Container, false);
            viewInstance.transform.SetAsLastSibling();

            if (!viewInstance.activeSelf)
            {
                viewInstance.SetActive(true);
            }
            return viewInstance;
        }

        public void ReleaseItemView(GameObject view)
        {
            _viewPool.ReleaseViewObject(view);
        }

        public void UpdateView()
        {
            _dynamicController.UpdateView();
        }
        public void GetDynamicItems(List<object> dynamicList)
        {

            // The caller's list is cleared first, so it holds only the controller's current items.
            dynamicList.Clear();
            _dynamicController.GetDynamicItems(dynamicList);
        }


    }
}
