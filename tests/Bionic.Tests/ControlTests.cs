/*
 * Tests the cheat entry, touch input and the landscape layout by driving the menus and play
 * through Game, which calls the form's own key and mouse handlers and runs one game-loop pass a
 * tick. Each test starts a fresh program at the title and then checks fields such as gameState,
 * selectionIndex, item_list and player_x. Touch is a mouse down, ticks, then a mouse up; a move
 * between them is what makes a drag. The landscape test carries its own trait, so it can be picked
 * or left out by category.
 */
using System.Windows.Forms;
using Xunit;

namespace Bionic.Tests
{
    /// <summary>
    /// The cheat entry, touch, and the landscape layout.
    /// </summary>
    public class ControlTests
    {
        [Fact]
        public void CheatKeysOpenTheCheatScreenWhoseRowsWork()
        {
            Game g = new Game();
            g.ToTitle();
            // F8 starts the cheat entry; the flag stays false through the first five digits and
            // turns true only on the sixth.
            g.Press(Keys.F8);
            foreach (Keys k in new[] { Keys.D4, Keys.D6, Keys.D4, Keys.D6, Keys.D4, Keys.D6 })
            {
                Assert.False(g.Get<bool>("cheat"));
                g.Press(k);
            }
            Assert.True(g.Get<bool>("cheat"));
            g.Press(Keys.Down);
            g.Press(Keys.Down);
            g.Press(Keys.F8);
            // Two rows down and F8 open the cheat screen, state 22.
            Assert.Equal(22, g.State);

            g.Press(Keys.Return);
            // The first row marks stage 1's clear bit in stage_flg.
            Assert.Equal(1, ((sbyte[])g.Get("stage_flg"))[1] & 1);
            g.Press(Keys.Up);
            g.Press(Keys.Return);
            // The row above fills item_list row 0, the weapon row, with all five weapons.
            Assert.Equal(new sbyte[] { 1, 1, 1, 1, 1 }, ((sbyte[][])g.Get("item_list"))[0]);
            g.Press(Keys.Up);
            g.Press(Keys.Right);
            g.Press(Keys.Right);
            g.Press(Keys.Left);
            // Right, Right, Left moves the area choice from 0 to 1, so the area started is 1.
            g.Press(Keys.Return);
            g.TickUntil(2);
            Assert.Equal(1, g.Get<int>("area_no"));
        }

