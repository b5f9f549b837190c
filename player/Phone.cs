using System;
using System.Globalization;
using System.Linq;
using GridSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityStandIn;

namespace Player
{
    /// <summary>
    /// The phone the game runs on: turns each typed command into what a user's finger or the back
    /// key would do, then runs frames until the screen settles.
    /// </summary>
    public class Phone
    {
        private const int dragSteps = 20;
        private const int minFrames = 5;
        private const int maxFrames = 180;

        /// <summary>
        /// Registers the assets and scenes, opens the menu scene and lets it settle.
        /// </summary>
        public static Phone Start()
        {
            ScreenPrinter.Forget();
            GameAssets.Register();
            Scenes.Register();
            SceneManager.LoadScene(Scenes.menuScene);
            Phone phone = new Phone();
            phone.Settle();
            return phone;
        }

        /// <summary>
        /// Runs one command (click NAME, tap, drop COL ROW, back, wait SECONDS, background,
        /// foreground, quit); returns false once the app has quit.
        /// </summary>
        public bool Run(string command)
        {
            string[] words = command.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                return true;
            }

            ScreenPrinter.Forget();
            try
            {
                switch (words[0] + "/" + (words.Length - 1))
                {
                    case "click/1": Click(words[1]); break;
                    case "tap/0": Tap(); break;
                    case "drop/2": Drop(int.Parse(words[1]), int.Parse(words[2])); break;
                    case "back/0": Engine.PressKey(KeyCode.Escape); break;
                    case "wait/1": Frames((int)Math.Round(double.Parse(words[1], CultureInfo.InvariantCulture) * 60)); break;
                    case "background/0": Engine.SetApplicationPause(true); break;
                    case "foreground/0": Engine.SetApplicationPause(false); break;
                    case "quit/0": Engine.Quit(); return false;
                    default: Console.WriteLine("unknown command: " + command); return true;
                }
            }
            catch (FormatException)
            {
                Console.WriteLine("not a number in: " + command);
                return true;
            }

            Settle();
            if (Engine.quitRequested)
            {
                Engine.Quit();
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs frames until no tween runs and no menu is being presented: at least a few, at most
        /// three seconds' worth.
        /// </summary>
        public void Settle()
        {
            for (int i = 1; i <= maxFrames && !Engine.quitRequested; i++)
            {
                Frame();
                MenuManager menuManager = UnityEngine.Object.FindObjectOfType<MenuManager>();
                if (i >= minFrames && LeanTween.tweensRunning == 0 && (menuManager == null || !menuManager.isPresenting))
                {
                    return;
                }
            }
        }

        /// <summary>
        /// One frame, after which the screen notes the floating texts that are up.
        /// </summary>
        private static void Frame()
        {
            Engine.Frame();
            ScreenPrinter.Watch();
        }

        private static void Frames(int count)
        {
            for (int i = 0; i < count; i++)
            {
                Frame();
            }
        }

        /// <summary>
        /// Presses the active, interactable button of that name (or label), as a touch on it
        /// would while the EventSystem takes input.
        /// </summary>
        private static void Click(string name)
        {
            if (EventSystem.current == null || !EventSystem.current.enabled)
            {
                Console.WriteLine("(the screen takes no touches now)");
                return;
            }

            Button button = ScreenPrinter.ActiveButtons().FirstOrDefault(b => b.interactable && (b.name == name || ScreenPrinter.Label(b) == name));
            if (button == null)
            {
                Console.WriteLine("no button " + name + " to press");
                return;
            }
            button.onClick.Invoke();
        }

        /// <summary>
        /// A finger down and up on the tray piece's first block.
        /// </summary>
        private static void Tap()
        {
            Transform block = FirstBlock();
            if (block == null)
            {
                return;
            }

            Vector2 position = ToScreen(block.position);
            Touch(TouchPhase.Began, position, Vector2.zero);
            Touch(TouchPhase.Ended, position, Vector2.zero);
            Frame();
        }

        /// <summary>
        /// Drags the tray piece in steps, a frame each, until its first block is over cell (col,
        /// row), then lets go.
        /// </summary>
        private static void Drop(int col, int row)
        {
            Transform block = FirstBlock();
            if (block == null)
            {
                return;
            }

            Grid grid = UnityEngine.Object.FindObjectOfType<Board>().grid;
            if (!grid.IsOnGrid(col, row))
            {
                Console.WriteLine("no cell " + col + " " + row);
                return;
            }
            Vector3 target = grid.GetGridBlocks()[row][col].transform.position;

            Vector2 start = ToScreen(block.position);
            Vector2 finger = start;
            Touch(TouchPhase.Began, start, Vector2.zero);

            // A dragged piece lifts itself about 4 units above the finger, so the finger aims
            // below the cell; the last move puts the block right over the cell's centre.
            Vector2 end = ToScreen(target + Vector3.down * 4);
            for (int i = 1; i <= dragSteps; i++)
            {
                finger = Move(finger, start + (end - start) * ((float)i / dragSteps));
            }
            finger = Move(finger, finger + ToScreen(target) - ToScreen(block.position));

            Touch(TouchPhase.Ended, finger, Vector2.zero);
            Frame();
        }

        private static Vector2 Move(Vector2 from, Vector2 to)
        {
            Touch(TouchPhase.Moved, to, to - from);
            return to;
        }

        private static void Touch(TouchPhase phase, Vector2 position, Vector2 delta)
        {
            Engine.SetTouches(new Touch { fingerId = 0, phase = phase, position = position, deltaPosition = delta });
            Frame();
        }

        private static Transform FirstBlock()
        {
            Board board = UnityEngine.Object.FindObjectOfType<Board>();
            if (board == null || board.pieceTray.pieces == null || board.pieceTray.pieces.Count == 0)
            {
                Console.WriteLine("no piece in the tray");
                return null;
            }
            return board.pieceTray.pieces[0].blocks[0].transform;
        }

        private static Vector2 ToScreen(Vector3 world)
        {
            return Camera.main.WorldToScreenPoint(world);
        }
    }
}
