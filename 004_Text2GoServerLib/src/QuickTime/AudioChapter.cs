/*
 * One chapter that QuickTimeFile.WriteWithChapters writes into an audio file: its title, where it
 * starts in milliseconds, an optional cover image, and its duration, which QuickTimeFile works out
 * in its own time units from the start times.
 */
using System.Drawing;

namespace QuickTime
{
    public class AudioChapter
    {
        public string Name { get; set; }

        /// <summary>
        /// Milliseconds from the start of the audio.
        /// </summary>
        public long StartTime { get; set; }

        public long Duration { get; set; }

        public Image CoverImage { get; set; }
    }
}
