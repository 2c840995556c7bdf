// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.LocalViewPool: a view pool owned by one binder; released views wait inactive under its transform.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class LocalViewPool : IViewPool
    {
        readonly Transform root;
        readonly Dictionary<GameObject, Stack<GameObject>> free = new Dictionary<GameObject, Stack<GameObject>>();
        readonly Dictionary<GameObject, GameObject> templateOf = new Dictionary<GameObject, GameObject>();

        LocalViewPool(Transform root)
        {
            this.root = root;
        }

        public static LocalViewPool Create(Transform root) => new LocalViewPool(root);

        public GameObject GetViewObject(GameObject viewTemplate)
        {
            if (free.TryGetValue(viewTemplate, out var stack))
            {
                while (stack.Count > 0)
                {
                    var view = stack.Pop();
                    if (view != null) return view;
                }
            }
            var instance = Object.Instantiate(viewTemplate, root, false);
            templateOf[instance] = viewTemplate;
            return instance;
        }

        public void ReleaseViewObject(GameObject view)
        {
            if (view == null) return;
            if (!templateOf.TryGetValue(view, out var template))
            {
                Object.Destroy(view);
                return;
            }
            view.SetActive(false);
            view.transform.SetParent(root, false);
            if (!free.TryGetValue(template, out var stack)) free[template] = stack = new Stack<GameObject>();
            stack.Push(view);
        }
    }
}
