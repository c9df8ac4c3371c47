using System.Windows.Forms;
using Xunit;

namespace Bionic.Tests
{
    /// <summary>
    /// The program's own parts as it joins them: saving, key bindings.
    /// </summary>
    public class ProgramTests
    {
        [Fact]
        public void SavedGameComesBackThroughContinue()
        {
            Game g = new Game();
            g.ToTitle();
            g.Set("stage_no", 5);
            g.Set("player_exp", 123);
            g.Set("player_rest", 2);
            ((sbyte[][])g.Get("item_list"))[2][1] = 1;
            ((sbyte[])g.Get("stage_flg"))[4] = 1;
            ((short[][])g.Get("event_list"))[15][6] = 1;
            g.Call("saveGame");
            g.Set("stage_no", 0);
            g.Set("player_exp", 0);
            g.Set("player_rest", 0);

            Game h = new Game(false);
            h.ToTitle();
            Assert.Equal(h.Text(129), h.Items[1]);
            h.Press(Keys.Down);
            h.Press(Keys.Return);
            Assert.Equal(3, h.State);
            Assert.Equal(5, h.Get<int>("stage_no"));
            Assert.Equal(123, h.Get<int>("player_exp"));
            Assert.Equal(2, h.Get<int>("player_rest"));
            Assert.Equal(1, ((sbyte[][])h.Get("item_list"))[2][1]);
            Assert.Equal(1, ((sbyte[])h.Get("stage_flg"))[4]);
            Assert.Equal(1, ((short[][])h.Get("event_list"))[15][6]);
        }

        [Fact]
        public void DefaultKeysGiveTheInGameMasks()
        {
            Game g = new Game();
            g.ToTitle();
            Assert.Equal(BionicWM.Key_UP, g.Get<int>("key_up"));
            Assert.Equal(BionicWM.Key_LEFT, g.Get<int>("key_left"));
            Assert.Equal(BionicWM.Key_SEL, g.Get<int>("key_fire"));
            Assert.Equal(BionicWM.Key_POUND | BionicWM.Key_SOFT1, g.Get<int>("key_wire"));
            Assert.Equal(BionicWM.Key_STAR, g.Get<int>("key_item"));
            Assert.Equal(0, g.Get<int>("key_wire_up"));
        }

        [Fact]
        public void ChangedBindingIsKeptAcrossStarts()
        {
            Game g = new Game();
            g.ToTitle();
            ((int[][])g.Get("keyActions"))[5][0] = BionicWM.KEY_STAR;
            g.Call("setKeyConfig");
            g.Call("writeTimes", g.Get("option_data"), "option_data");

            Game h = new Game(false);
            h.ToTitle();
            Assert.Equal(BionicWM.KEY_STAR, ((int[][])h.Get("keyActions"))[5][0]);
            Assert.Equal(BionicWM.Key_STAR, h.Get<int>("key_fire"));
            Assert.Equal(BionicWM.Key_UP, h.Get<int>("key_up"));
        }
    }
}
