using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Example
{
    // Starts the game at scene 0 and turns each typed line (or a piped file) into input; one frame runs after each input.
    public static class Program
    {
        public static void Main()
        {
            Game.Start();
            // One frame runs before the first look, so the opening state is printed after the same
            // step every later input gets.
            Game.Frame();
            Console.WriteLine(Game.Look());
            string line;
            // Reading stops at end of input or once a quit has been requested, so lines after
            // "quit" are never read.
            while (!EngineHost.quitRequested && (line = Console.ReadLine()) != null)
            {
                line = line.Trim();
                // Blank lines and lines starting with # are skipped without costing a frame.
                if (line.Length == 0 || line.StartsWith("#")) continue;
                try
                {
                    if (!Run(line)) Console.WriteLine("? " + line);
                }
                catch (Exception e) when (e is FormatException || e is OverflowException || e is IndexOutOfRangeException || e is ArgumentException)
                {
                    Console.WriteLine("? " + line + " (" + e.Message + ")");
                }
                // Every line that gets this far costs one frame, even one answered with "?". Only
                // lines starting with "wait" and the exact line "look" skip it.
                if (!line.StartsWith("wait") && line != "look") Game.Frame();
            }
        }

        static float Number(string s) => float.Parse(s, CultureInfo.InvariantCulture);

        static Vector2 Vector(string s)
        {
            switch (s)
            {
                case "up": case "north": return new Vector2(0, 1);
                case "down": case "south": return new Vector2(0, -1);
                case "left": case "west": return new Vector2(-1, 0);
                case "right": case "east": return new Vector2(1, 0);
            }
            Vector2 v = Point(s);
            // "3,4" becomes (0.6, 0.8), while "0.5,0" stays as typed.
            return v.magnitude > 1 ? v.normalized : v; // as a stick or a key composite delivers it
        }

        // x,y as it is: the mouse position in pixels
        static Vector2 Point(string s)
        {
            string[] xy = s.Split(',');
            return new Vector2(Number(xy[0]), Number(xy[1]));
        }

        // one line, one input; false when the line means nothing here
        static bool Run(string line)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            // words[0] always exists here, since blank lines never reach Run.
            string rest = line.Substring(words[0].Length).Trim();
            switch (words[0])
            {
                case "look": Console.WriteLine(Game.Look()); return true;
                case "wait": Game.Wait(Number(words[1])); return true;
                case "quit": Application.Quit(); return true;
                case "move": Game.Move(Vector(words[1]), Number(words[2])); return true;
                case "drag": return Game.ItemIn(words[1]) is InventoryItem item && Game.Slot(words[2]) is GameObject slot && Game.Drag(item.gameObject, slot);
                case "hover": Game.Hover(Game.ItemIn(words[1])); return true;
                // Everything before the last word is the text and the last word is its target.
                // With no space in rest, LastIndexOf gives -1 and Substring throws.
                case "type": return Game.Type(rest.Substring(0, rest.LastIndexOf(' ')), words[^1]);
                case "pick": return Game.Pick(rest);
                case "click":
                    int at = rest.IndexOf(" @"), hash = rest.IndexOf(" #");
                    // " #" wins over " @" when both are present. The text after it must parse as
                    // an int.
                    if (hash >= 0) return Game.Click(rest.Substring(0, hash), null, int.Parse(rest.Substring(hash + 2)));
                    return at >= 0 ? Game.Click(rest.Substring(0, at), rest.Substring(at + 2)) : Game.Click(rest);
            }
            if (!Assets.actions.ContainsKey(words[0])) return false;
            // The first word holding a comma is the value. For Move it is a direction clamped to
            // length 1, for other actions a pixel point, and with no such word it stays null.
            // "gamepad" anywhere on the line marks the input as coming from a gamepad.
            Vector2? value = words.Skip(1).Where(w => w.Contains(',')).Select(w => words[0] == "Move" ? Vector(w) : Point(w)).Cast<Vector2?>().FirstOrDefault();
            Game.Perform(words[0], words.Contains("gamepad"), value);
            return true;
        }
    }
}
