using System;
using System.Linq;
using System.Windows.Forms;
using Xunit;

// Windows and the settings file beside the tests are shared, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace NoteBoardLibrary.Tests
{
    /// <summary>
    /// MessageBoxEx under Xvfb: each dialog is answered by a timer that runs in its modal loop.
    /// </summary>
    public class MessageBoxTests
    {
        private static DialogResult Answer(Func<DialogResult> show, Action<MessageBoxEx> answer)
        {
            var timer = new Timer { Interval = 50 };
            Exception failure = null;
            timer.Tick += (s, e) =>
            {
                var box = Application.OpenForms.OfType<MessageBoxEx>().FirstOrDefault();
                if (box == null || !box.Visible)
                    return;
                timer.Stop();
                try { answer(box); }
                catch (Exception ex) { failure = ex; box.Close(); }
            };
            timer.Start();
            try { return show(); }
            finally
            {
                timer.Dispose();
                if (failure != null)
                    throw failure;
            }
        }

        private static Button VisibleButton(Control box, string caption)
        {
            return box.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>())
                .OfType<Button>().Single(b => b.Visible && b.Text == caption);
        }

        [Theory]
        [InlineData(MessageBoxButtons.OK, "确定", DialogResult.OK)]
        [InlineData(MessageBoxButtons.OKCancel, "确定", DialogResult.OK)]
        [InlineData(MessageBoxButtons.OKCancel, "取消", DialogResult.Cancel)]
        [InlineData(MessageBoxButtons.YesNo, "是", DialogResult.Yes)]
        [InlineData(MessageBoxButtons.YesNo, "否", DialogResult.No)]
        [InlineData(MessageBoxButtons.YesNoCancel, "是", DialogResult.Yes)]
        [InlineData(MessageBoxButtons.YesNoCancel, "否", DialogResult.No)]
        [InlineData(MessageBoxButtons.YesNoCancel, "取消", DialogResult.Cancel)]
        public void ButtonPressedGivesItsResult(MessageBoxButtons buttons, string caption, DialogResult expected)
        {
            var result = Answer(() => MessageBoxEx.Show(null, "text", "title", buttons),
                box => VisibleButton(box, caption).PerformClick());
            Assert.Equal(expected, result);
        }

        [Fact]
        public void ConfirmHandlerRunsBeforeTheFormCloses()
        {
            bool? openAtConfirm = null;
            var result = Answer(() => MessageBoxEx.Show(null, "text", "title", "Go", MessageBoxButtons.YesNo,
                    (s, e) => openAtConfirm = ((Form)s).Visible),
                box => VisibleButton(box, "Go").PerformClick());
            Assert.Equal(DialogResult.Yes, result);
            Assert.True(openAtConfirm);
        }

        [Fact]
        public void CustomConfirmCaptionIsKept()
        {
            var result = Answer(() => MessageBoxEx.Show(null, "text", "title", "Save", MessageBoxButtons.OKCancel),
                box => VisibleButton(box, "Save").PerformClick());
            Assert.Equal(DialogResult.OK, result);
        }

        [Fact]
        public void EscapeTwiceClosesWithCancel()
        {
            int pressed = 0;
            var result = Answer(() => MessageBoxEx.Show("text"), box =>
            {
                var onKeyDown = typeof(Control).GetMethod("OnKeyDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Escape) });
                pressed++;
                Assert.True(box.Visible);
                onKeyDown.Invoke(box, new object[] { new KeyEventArgs(Keys.Escape) });
                pressed++;
            });
            Assert.Equal(2, pressed);
            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void CloseBoxClosesWithCancelWhenReleasedInside()
        {
            var result = Answer(() => MessageBoxEx.Show(null, "text", "title", MessageBoxButtons.YesNoCancel), box =>
            {
                var close = box.Controls.OfType<PictureBox>().Single(p => p.Visible);
                var onMouseUp = typeof(Control).GetMethod("OnMouseUp", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
                onMouseUp.Invoke(close, new object[] { new MouseEventArgs(MouseButtons.Left, 1, close.Width + 5, 5, 0) });
                Assert.True(box.Visible);
                onMouseUp.Invoke(close, new object[] { new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0) });
            });
            Assert.Equal(DialogResult.Cancel, result);
        }

        [Fact]
        public void LongTextWrapsAndMakesTheFormTaller()
        {
            int height = 0, shortHeight = 0, width = 0;
            System.Drawing.Size? content = null;
            Answer(() => MessageBoxEx.Show(null, "short", "title"), box => { shortHeight = box.Height; box.Close(); });
            Answer(() => MessageBoxEx.Show(null, new string('x', 200), "title"), box =>
            {
                height = box.Height;
                width = box.Width;
                content = box.ContentTextSize;
                box.Close();
            });
            Assert.True(height > shortHeight, $"{height} <= {shortHeight}");
            Assert.Equal(width - 20, content.Value.Width);

            var size = new System.Drawing.Size(400, 300);
            System.Drawing.Size[] shown = null;
            Answer(() => MessageBoxEx.Show(null, "text", "title", size), box => { shown = new[] { box.Size, box.MinimumSize, box.MaximumSize }; box.Close(); });
            Assert.Equal(new[] { size, size, size }, shown);
        }
    }
}
