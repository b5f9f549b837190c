using System.Collections.Generic;
using System.Linq;
using System.Text;
using GridSystem;
using MenuSystem;
using UnityEngine;
using UnityEngine.UI;
using UnityStandIn;

namespace Player
{
    /// <summary>
    /// What the screen shows, as text: the scene, each active menu with its texts and buttons
    /// ([name] can be pressed, (name) cannot; a toggle shows its icon, e.g. [sound: on]), texts
    /// outside the menus (floating texts) as quoted lines, and in the game the board (a letter, '.'
    /// for an empty cell, '-' for one that takes nothing now) and the tray's piece.
    /// </summary>
    public static class ScreenPrinter
    {
        private static readonly List<Text> _floatingTexts = new List<Text>();

        /// <summary>
        /// Notes the texts up outside the menus after a frame, so the screen printed once the
        /// command has settled shows them even when they have faded out meanwhile.
        /// </summary>
        public static void Watch()
        {
            _floatingTexts.AddRange(Live<Text>().Where(IsShown).Where(t => Parent<Menu>(t.transform) == null)
                .Where(t => !_floatingTexts.Exists(noted => ReferenceEquals(noted, t))).ToList());
        }

        /// <summary>
        /// Forgets the noted texts as a new command starts.
        /// </summary>
        public static void Forget()
        {
            _floatingTexts.Clear();
        }

        public static string Print()
        {
            StringBuilder screen = new StringBuilder();
            screen.AppendLine("== " + (Engine.activeSceneIndex == Scenes.gameScene ? "game" : "menu") + " ==");

            foreach (Menu menu in Live<Menu>())
            {
                screen.Append(menu.name);
                foreach (Text text in menu.GetComponentsInChildren<Text>().Where(IsShown).Where(t => Parent<Button>(t.transform) == null))
                {
                    screen.Append("  " + text.name + ": " + text.text);
                }
                foreach (Button button in menu.GetComponentsInChildren<Button>().Where(b => b.gameObject.activeInHierarchy))
                {
                    string name = Label(button) + State(button);
                    screen.Append(button.interactable ? "  [" + name + "]" : "  (" + name + ")");
                }
                screen.AppendLine();
            }

            Watch();
            foreach (Text text in _floatingTexts)
            {
                screen.AppendLine("\"" + text.text + "\"");
            }

            Board board = Object.FindObjectOfType<Board>();
            if (board != null && board.grid.GetGridBlocks() != null)
            {
                foreach (GridBlock[] row in board.grid.GetGridBlocks())
                {
                    screen.AppendLine("  " + string.Join(" ", row.Select(Cell)));
                }
                if (board.pieceTray.gameObject.activeInHierarchy && board.pieceTray.pieces.Count > 0)
                {
                    screen.AppendLine(Tray(board.pieceTray.pieces[0]));
                }
            }
            return screen.ToString();
        }

        /// <summary>
        /// The buttons a finger can reach now: active ones, in the order the scene made them.
        /// </summary>
        public static IEnumerable<Button> ActiveButtons()
        {
            return Live<Button>();
        }

        /// <summary>
        /// A button's name on screen: its text when it has one (the language buttons), else its
        /// GameObject's name.
        /// </summary>
        public static string Label(Button button)
        {
            Text text = button.GetComponentsInChildren<Text>().FirstOrDefault(IsShown);
            return text != null ? text.text : button.name;
        }

        /// <summary>
        /// The on/off state of a toggle button, from the sprite its icon shows.
        /// </summary>
        private static string State(Button button)
        {
            Image icon = button.transform.childCount > 0 ? button.transform.GetChild(0).GetComponent<Image>() : null;
            return icon != null && icon.sprite != null ? ": " + icon.sprite.name : "";
        }

        private static IEnumerable<T> Live<T>() where T : Component
        {
            return Engine.rootObjects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.GetComponentsInChildren<T>())
                .Where(c => c.gameObject.activeInHierarchy);
        }

        private static bool IsShown(Text text)
        {
            return text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(text.text);
        }

        private static T Parent<T>(Transform transform) where T : Component
        {
            for (; transform != null; transform = transform.parent)
            {
                T component = transform.GetComponent<T>();
                if (component != null)
                {
                    return component;
                }
            }
            return null;
        }

        private static string Cell(GridBlock cell)
        {
            return cell.HasElement() ? cell.element.GetBlock().type.ToString() : cell.isDisabled ? "-" : ".";
        }

        /// <summary>
        /// The piece's letters in reading order, which way it lies, and its first block (the one
        /// `drop` puts on the cell).
        /// </summary>
        private static string Tray(IPiece piece)
        {
            IList<IBlock> blocks = piece.blocks;
            bool across = blocks.Count < 2 || Mathf.Abs(blocks[0].transform.position.y - blocks[1].transform.position.y) < 0.1f;
            IEnumerable<IBlock> reading = across ? blocks.OrderBy(b => b.transform.position.x) : blocks.OrderByDescending(b => b.transform.position.y);
            return "tray: " + string.Join(" ", reading.Select(b => b.type)) + (across ? " across" : " down")
                + ", first " + blocks[0].type + (piece.isDragEnabled ? "" : ", cannot be dragged yet");
        }
    }
}
