/*
 * Checks play from the stage map onward: pause, sound on and off, dying in a pit or to an enemy,
 * game over, the save that a later start continues, and the ending. Play builds each test's start
 * by jumping from the prologue straight into the stage map with a chosen stage and area and
 * ticking until substate 3, when play takes input. Tests then hold keys until a predicate on
 * player_rest, gameState or event_no is met and check the menu texts and saved fields. Tests run
 * one at a time, as the save files and statics are shared.
 */
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace Bionic.Tests
{
    /// <summary>
    /// Play: pause, death, game over, the saved game and the ending.
    /// </summary>
    public class PauseDeathEndingTests
    {
        /// <summary>
        /// NEW GAME, then from the stage map into the stage's area. An area >= 0 is put in while it loads; the
        /// map itself keeps stage 12's areas 47-49 and arms their countdown.
        /// </summary>
        static Game Play(int stage = 1, int area = -1, bool sound = false)
        {
            Game g = new Game();
            g.ToTitle(sound);
            g.Press(Keys.Return);
            // NEW GAME leads to the prologue, state 21; setting the state to 3 with substate 0
            // jumps from there to the stage map.
            Assert.Equal(21, g.State);
            g.Set("stage_no", stage);
            g.Set("area_no", area);
            g.Set("gameState", 3);
            g.Set("gameSubState", 0);
            g.Tick(4);
            g.Call("OnKeyDown", new KeyEventArgs(Keys.Return));
            g.Tick();
            // Set again while Return is held, after the map has picked its own area, so the chosen
            // one is the one loaded.
            if (area >= 0) g.Set("area_no", area);
            g.Call("OnKeyUp", new KeyEventArgs(Keys.Return));
            g.TickUntil(2);
            while (g.Sub != 3) g.Tick();
            return g;
        }

        [Fact]
        public void PauseResumesTogglesSoundRetreatsAndLeavesTheMap()
        {
            Game g = Play(sound: true);
            g.Press(Keys.F2);
            Assert.Equal(new[] { 12, 0 }, new[] { g.State, g.Sub });
            // The pause menu rows: resume, sound with its on label, and the row that asks to
            // retreat.
            Assert.Equal(new[] { g.Text(159), g.Text(139) + g.Text(142), g.Text(162) }, g.Items);
            object beep = g.Get("sound");
            g.Press(Keys.Return);
            Assert.Equal(new[] { 2, 3 }, new[] { g.State, g.Sub });
            // mPlay makes a new player for each sound, so resuming replaces the object and plays
            // the area's music, area_data[4].
            Assert.NotSame(beep, g.Get("sound"));
            Assert.True(((MediaPlayer)g.Get("sound")).midiThread.IsAlive);
            Assert.Equal(((short[])g.Get("area_data"))[4], g.Get<int>("lastSound"));

            g.Press(Keys.F2);
            g.Press(Keys.Down);
            g.Press(Keys.Return);
            // The sound row now shows the off label.
            Assert.Equal(g.Text(139) + g.Text(143), g.Items[1]);
            g.Press(Keys.Down);
            g.Press(Keys.Return);
            Assert.Equal(16, g.State);
            Assert.Equal(g.Text(162), g.Get("questionTitle"));
            Assert.Equal(g.Text(155), g.Get("questionStr"));
            g.Press(Keys.Down);
            // The second answer to the retreat question goes back to the stage map.
            g.Press(Keys.Return);
            g.TickUntil(3);
            while (g.Sub != 3) g.Tick();
            g.Press(Keys.F2);
            // Paused on the map, the third row reads as the title row.
            Assert.Equal(g.Text(160), g.Items[2]);
            g.Press(Keys.Up);
            g.Press(Keys.Return);
            g.TickUntil(1);
            // Stops the music that resuming started.
            g.Call("stopAllSound");
        }

        [Fact]
        public void PitAndEnemyEachCostALifeAndRestartAtTheDoor()
        {
            Game g = Play();
            foreach (Keys way in new[] { Keys.Left, Keys.Right })
            {
                int lives = g.Get<int>("player_rest") - 1;
                // Left reaches a pit and right an enemy; each hold ends once a life is gone and
                // play takes input again.
                Assert.True(g.Hold(way, 1000, () => g.Get<int>("player_rest") == lives && g.Sub == 3));
                // After a death the player restarts at the door, x 45.
                Assert.Equal(45, g.Get<int>("player_x"));
                // Sprite 5's image field holds 51 plus the lives left, so with 2 lives it is 53.
                Assert.Equal(51 + lives, ((int[][])g.Get("spr"))[5][4]);
            }
        }

        [Fact]
        public void GameOverContinuesWithThreeLivesOrGoesToTheTitle()
        {
            Game g = Play();
            g.Set("player_rest", 0);
            // With no lives left a death brings game over, state 20, with two rows.
            Assert.True(g.Hold(Keys.Left, 1000, () => g.State == 20));
            Assert.Equal(new[] { g.Text(102), g.Text(160) }, g.Items);
            g.Press(Keys.Return);
            Assert.Equal(3, g.State);
            // The first row continues on the map with three lives.
            Assert.Equal(3, g.Get<int>("player_rest"));

            g.Tick(5);
            g.Press(Keys.Return);
            g.TickUntil(2);
            g.Set("player_rest", 0);
            Assert.True(g.Hold(Keys.Left, 1000, () => g.State == 20));
            g.Press(Keys.Down);
            // The second row leaves for the title.
            g.Press(Keys.Return);
            g.TickUntil(1);
        }

        [Fact]
        public void StageClearIsSavedAndContinuedAfterARestart()
        {
            Game g = Play(1, 2);
            // x 560 reaches the area's exit; Return pages through what follows until the clear
            // screen, state 7, then back to the map.
            g.Set("player_x", 560);
            for (int i = 0; i < 40 && g.State == 2; i++) g.Press(Keys.Return);
            Assert.Equal(7, g.State);
            for (int i = 0; i < 10 && g.State == 7; i++) g.Press(Keys.Return);
            Assert.Equal(3, g.State);

            // A new program that keeps the save files, as after a restart.
            Game h = new Game(false);
            h.ToTitle();
            // The title's second row is now the continue row.
            Assert.Equal(h.Text(129), h.Items[1]);
            h.Press(Keys.Down);
            h.Press(Keys.Return);
            Assert.Equal(3, h.State);
            Assert.Equal(1, h.Get<int>("stage_no"));
            Assert.Equal(10, h.Get<int>("player_exp"));
            Assert.Equal(1, ((sbyte[])h.Get("stage_flg"))[1] & 1);
            // The saved fields come back: stage, experience, the stage's clear bit and the first
            // byte of item_list row 3.
            Assert.Equal(1, ((sbyte[][])h.Get("item_list"))[3][0]);
        }

        /// <summary>
        /// Area 49: event 30 starts the countdown; then a walk to the foot of the tower.
        /// </summary>
        static void ToTower(Game g)
        {
            // Entering area 49 opens a dialog, state 8, for event 30.
            g.TickUntil(8);
            Assert.Equal(new[] { 49, 30 }, new[] { g.Get<int>("area_no"), g.Get<int>("event_no") });
            while (g.State == 8) g.Press(Keys.Return);
            // Walk right to x 315 or past it.
            Assert.True(g.Hold(Keys.Right, 1000, () => g.Get<int>("player_x") >= 315));
        }

        [Fact]
        public void BossThenTheEscapeUpTheTowerEndsTheGame()
        {
            Game g = Play(12, 48);
            g.Set("player_x", 560);
            for (int i = 0; i < 40 && g.State == 2; i++) g.Press(Keys.Return);
            // Past the exit in area 48, event 28 opens a dialog; closing it leads into area 49.
            Assert.Equal(28, g.Get<int>("event_no"));
            while (g.State == 8) g.Press(Keys.Return);
            ToTower(g);
            for (int i = 0; i < 3; i++)
            {
                // Three rounds of I, a pause and holding Up take the player up the tower to event
                // 46 in the briefing state 4.
                g.Press(Keys.I);
                g.Tick(12);
                g.Hold(Keys.Up, 20);
            }
            Assert.Equal(new[] { 4, 46 }, new[] { g.State, g.Get<int>("event_no") });
            for (int i = 0; i < 20 && g.State == 4; i++) g.Press(Keys.Return);
            // Paging the briefing leads to the ending, state 9, whose substates 2 and 3 show the
            // next texts.
            Assert.Equal(9, g.State);
            Assert.Equal(g.Text(97), g.Get("endingStr1"));
            while (g.Sub != 2) g.Tick();
            Assert.Equal(g.Text(103), g.Get("dialogStr"));
            g.Press(Keys.Return);
            Assert.Equal(3, g.Sub);
            Assert.Equal(g.Text(104), g.Get("endingStr3"));
            g.Press(Keys.Return);
            g.TickUntil(1);
        }

        [Fact]
        public void CountdownShownOnTheMonitorRunsOutIntoTheExplosion()
        {
            Game g = Play(12, 49);
            ToTower(g);
            g.Tick(20);
            // Twenty ticks after reaching the tower the countdown has started and not run out.
            Assert.InRange(g.Get<int>("limit_time"), 1, 58);
            // text[100] on the monitor below the play field, in the monitor's text colour
            Bitmap screen = ((CCGraphics)g.Get("g")).DrawingBuffer;
            int lit = 0;
            for (int x = 60; x < 200; x++)
                for (int y = 266; y < 292; y++)
                    if (screen.GetPixel(x, y).ToArgb() == unchecked((int)0xFFC8D0A0)) lit++;
            Assert.True(lit > 20);

            for (int i = 0; i < 1000 && !g.Get<bool>("explode"); i++) g.Tick();
            Assert.True(g.Get<bool>("explode"));
            // Once the explosion starts, tick until substate 4.
            for (int i = 0; i < 200 && g.Sub != 4; i++) g.Tick();
            Assert.Equal(2, g.Get<int>("player_rest"));
            g.Tick(3);
            Assert.False(g.Get<bool>("explode"));
            // Three ticks later the explosion is over and the player is back at the door, x 45.
            Assert.Equal(45, g.Get<int>("player_x"));
        }
    }
}
