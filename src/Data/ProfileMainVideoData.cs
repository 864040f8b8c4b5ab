/*
 * Profile main media shown as a video, with a serialized rotation and a runtime crash flag. A null
 * path makes GetPath return the StreamingAssets Processing.mp4 clip, and after SetAsCrashed the
 * ConsiderCrash getters return that clip and rotation 0.
 */
using System;
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

namespace Data
{
    [Serializable]
    public class ProfileMainVideoData : ProfileMainMediaData, IVideo
    {
        public float rotation;

        [JsonIgnore]
        private bool _isCrashed;

        public ProfileMainVideoData() : base()
        {

        }

        public ProfileMainVideoData(string path, float rotation) : base(path)
        {
            this.rotation = rotation;
        }

        public override string GetPath()
        {
            // An empty string is not null, so only a missing path switches to the placeholder
            // clip.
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
