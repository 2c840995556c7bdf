using UnityEngine;
using Zenject;

namespace CalriNia.Player.Ares
{
    /// <summary>What a Zenject ZenjectBinding component on a context's object does: binds that component of the hierarchy by its
    /// own type in the context's container, before the context's other installers run.</summary>
    public class ZenjectBindingInstaller : MonoInstaller
    {
        public Component Component;

        public override void InstallBindings() => Container.Bind(Component.GetType()).FromInstance(Component);
    }
}
