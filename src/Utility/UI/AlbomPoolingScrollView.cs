/*
 * Shows a scrolling album of image and video entries, where each entry is a light holder object
 * and only holders in view borrow one of a fixed set of image or video views. AddMedia and
 * DeleteMedia keep the holders and the base class's _items map in step. The base class's
 * visibility pass calls Visible and Reserve to move views between the reserve parent and the
 * holders. The two reserve lists work as stacks shared by Visible, Reserve, ForceSelect and
 * SetAllMediasReserved. Visible places the borrowed view as the holder's first child, and Reserve
 * and ResizeMedia rely on that by reading GetChild(0).
 */
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Data;
using UI;
using Utility.UI;

namespace Utility.UI
{
    public class AlbomPoolingScrollView : PoolingScrollView
    {
        /// <summary>
        /// Parent that idle views are moved under while they wait in the reserve lists.
        /// </summary>
        [SerializeField] protected Transform _reservedMediasParent;
        [SerializeField] protected AlbomMediaSeter _emptyMediaPrefab;
        /// <summary>
        /// Every image and video view this scroll view owns; Awake and SetAllMediasReserved fill
        /// the reserve lists from these arrays.
        /// </summary>
        [SerializeField] protected AlbomImage[] _albomImages;
        [SerializeField] protected AlbomVideo[] _albomVideos;

        public Func<int, MediaData> dataGetter;

        /// <summary>
        /// Stacks of views not attached to any holder; the last element is taken first.
        /// </summary>
        protected List<AlbomImage> _reservedImages;
        protected List<AlbomVideo> _reservedVideos;

        public virtual AlbomMediaSeter AddMedia(MediaData mediaData)
        {
            // The holder starts without a view; one is attached only when the visibility pass
            // finds it inside the mask.
            AlbomMediaSeter mediaSeter = Instantiate(_emptyMediaPrefab.gameObject, _content).GetComponent<AlbomMediaSeter>();
            mediaSeter._mediaData = mediaData;
            // Index 0 puts the newest entry first in the sibling order that the base class's index
            // math uses.
            mediaSeter.transform.SetSiblingIndex(0);
            // Keyed by the data so MakeSelected can find the holder; adding the same MediaData
            // twice makes Dictionary.Add throw.
            _items.Add(mediaData, mediaSeter.transform);
            return mediaSeter;
        }

        public virtual void DeleteMedia(AlbomMediaSeter media)
        {
            // The selection object is a child of the selected holder, so it is moved out first or
            // it would be destroyed with the holder.
            if (_selectedItem == media.transform)
            {
                HideSelection();
            }

            _items.Remove(media._mediaData);
            // A visible holder carries a pooled view; handing it back here keeps it from being
            // destroyed along with the holder.
            if (_lastVisibleElements.Contains(media.transform))
            {
                Reserve(media.transform);
            }

            Destroy(media.gameObject);
        }

        /// <summary>
        /// Off-screen entries have no view, so a spare view is borrowed just for the OnSelected
        /// call: the entry's data is swapped in, OnSelected runs, and the spare's old data is
        /// restored. The spare stays in its reserve list the whole time.
        /// </summary>
        public virtual void ForceSelect(AlbomMediaSeter media)
        {
            MakeSelected(media._mediaData);
            if (_lastVisibleElements.Contains(media.transform))
            {
                media.OnSelected();
            }
            else
            {
                MediaData aux;
                AlbomMedia spareMedia = null;
                if (media._mediaData is IImage)
                {
                    // Uses the other pool when its own pool is empty; this throws if both pools are
                    // empty.
                    if (_reservedImages.Count > 0)
                    {
                        spareMedia = _reservedImages[_reservedImages.Count - 1];
                    }
                    else
                    {
                        spareMedia = _reservedVideos[_reservedVideos.Count - 1];
                    }
                }
                else
                {
                    if (_reservedVideos.Count > 0)
                    {
                        spareMedia = _reservedVideos[_reservedVideos.Count - 1];
                    }
                    else
                    {
                        spareMedia = _reservedImages[_reservedImages.Count - 1];
                    }
                }

                aux = spareMedia.mediaData;
                spareMedia.mediaData = media._mediaData;
                spareMedia.OnSelected();
                spareMedia.mediaData = aux;
            }
        }

