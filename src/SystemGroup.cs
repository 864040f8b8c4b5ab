/*
 * ECS system group that runs nothing until AppManager raises OnSceneInstantiated. SetSystems then
 * gets or creates seven star systems in this world, adds them to the group's update list and
 * switches updating on. The Preserve attributes keep Unity's code stripping from removing the
 * overrides.
 */
using DG.Tweening;
using Systems;
using Unity.Entities;
using UnityEngine.Scripting;

public class SystemGroup : ComponentSystemGroup
{
    private bool _isActive;
    [Preserve]
    protected override void OnCreate()
    {
        // The group must exist before AppManager.Awake raises the event, or it never activates.
        AppManager.OnSceneInstantiated += SetSystems;
        base.OnCreate();
    }

    private void SetSystems()
    {
        // GetOrCreateSystem reuses a system that already exists in the world instead of making a
        // second one.
        var starsSpawnerSystem = World.GetOrCreateSystem<StarsSpawnerSystem>();
        var mediaSpawnerSystem = World.GetOrCreateSystem<MediaSpawnerSystem>();
        var starDisablerSystem = World.GetOrCreateSystem<StarDisablerSystem>();
        var starEnablerSystem = World.GetOrCreateSystem<StarEnablerSystem>();
        var connectToParentSystem = World.GetOrCreateSystem<ConnectToParentSystem>();
        var starMovingSystem = World.GetOrCreateSystem<StarMovingSystem>();
        var starPositionChangeSystem = World.GetOrCreateSystem<StarPositionChangeSystem>();
        
        AddSystemToUpdateList(starsSpawnerSystem);
        AddSystemToUpdateList(mediaSpawnerSystem);
        AddSystemToUpdateList(starDisablerSystem);
        AddSystemToUpdateList(starEnablerSystem);
        AddSystemToUpdateList(connectToParentSystem);
        AddSystemToUpdateList(starMovingSystem);
        AddSystemToUpdateList(starPositionChangeSystem);
        _isActive = true;
    }

    [Preserve]
    protected override void OnUpdate()
    {
        // Until SetSystems has run, base.OnUpdate is skipped, so no child system updates.
        if (_isActive) base.OnUpdate();
    }

    [Preserve]
    protected override void OnDestroy()
    {
        AppManager.OnSceneInstantiated -= SetSystems;
    }
}
