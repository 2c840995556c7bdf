/*
 * Holds a serialized list of object references and renames its GameObject on Reset.
 */
using System;
using UnityEngine;

namespace UtilityBox
{
    public class BookmarkAsset : MonoBehaviour
    {
        [SerializeField] private UnityEngine.Object[] _assetReference;

        void Reset()
        {
            this.gameObject.name = "BookmarkAsset";
        }
    }
}
