/*
 * A MonoBehaviour with no members, so attaching it adds no behaviour.
 */
using CalriNia.ARES.Systems.SceneManagement;
using UnityEngine;
using Zenject;

namespace CalriNia.ARES.Systems.HandMenu
{
    public class MenusInvocationController : MonoBehaviour
    {
    }
}
