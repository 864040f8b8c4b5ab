/*
 * Lets a GameObject carry the managed StarMediaSwaper data through the ManagedAutoAuthoring base,
 * with an empty OnEnable.
 */
using AutoAuthoring;
using Components;
using UnityEngine;

namespace Baking.AutoAuthoring
{
    public class StarsMediasSwaperAuthoring : ManagedAutoAuthoring<StarMediaSwaper>
    {
        private void OnEnable()
        {
        }
    }
}
