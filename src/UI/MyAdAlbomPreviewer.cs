/*
 * Extends the ad card with a view counter and ad status, both filled after the base content. The
 * data must be a MyAdAlbomData, because the as-casts otherwise yield null.
 */
using Beebyte.Obfuscator;
using Data;
using UnityEngine;

namespace UI
{
    [Skip]
    public class MyAdAlbomPreviewer : AdAlbomPreviewer
	{
        [SerializeField]
        protected ViewsShower _viewsShower;
        [SerializeField]
        private AdStatus _adStatus;

        public override void Initialize<T>(T albomData)
        {
            base.Initialize(albomData);
            _viewsShower.SetCount((_albomData as MyAdAlbomData).views);

            _adStatus.Initialize(_albomData as MyAdAlbomData);
        }
    }
}
