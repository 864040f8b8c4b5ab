/*
 * Lets a GameObject carry MediaSpawner data through the generic AutoAuthoring base; the empty
 * OnEnable gives the component Unity's enable checkbox.
 */
using AutoAuthoring;
using Components;
using Unity.Entities;

namespace Baking.AutoAuthoring
{
    public class MediaSpawnerAuthoring : AutoAuthoring<MediaSpawner>
    {
        private void OnEnable()
        {
        }
    }
}
