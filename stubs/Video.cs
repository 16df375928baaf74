// Stand-in for Microsoft.Xna.Framework.Media.Video and VideoPlayer: MonoGame's DesktopGL versions
// throw NotImplementedException, even when a Video is loaded. This Video knows only its length;
// the VideoPlayer shows no frames (GetTexture answers null) and reports Stopped once that length
// has passed. Types defined here take precedence over MonoGame's of the same name.
using System;
using System.Diagnostics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Video
    {
        internal Video(TimeSpan duration)
        {
            Duration = duration;
        }

        public TimeSpan Duration { get; private set; }
    }

    /// <summary>Reads a Video .xnb whose data is the length in milliseconds (int32).</summary>
    public sealed class VideoStandInReader : ContentTypeReader<Video>
    {
        protected override Video Read(ContentReader input, Video existingInstance)
        {
            return new Video(TimeSpan.FromMilliseconds(input.ReadInt32()));
        }
    }

    public sealed class VideoPlayer : IDisposable
    {
        private readonly Stopwatch clock = new Stopwatch();
        private Video video;

        public void Play(Video video)
        {
            this.video = video;
            clock.Restart();
        }

        public MediaState State
        {
            get
            {
                if (video == null || clock.Elapsed >= video.Duration)
                    return MediaState.Stopped;
                return MediaState.Playing;
            }
        }

        /// <summary>No frames are decoded, so there is never a texture to show.</summary>
        public Texture2D GetTexture()
        {
            return null;
        }

        public void Dispose()
        {
            clock.Stop();
        }
    }
}
