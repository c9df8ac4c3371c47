using System;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Bionic.Tests
{
    /// <summary>
    /// Drives BionicWM as the form's timer and keyboard do: each Tick is one run() of the game
    /// loop, and Press sends a key down and up through the form's own key handlers.
    /// </summary>
    class Game
    {
        const BindingFlags ANY = BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic;

        public readonly BionicWM wm;

        /// <summary>
        /// A new program; fresh deletes the saved game and options first, as on a first start.
        /// </summary>
        public Game(bool fresh = true)
        {
            if (fresh)
            {
                string dir = Path.GetDirectoryName(typeof(BionicWM).Assembly.Location);
                File.Delete(Path.Combine(dir, "save_data"));
                File.Delete(Path.Combine(dir, "option_data"));
            }
            wm = new BionicWM();
            // Statics that a new process would start with cleared.
            Set("load_game", 0);
            Set("titleLastIndex", 0);
        }


        public T Get<T>(string name)
        {
            return (T)Convert.ChangeType(typeof(BionicWM).GetField(name, ANY).GetValue(wm), typeof(T));
        }

        public object Get(string name)
        {
            return typeof(BionicWM).GetField(name, ANY).GetValue(wm);
        }

        public void Set(string name, object value)
        {
            FieldInfo f = typeof(BionicWM).GetField(name, ANY);
            f.SetValue(wm, Convert.ChangeType(value, f.FieldType));
        }

        public object Call(string name, params object[] args)
        {
            Type[] types = Array.ConvertAll(args, a => a.GetType());
            return typeof(BionicWM).GetMethod(name, ANY, null, types, null).Invoke(wm, args);
        }

        public int State { get { return Get<int>("gameState"); } }
        public int Sub { get { return Get<int>("gameSubState"); } }

        public void Tick(int n = 1)
        {
            for (int i = 0; i < n; i++)
            {
                Call("run");
            }
        }

        /// <summary>
        /// Ticks until the state is reached; fails after limit ticks.
        /// </summary>
        public void TickUntil(int state, int limit = 300)
        {
            for (int i = 0; i < limit && State != state; i++)
            {
                Tick();
            }
            Assert.Equal(state, State);
        }

        public void Press(Keys key, int ticks = 3)
        {
            Call("OnKeyDown", new KeyEventArgs(key));
            Tick();
            Call("OnKeyUp", new KeyEventArgs(key));
            Tick(ticks - 1);
        }

        /// <summary>
        /// Holds a key for up to ticks ticks, or until done is true; tells whether done is.
        /// </summary>
        public bool Hold(Keys key, int ticks, Func<bool> done = null)
        {
            done = done ?? (() => false);
            Call("OnKeyDown", new KeyEventArgs(key));
            for (int i = 0; i < ticks && !done(); i++)
            {
                Tick();
            }
            Call("OnKeyUp", new KeyEventArgs(key));
            Tick();
            return done();
        }

        /// <summary>
        /// From start to the title menu: the logo's wait is cut short, then the sound question
        /// is answered (Up first for NO).
        /// </summary>
        public void ToTitle(bool soundOn = false)
        {
            Tick();
            Set("inTime", Environment.TickCount - 4000);
            TickUntil(23);
            if (!soundOn)
            {
                Press(Keys.Up);
            }
            Press(Keys.Return);
            TickUntil(1);
            while (Sub != 2)
            {
                Tick();
            }
        }

        public string[] Items { get { return (string[])Get("selectionItems"); } }
        public string Text(int id) { return ((string[])Get("text"))[id]; }
    }
}
