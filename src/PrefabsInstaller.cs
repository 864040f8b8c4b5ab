/*
 * Supplies the serialized butterfly parent Transform only to
 * AdUploadingSuccessButterflyController, so no other Transform injection receives it.
 */
using UnityEngine;

using Zenject;

public class PrefabsInstaller : MonoInstaller
{
    [SerializeField] private Transform _butterflaysParent;

    public override void InstallBindings()
    {
        Container.Bind<Transform>().FromInstance(_butterflaysParent).WhenInjectedInto<AdUploadingSuccessButterflyController>();
    }
}
