// Stand-in for Unity USD's Unity.Formats.USD.UsdAsset (USD importer package): the component that marks the root of an imported USD asset.
using UnityEngine;

namespace Unity.Formats.USD
{
    public class UsdAsset : MonoBehaviour
    {
    }
}