        void Tap(Game g, int x, int y)
        {
            // One tick between down and up lets the loop see the press; the two ticks after the
            // release let it act on it.
            g.Call("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            g.Tick();
            g.Call("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
            g.Tick(2);
        }

        [Fact]
        public void TapsMoveMenusAndPressSoftKeys()
        {
            Game g = new Game();
            g.ToTitle();
            // A tap low on the screen lands in touch box 2, below the highlight bar, and moves the
            // selection down a row; a tap near the top lands in box 3 and moves it back.
            Tap(g, 120, 300);
            Assert.Equal(1, g.Get<int>("selectionIndex"));
            Tap(g, 120, 10);
            Assert.Equal(0, g.Get<int>("selectionIndex"));
            // The bottom-right corner is a soft key; it opens the question screen, state 16.
            Tap(g, 230, 310);
            Assert.Equal(16, g.State);
            // The ripple at the touch point is drawn: each paint since the release counts it on.
            Assert.True(g.Get<int>("touchDrawCounter") > 0);
        }

        [Fact]
        public void TouchInPlayWalksFiresPicksWeaponsAndSwipesTheWire()
        {
            Game g = new Game();
            g.ToTitle();
            ((sbyte[][])g.Get("item_list"))[0] = new sbyte[] { 1, 1, 1, 1, 1 };
            g.Set("cheat", true);
            // The cheat's START AT AREA: play in area 0 with all five weapons.
            foreach (Keys k in new[] { Keys.Down, Keys.Down, Keys.F8, Keys.Down, Keys.Return })
                g.Press(k);
            g.TickUntil(2);
            g.Tick(5);
            int x = g.Get<int>("player_x");
            // Holding the screen to the right of the player for five ticks walks them right.
            g.Call("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 200, 200, 0));
            g.Tick(5);
            g.Call("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 200, 200, 0));
            g.Tick(2);
            Assert.True(g.Get<int>("player_x") > x);
            // This spot at the bottom of the screen turns auto-fire on.
            Tap(g, 124, 302);
            Assert.True(g.Get<bool>("bAutoFire"));
            // Weapon 3's icon: the HUD puts weapon n at x 6 + 20n, where the code's cursor goes.
            Tap(g, 70, 46);
            Assert.Equal(3, g.Get<int>("weapon_id"));
            // A steep flick down, released before any drag is seen, fires no wire.
            g.Call("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 150, 100, 0));
            g.Tick();
            // Down and up with no move between them: the release alone is no swipe.
            g.Call("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, 155, 200, 0));
            g.Tick(4);
            Assert.Equal(0, g.Get<int>("player_wire"));
            g.Call("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 150, 200, 0));
            g.Tick();
            // A drag up and to the right seen while the finger is down fires the wire.
            g.Call("OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 200, 150, 0));
            g.Tick();
            Assert.NotEqual(0, g.Get<int>("player_wire"));
        }

        [Fact]
        public void TapOnAStageIconMovesThereAndASecondTapStartsIt()
        {
            Game g = new Game();
            g.ToTitle();
            // As CONTINUE does.
            g.Set("gameState", 3);
            g.Set("gameSubState", 0);
            while (g.Sub != 3) g.Tick();
            // Stage 13's icon, on the code's own touch box for it.
            Tap(g, 31, 125);
            Assert.Equal(13, g.Get<int>("stage_no"));
            g.Tick(10);
            // After ten ticks the map cursor has reached the tapped icon's point.
            Assert.Equal(new[] { 31, 125 }, new[] { g.Get<int>("cursorX"), g.Get<int>("cursorY") });
            Tap(g, 31, 125);
            g.TickUntil(2);
            // A second tap on the selected icon starts the stage; stage 13 opens in area 51.
            Assert.Equal(51, g.Get<int>("area_no"));
        }

        [Fact]
        public void TapsGoOnThroughPrologueBriefingAndDialog()
        {
            Game g = new Game();
            g.ToTitle();
            g.Press(Keys.Return);
            Assert.Equal(21, g.State);
            // A tap moves the prologue (state 21) on to the briefing, state 4, which further taps
            // page through into play.
            Tap(g, 120, 150);
            g.TickUntil(4);
            for (int i = 0; i < 40 && g.State == 4; i++) Tap(g, 120, 150);
            g.TickUntil(2);
            g.Call("OnKeyDown", new KeyEventArgs(Keys.Right));
            // Walking right in play runs into a dialog, state 8, which taps close back to play.
            g.TickUntil(8);
            g.Call("OnKeyUp", new KeyEventArgs(Keys.Right));
            for (int i = 0; i < 10 && g.State == 8; i++) Tap(g, 120, 150);
            Assert.Equal(2, g.State);
        }

        [Fact]
        [Trait("Category", "Landscape")]
        public void LandscapeLaysOutForKeysAndPlays()
        {
            Game g = new Game();
            g.ToTitle();
            Assert.True(g.Get<bool>("bLandscapeMode"));
            // Touch is off in this layout, so the tap below changes nothing.
            Assert.False(g.Get<bool>("bAllowToTouch"));
            Assert.Equal(40, g.Get<int>("XO"));
            Tap(g, 160, 230);
            Assert.Equal(0, g.Get<int>("selectionIndex"));
            g.Press(Keys.Down);
            g.Press(Keys.Return);
            // The title's second row opens state 12; F2 goes back to the title, whose top row
            // starts a new game.
            Assert.Equal(12, g.State);
            g.Press(Keys.F2);
            g.TickUntil(1);
            g.Press(Keys.Up);
            g.Press(Keys.Return);
            g.TickUntil(21);
            g.Press(Keys.Return);
            g.TickUntil(4);
            for (int i = 0; i < 40 && g.State != 2; i++) g.Press(Keys.Return);
            g.TickUntil(2);
            g.Tick(5);
            int x = g.Get<int>("player_x");
            g.Hold(Keys.Right, 10);
            Assert.True(g.Get<int>("player_x") > x);
        }
    }
}
