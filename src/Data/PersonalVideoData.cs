/*
 * Personal video item with a serialized rotation and a runtime crash flag. When path is null,
 * GetPath returns a Processing.mp4 clip under StreamingAssets. After SetAsCrashed,
 * GetPathConsiderCrash returns that clip and GetRotationConsiderCrash returns 0, whatever the
 * stored values.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

namespace Data
{
    [Serializable]
    public class PersonalVideoData : PersonalMediaData, IVideo
    {
        public float rotation;

        [JsonIgnore]
        private bool _isCrashed;


        public PersonalVideoData() : base()
        {

        }

        public PersonalVideoData(string path, string title, string description, float rotation) : base(path, title, description)
        {
            this.rotation = rotation;
        }

        public PersonalVideoData(string path, float rotation) : base(path, "", "")
        {
            this.rotation = rotation;
        }

        /// <summary>
        /// An empty string is not null, so only a missing path falls back to the placeholder.
        /// </summary>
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
