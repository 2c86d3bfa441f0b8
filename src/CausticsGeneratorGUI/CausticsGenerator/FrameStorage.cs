using System.Collections.Generic;

namespace CausticsGeneratorGUI.CausticsGenerator
{
    /// <summary>
    /// One AnimationFrame per animation frame, numbered 1..Count, with frame N at index N-1.
    /// SetFrame is called from the renderer's output threads, so changes take a lock.
    /// </summary>
    public class FrameStorage : List<AnimationFrame>
    {
        // Methods -------------------------------------

        /// <summary>
        /// Number of stored frames that are rendering.
        /// </summary>
        public int RenderCount
        {
            get
            {
                lock (this)
                    return FindAll(frame => frame.IsRendering).Count;
            }
        }

        /// <summary>
        /// Grows or shrinks the storage to frameCount frames, keeping the frames it already has.
        /// </summary>
        public void SetFrameCount(int frameCount)
        {
            lock (this)
            {
                if (Count > frameCount)
                    RemoveRange(frameCount, Count - frameCount);

                while (Count < frameCount)
                {
                    AnimationFrame frame = new AnimationFrame();
                    frame.FrameNr = Count + 1;
                    Add(frame);
                }
            }
        }

        /// <summary>
        /// Copies the frame's state into the stored frame with the same number. A number outside
        /// 1..Count is left alone, as a render can end after the frame count went down.
        /// </summary>
        public void SetFrame(AnimationFrame frame)
        {
            lock (this)
            {
                if (frame.FrameNr >= 1 && frame.FrameNr <= Count)
                    this[frame.FrameNr - 1].Copy(frame);
            }
        }
    }
}
