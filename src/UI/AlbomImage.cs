using Data;
using UnityEngine;
using UnityEngine.Events;


namespace UI
{
	/// <summary>
	/// Album image that shows its texture or downloads it, deferring the download until the object
	/// is enabled.
	/// </summary>
	public class AlbomImage : AlbomMedia
	{
		bool _downloadTextureOnEnable;

		private void OnEnable()
        {
			if (_downloadTextureOnEnable)
				DownloadTexture();
		}

        public override void Initialize(MediaData mediaData)
        {
			base.Initialize(mediaData);

			// Cleared first so that a deferred download left from earlier media does not start.
			_downloadTextureOnEnable = false;

			var texture = (mediaData as IImage).GetTexture();
						
			_rawImage.texture = texture;

			if (texture != null)
			{
				// A loading material left by an interrupted download is cleared.
				_rawImage.material = null;
				AdjustSize(new Vector2(texture.width, texture.height));
			}
			else
			{
				_rawImage.material = Scriptables.Settings.Instance.TextureLoadingMaterial;
				AdjustSize(_defaultRatio);

				// The download needs an active, enabled object to run on, so otherwise it is
				// deferred to OnEnable.
				if (gameObject.activeInHierarchy && enabled)
					DownloadTexture();
				else _downloadTextureOnEnable = true;
			}
		}

		/// <summary>
		/// Assumes the texture is already loaded; a null texture throws.
		/// </summary>
		public override void OnSizeChanged()
		{
			var texture = (mediaData as IImage).GetTexture();

			_rawImage.texture = texture;

			AdjustSize(new Vector2(texture.width, texture.height));
		}

		public override void Clean()
		{
			base.Clean();
			_rawImage.texture = null;
			_downloadTextureOnEnable = false;
		}

		void DownloadTexture()
		{
			// The texture goes to the media it was downloaded for; it is shown only if Initialize or
			// Clean has not changed the media meanwhile.
			var downloading = mediaData;
			RequestManager.DownloadTexture(this, downloading.path, (tex) =>
			{
				(downloading as IImage).SetTexture(tex);
				if (mediaData != downloading)
					return;
				_rawImage.material = null;
				_rawImage.texture = tex;
				AdjustSize(new Vector2(tex.width, tex.height));

				_downloadTextureOnEnable = false;
			}, true);
		}
	}
}
