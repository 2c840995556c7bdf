/*
 * Zenject installer that binds the serialized SelectionPanelMediator instance so other classes can
 * receive it by injection.
 */
using CalriNia.ARES.Systems.ObjectInteraction.Selection;
using UnityEngine;
using Zenject;

public class SelectionInstaller : MonoInstaller
{
    [SerializeField]
    private SelectionPanelMediator _selectionPanelMediator;

    public override void InstallBindings()
    {
        Container.Bind<SelectionPanelMediator>().FromInstance(_selectionPanelMediator);
    }
}
