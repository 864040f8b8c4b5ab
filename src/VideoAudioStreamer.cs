/*
 * Plays a remote video by downloading it from _url at Start, saving it under the persistent data
 * path, and starting two coroutines. One coroutine has ffmpeg extract the audio to an MP3 and
 * plays it on the AudioSource. The other has ffmpeg dump PNG frames at 30 fps and shows them one
 * after another on the RawImage. Each ffmpeg call blocks the main thread until the process exits.
 * Because StartCoroutine runs a coroutine up to its first yield, audio extraction finishes before
 * frame extraction begins.
 */
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;
using System.Collections;
using System.Diagnostics;
using Debug = UnityEngine.Debug;
using System.IO;

public class VideoAudioStreamer : MonoBehaviour 
{
    [SerializeField] protected AudioSource _audioSource;
    [SerializeField] protected RawImage _rawImage;
    [SerializeField] protected string _url;

    private Texture2D _videoTexture;

     private void Start()
    {
        StartCoroutine(DownloadAndPlayVideo());
    }

    private IEnumerator DownloadAndPlayVideo()
    {
        // Download video
        UnityWebRequest request = UnityWebRequest.Get(_url);
        // Buffers the whole response in memory so its bytes can be written to disk in a single
        // call.
        request.downloadHandler = new DownloadHandlerBuffer();
        yield return request.SendWebRequest();
        
        // On a connection or HTTP error the message is logged and nothing is saved or extracted.
        if (request.result == UnityWebRequest.Result.ConnectionError || request.result == UnityWebRequest.Result.ProtocolError)
        {
            Debug.LogError(request.error);
            yield break;
        }

        // Save video locally
        byte[] videoData = request.downloadHandler.data;
        // The file name is fixed, so each run overwrites the previous download.
        string localVideoPath = Path.Combine(Application.persistentDataPath, "tempVideo.mp4");
        File.WriteAllBytes(localVideoPath, videoData);

        // Extract and play audio
        StartCoroutine(ExtractAndPlayAudio(localVideoPath));

        // Extract and display video frames
        StartCoroutine(ExtractAndDisplayVideoFrames(localVideoPath));
    }

    private IEnumerator ExtractAndPlayAudio(string videoPath)
    {
        string audioPath = Path.Combine(Application.persistentDataPath, "tempAudio.mp3");
        // "-map a" keeps only the audio streams, and "-q:a 0" asks for the highest
        // variable-bitrate quality; "-y" overwrites the previous run's track.
        string ffmpegAudioCommand = $"-y -i \"{videoPath}\" -q:a 0 -map a \"{audioPath}\"";
        // Blocks until ffmpeg exits, so the MP3 has been written before it is requested below.
        RunFFmpegCommand(ffmpegAudioCommand);

        // Load audio
        using (UnityWebRequest audioRequest = UnityWebRequestMultimedia.GetAudioClip("file://" + audioPath, AudioType.MPEG))
        {
            yield return audioRequest.SendWebRequest();
            
            if (audioRequest.result == UnityWebRequest.Result.ConnectionError || audioRequest.result == UnityWebRequest.Result.ProtocolError)
            {
                Debug.LogError(audioRequest.error);
                yield break;
            }
            
            // GetContent decodes the downloaded MP3 into an AudioClip.
            _audioSource.clip = DownloadHandlerAudioClip.GetContent(audioRequest);
            _audioSource.Play();
        }
    }

    private IEnumerator ExtractAndDisplayVideoFrames(string videoPath)
    {
        // %04d writes four-digit frame numbers from 1, matching the D4 format used when reading
        // them back.
        string ffmpegVideoCommand = $"-i \"{videoPath}\" -vf fps=30 \"{Application.persistentDataPath}/frame_%04d.png\"";
        // This also blocks, so every frame is on disk before the first one is shown.
        RunFFmpegCommand(ffmpegVideoCommand);

        // Load the extracted frames as textures and display them
        int frameIndex = 1;
        // Frames are shown in number order until the first missing file ends the loop. For
        // example, a 3 s clip gives 90 frames and stops when frame_0091.png is not found.
        while (true)
        {
            string framePath = Path.Combine(Application.persistentDataPath, $"frame_{frameIndex:D4}.png");
            if (!File.Exists(framePath)) break;

            byte[] frameData = File.ReadAllBytes(framePath);
            // LoadImage replaces the 2x2 size with the PNG's own dimensions.
            _videoTexture = new Texture2D(2, 2);
            _videoTexture.LoadImage(frameData);
            _rawImage.texture = _videoTexture;

            frameIndex++;
            // A wait of 1/30 s (about 33 ms) per frame matches the fps=30 filter used for
            // extraction.
            yield return new WaitForSeconds(1f / 30f); // 30 FPS
        }
    }

    /// <summary>
    /// Starts ffmpeg by name without a shell, so the executable must be found on the process's
    /// search path. The call waits for it to finish.
    /// </summary>
    private void RunFFmpegCommand(string command)
    {
        Process process = new Process();
        process.StartInfo.FileName = "ffmpeg";
        process.StartInfo.Arguments = command;
        process.StartInfo.RedirectStandardOutput = true;
        process.StartInfo.UseShellExecute = false;
        process.StartInfo.CreateNoWindow = true;
        process.Start();
        process.WaitForExit();
    }
}
