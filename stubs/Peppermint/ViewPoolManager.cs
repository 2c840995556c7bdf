// Stand-in for Peppermint Data Binding's Peppermint.DataBinding.ViewPoolManager: one shared view pool per view template, kept across scenes.
using System.Collections.Generic;
using UnityEngine;

namespace Peppermint.DataBinding
{
    public class ViewPoolManager
    {
        static ViewPoolManager instance;

        readonly Dictionary<GameObject, LocalViewPool> pools = new Dictionary<GameObject, LocalViewPool>();
        Transform root;

        public static ViewPoolManager Instance => instance ??= new ViewPoolManager();

        public IViewPool GetViewPool(GameObject viewTemplate)
        {
            if (pools.TryGetValue(viewTemplate, out var pool)) return pool;
            if (root == null)
            {
                var go = new GameObject("ViewPoolManager");
                Object.DontDestroyOnLoad(go);
                root = go.transform;
                pools.Clear();
            }
            pool = LocalViewPool.Create(root);
            pools[viewTemplate] = pool;
            return pool;
        }
    }
}
