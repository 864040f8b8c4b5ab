/*
 * Ad media item for a video, adding a serialized rotation and a runtime crash flag. GetPath
 * substitutes a bundled Processing.mp4 clip under StreamingAssets when no path is set. After
 * SetAsCrashed, the ConsiderCrash getters return that clip and zero rotation instead of the stored
 * values.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

namespace Data
{
    [Serializable]
    public class AdVideoData : AdMediaData, IVideo
    {
        public float rotation;

        [JsonIgnore]
        private bool _isCrashed;

        public AdVideoData() : base()
        {

        }

        public AdVideoData(string path, string title, string description, float price, float rotation) : base(path, title, description, price)
        {
            this.rotation = rotation;
        }

        public AdVideoData(string path, float rotation) : base(path, "", "", -1)
        {
            this.rotation = rotation;
        }

        public override string GetPath()
        {
            return base.GetPath() ?? Path.Combine(Application.streamingAssetsPath, "Videos/Processing.mp4");
        }

        public float GetRotation()
        {
            return rotation;
        }

        public void SetAsCrashed() => _isCrashed = true;

        public void SetRotation(float rotation)
        {
            this.rotation = rotation;
        }

        public string GetPathConsiderCrash()
        {
            return _isCrashed ? Path.Combine(Application.streamingAssetsPath, "Videos/Processing.mp4") : GetPath();
        }

        public float GetRotationConsiderCrash()
        {
            return _isCrashed ? 0 : rotation;
        }
    }

}
