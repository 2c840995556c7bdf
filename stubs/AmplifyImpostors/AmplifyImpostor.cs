// Stand-in for Amplify Impostors' AmplifyImpostor (billboard impostor plug-in): the component that would swap a mesh for an impostor; it renders nothing here.
using UnityEngine;

namespace AmplifyImpostors
{
    public class AmplifyImpostor : MonoBehaviour
    {
    }
}
