/*
 * Lets a GameObject carry StarsSpawner data through the generic AutoAuthoring base; its OnEnable
 * is empty.
 */
using AutoAuthoring;
using Components;
using Unity.Entities;

namespace Baking.AutoAuthoring
{
    public class StarsSpawnerAuthoring : AutoAuthoring<StarsSpawner>
    {
        private void OnEnable()
        {
        }
    }
}
