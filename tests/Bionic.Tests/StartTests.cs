using System.IO;
using System.Windows.Forms;
using Xunit;

namespace Bionic.Tests
{
    /// <summary>
    /// Start, the sound question, loading, and the title menu with its screens.
    /// </summary>
    public class StartTests
    {
        [Fact]
        public void StartAsksForSoundThenShowsTheTitleMenu()
        {
            Game g = new Game();
            g.Tick();
            Assert.Equal(0, g.State);
            Assert.True(g.Get<bool>("running"));
            g.ToTitle();
            Assert.Equal(new[] { g.Text(128), g.Text(130), g.Text(131), g.Text(132), g.Text(134) }, g.Items);
            Assert.Equal(1, ((sbyte[])g.Get("option_data"))[1]);
        }

        [Fact]
        public void SoundOptionTogglesAndIsStored()
        {
            Game g = new Game();
            g.ToTitle();
            g.Press(Keys.Down);
            g.Press(Keys.Return);
            Assert.Equal(12, g.State);
            g.Tick();
            Assert.Equal(g.Text(139) + g.Text(143), g.Items[0]);
            g.Press(Keys.Return);
            Assert.Equal(g.Text(139) + g.Text(142), g.Items[0]);
            g.Press(Keys.F2);
            Assert.Equal(1, g.State);

            Game h = new Game(false);
            h.Tick();
            h.Set("inTime", System.Environment.TickCount - 4000);
            h.TickUntil(23);
            Assert.Equal(0, ((sbyte[])h.Get("option_data"))[1]);
        }

        [Fact]
        public void ClearDataAsksThenErasesTheSave()
        {
            Game g = new Game();
            g.ToTitle();
            g.Set("player_rest", 3);
            g.Call("saveGame");
            Game h = new Game(false);
            h.ToTitle();
            Assert.Equal(6, h.Items.Length);
            h.Press(Keys.Down);
            h.Press(Keys.Down);
            h.Press(Keys.Return);
            h.Tick();
            h.Press(Keys.Down);
            h.Press(Keys.Return);
            Assert.Equal(16, h.State);
            h.Press(Keys.Down);
            h.Press(Keys.Return);
            h.TickUntil(1);
            while (h.Sub != 2) h.Tick();
            Assert.Equal(5, h.Items.Length);
            Assert.Null(h.Call("readTimes", 65, "save_data"));
        }

        [Fact]
        public void HelpAndAboutScrollAndReturn()
        {
            Game g = new Game();
            g.ToTitle();
            foreach (int downs in new[] { 2, 3 })
            {
                for (int i = 0; i < downs; i++) g.Press(Keys.Down);
                g.Press(Keys.Return);
                string index = downs == 2 ? "dialogScrollIndex" : "aboutScrollIndex";
                Assert.Equal(downs == 2 ? 13 : 14, g.State);
                Assert.Equal(0, g.Get<int>(index));
                g.Press(Keys.Down);
                Assert.True(g.Get<int>(index) > 0);
                g.Press(Keys.Up);
                Assert.Equal(0, g.Get<int>(index));
                g.Press(Keys.F2);
                g.TickUntil(1);
                while (g.Sub != 2) g.Tick();
                g.Set("selectionIndex", 0);
            }
        }

        [Fact]
        public void QuitAsksAndYesEndsTheProgram()
        {
            Game g = new Game();
            g.ToTitle();
            g.Press(Keys.F2);
            Assert.Equal(16, g.State);
            g.Press(Keys.Return);
            Assert.Equal(1, g.State);
            g.Press(Keys.F2);
            g.Press(Keys.Down);
            g.Press(Keys.Return);
            g.Tick();
            Assert.False(g.Get<bool>("running"));
        }

        [Fact]
        public void MenuSoundsPlayWithSoundOn()
        {
            Game g = new Game();
            g.ToTitle(true);
            g.Press(Keys.Down);
            MediaPlayer beep = (MediaPlayer)g.Get("sound");
            Assert.True(beep.midiThread.IsAlive);
            g.Press(Keys.Down);
            Assert.NotSame(beep, g.Get("sound"));
            Assert.True(((MediaPlayer)g.Get("sound")).midiThread.IsAlive);
            Assert.True(g.Get<bool>("running"));
            g.Call("stopAllSound");
            // A player with no listener yet stops without a fault.
            new MediaPlayer("Resource\\sound\\0.mid").stop();
        }
    }
}
