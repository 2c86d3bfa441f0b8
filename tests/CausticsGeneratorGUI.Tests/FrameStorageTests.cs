/*
 * Checks how FrameStorage numbers, resizes and copies frames, and how AnimationFrame derives its
 * text and availability. Each test builds its own objects, so no state is shared between tests.
 */
using System.IO;
using System.Linq;
using CausticsGeneratorGUI.CausticsGenerator;
using Xunit;

namespace CausticsGeneratorGUI.Tests
{
    /// <summary>
    /// The frames list as MainWindow drives it: sized by the frame count, and updated with
    /// SetFrame from the renderer's begun, progress and completed events.
    /// </summary>
    public class FrameStorageTests
    {
        [Fact]
        public void SetFrameCountNumbersFramesFromOneAndKeepsExistingFrames()
        {
            FrameStorage storage = new FrameStorage();
            storage.SetFrameCount(16);
            Assert.Equal(Enumerable.Range(1, 16), storage.Select(frame => frame.FrameNr));

            // Frame 3 survives the shrink to four, so after growing to six it must still be the
            // same object, while frames 5 and 6 are new and numbered Count + 1.
            AnimationFrame third = storage[2];
            storage.SetFrameCount(4);
            Assert.Equal(Enumerable.Range(1, 4), storage.Select(frame => frame.FrameNr));

            storage.SetFrameCount(6);
            Assert.Equal(Enumerable.Range(1, 6), storage.Select(frame => frame.FrameNr));
            Assert.Same(third, storage[2]);
        }

        [Fact]
        public void RenderStateIsCopiedIntoTheFrameWithTheSameNumber()
        {
            FrameStorage storage = new FrameStorage();
            storage.SetFrameCount(16);
            // No file is written; the name only goes into FileNames. The temp directory shows that
            // FileNamesText drops the directory part.
            string savedFile = Path.Combine(Path.GetTempPath(), "CausticsRender_003.bmp");

            // RenderBegun
            AnimationFrame rendered = new AnimationFrame { FrameNr = 3, IsRendering = true };
            // Frame 3 is stored at index 2, and copying IsRendering = true into it makes it the
            // only rendering frame.
            storage.SetFrame(rendered);
            Assert.Equal(1, storage.RenderCount);

            // RenderProgress, after the renderer saved a file
            rendered.RenderProgress = 50.0f;
            rendered.FileNames.Add(savedFile);
            rendered.IsValid = true;
            // The same object is sent again. SetFrame copies its state into the stored frame
            // instead of storing it, so later edits reach storage[2] only through another SetFrame
            // call.
            storage.SetFrame(rendered);
            Assert.Equal(50.0f, storage[2].RenderProgress);
            Assert.Equal("CausticsRender_003.bmp", storage[2].FileNamesText);

            // RenderCompleted
            rendered.IsRendering = false;
            storage.SetFrame(rendered);
            Assert.Equal(0, storage.RenderCount);
            Assert.True(storage[2].IsValid);
            // Frame 2 was never sent, so it is neither rendering nor valid, and frame 4 has no
            // file names.
            Assert.True(storage[1].IsUnavailable);
            Assert.Equal("", storage[3].FileNamesText);
        }

        [Fact]
        public void FrameNumberOutsideTheListIsLeftAlone()
        {
            FrameStorage storage = new FrameStorage();
            storage.SetFrameCount(4);

            // 5 is one past Count = 4 and 0 is below 1, so the range check drops both and nothing
            // starts rendering.
            storage.SetFrame(new AnimationFrame { FrameNr = 5, IsRendering = true });
            storage.SetFrame(new AnimationFrame { FrameNr = 0, IsRendering = true });

            Assert.Equal(4, storage.Count);
            Assert.Equal(0, storage.RenderCount);
        }
    }

    public class AnimationFrameTests
    {
        [Fact]
        public void FileNamesTextListsSavedFilesWithoutDirectoriesOnePerLine()
        {
            AnimationFrame frame = new AnimationFrame();
            Assert.Equal("", frame.FileNamesText);

            frame.FileNames.Add(Path.Combine(Path.GetTempPath(), "out_007.bmp"));
            frame.FileNames.Add(Path.Combine(Path.GetTempPath(), "out_007.hdr"));
            // Names are joined with "\n" and have no trailing separator.
            Assert.Equal("out_007.bmp\nout_007.hdr", frame.FileNamesText);
        }

        [Fact]
        public void IsUnavailableOnlyWhileNeitherRenderingNorValid()
        {
            AnimationFrame frame = new AnimationFrame();
            Assert.True(frame.IsUnavailable);

            frame.IsRendering = true;
            Assert.False(frame.IsUnavailable);

            frame.IsValid = true;
            // Either flag clears IsUnavailable, so IsValid keeps it clear after rendering stops.
            frame.IsRendering = false;
            Assert.False(frame.IsUnavailable);
        }
    }
}