        public virtual void ResizeMedia(AlbomMediaSeter media)
        {
            // Only visible holders carry a view at child 0, so hidden ones are skipped.
            if (_lastVisibleElements.Contains(media.transform))
            {
                media.transform.GetChild(0).GetComponent<AlbomMedia>().OnSizeChanged();
            }
        }

        public override void Clear()
        {
            // Pulls every view back under the reserve parent before base.Clear destroys the
            // holders, so the pooled views survive the clear.
            SetAllMediasReserved();
            base.Clear();
        }

        protected void Awake()
        {
            _reservedImages = new List<AlbomImage>(_albomImages.Length);
            _reservedVideos = new List<AlbomVideo>(_albomVideos.Length);

            foreach (AlbomImage item in _albomImages)
            {
                _reservedImages.Add(item);
            }

            foreach (AlbomVideo item in _albomVideos)
            {
                _reservedVideos.Add(item);
            }
        }

        protected override void Reserve(Transform item)
        {
            // Expects a visible holder whose first child is its borrowed view; any view that is
            // not an AlbomImage goes back to the video list.
            AlbomMedia media = item.transform.GetChild(0).GetComponent<AlbomMedia>();
            media.Clean();
            media.gameObject.SetActive(false);
            media.transform.SetParent(_reservedMediasParent);
            if (media is AlbomImage)
            {
                _reservedImages.Add(media as AlbomImage);
            }
            else
            {
                _reservedVideos.Add(media as AlbomVideo);
            }

            // Removal from the visible set lets the next visibility pass treat this holder as
            // hidden.
            _lastVisibleElements.Remove(item);
        }

        protected override void Visible(Transform item)
        {
            // Needs a spare view of the data's kind: IImage data takes from the image list and any
            // other data from the video list; an empty list makes the indexing throw.
            AlbomMediaSeter parent = item.GetComponent<AlbomMediaSeter>();
            MediaData data = parent._mediaData;
            AlbomMedia media = null;
            if (data is IImage)
            {
                media = _reservedImages[_reservedImages.Count - 1];
                _reservedImages.RemoveAt(_reservedImages.Count - 1);
            }
            else
            {
                media = _reservedVideos[_reservedVideos.Count - 1];
                _reservedVideos.RemoveAt(_reservedVideos.Count - 1);
            }

            // Parented first and moved to index 0 so Reserve and ResizeMedia find it with
            // GetChild(0).
            media.transform.SetParent(item);
            media.transform.SetSiblingIndex(0);
            media.gameObject.SetActive(true);
            media.transform.localPosition = Vector3.zero;
            // The holder forwards later selection calls to whichever view it currently carries.
            parent.onSelected = media.OnSelected;
            media.Initialize(data);

            // Marks the holder as visible so OnRecalculated does not call Visible on it again.
            _lastVisibleElements.Add(item);
        }

        /// <summary>
        /// Rebuilds both lists from the full arrays instead of returning views one by one, so each
        /// view ends up in its list exactly once no matter which holders carried them. Views
        /// already sitting in the lists are cleaned and re-parented too.
        /// </summary>
        protected void SetAllMediasReserved()
        {
            _reservedImages.Clear();
            _reservedVideos.Clear();

            foreach (AlbomImage item in _albomImages)
            {
                item.Clean();
                item.gameObject.SetActive(false);
                item.transform.SetParent(_reservedMediasParent);
                _reservedImages.Add(item);
            }

            foreach (AlbomVideo item in _albomVideos)
            {
                item.Clean();
                item.gameObject.SetActive(false);
                item.transform.SetParent(_reservedMediasParent);
                _reservedVideos.Add(item);
            }
        }
    }
}
