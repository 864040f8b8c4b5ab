/*
 * Plain video media item with a serialized rotation and a runtime crash flag. A null path makes
 * GetPath return the Processing.mp4 clip under StreamingAssets. After SetAsCrashed, the
 * ConsiderCrash getters return that clip and rotation 0.
 */
using UnityEngine;
using Newtonsoft.Json;
using System.IO;

namespace Data
{
    public class VideoData : MediaData, IVideo
    {
        public float rotation;

        [JsonIgnore]
        private bool _isCrashed;

        public VideoData() : base()
        {

        }

        public VideoData(string path, float rotation) : base(path)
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
            // Checks the crash flag before the path, so a crashed video shows the placeholder even
            // when it has a path.
            return _isCrashed ? Path.Combine(Application.streamingAssetsPath, "Videos/Processing.mp4") : GetPath();
        }

        public float GetRotationConsiderCrash()
        {
            return _isCrashed ? 0 : rotation;
        }
    }

}
