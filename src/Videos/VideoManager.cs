using System.Collections.Generic;
using System.Xml.Serialization;
using System.IO;
using System.Text;
using UnityEngine;
using Lifeline.GameRequests.Models;

namespace Videos
{
    public static class VideoManager
    {
        public static List<LockedInVideo> Success_videos { get; private set; }
        public static List<LockedInVideo> Failure_videos { get; private set; }

        static VideoManager()
        {
            Success_videos = new List<LockedInVideo>();
            Failure_videos = new List<LockedInVideo>();
        }

        public static void RetrieveVideoData()
        {
            // Load data only the 1st time
            if(Success_videos.Count == 0|| Failure_videos.Count == 0)
            {
                TextAsset configAsset = Resources.Load("Config/LockedInVideos.config") as TextAsset;
                XmlSerializer serializer = new XmlSerializer(typeof(VideoArray));

                UTF8Encoding encoding = new UTF8Encoding();
                // A missing config asset leaves configAsset null and throws here.
                byte[] encoded = encoding.GetBytes(configAsset.text);
                MemoryStream stream = new MemoryStream(encoded);

                VideoArray videoData = (VideoArray)serializer.Deserialize(stream);

                Success_videos = videoData.SuccessVideos;
                Failure_videos = videoData.FailureVideos;

                Sort_Videos(Success_videos);
                Sort_Videos(Failure_videos);
            }
        }

        // Return the video data of a particular level
        public static LockedInVideo GetVideoData(bool isMemory, int videoIndex)
        {
            // videoIndex is not range-checked; out of range, the List indexer throws.
            return isMemory ? Success_videos[videoIndex] : Failure_videos[videoIndex];
        }

        public static int GetNumberOfVideos(bool isMemory)
        {
            return isMemory ? Success_videos.Count : Failure_videos.Count;
        }

        // Since mono won't use List.Sort(), we manually sort the videos based on the given order
        // in the xml file
        static void Sort_Videos(List<LockedInVideo> videos)
        {
            int index = 0;
            int numberOfVideos = videos.Count;
            LockedInVideo[] sorted = new LockedInVideo[numberOfVideos];

            // Put them in the correct spots
            for (int i = 0; i < numberOfVideos; i++)
            {
                // Order is 1-based: Order 3 lands in slot 2. Order 0 or below throws. A duplicate
                // overwrites the earlier entry, and gaps leave null entries in the list.
                index = videos[i].Order - 1;
                if(index < sorted.Length)
                    sorted[index] = videos[i];   
            }
                
            // Replace old list
            for (int i = 0; i < numberOfVideos; i++)
                videos[i] = sorted[i];
        }

    }
}
