/*
 * Plays the game without a screen, for the console and the tests. Start registers scenes once and
 * loads scene 0, Frame advances one engine frame, and Wait repeats frames at 60 per second. Input
 * is sent through Perform onto the shared actions in Assets. Pointer helpers find UI by label or
 * object name, move the real or virtual mouse there, and call the UI handler interfaces directly.
 * Look prints a text snapshot of the player, every visible canvas, and the nearest world object of
 * each name.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using TMPro;
using UnityEngine;
using Object = UnityEngine.Object;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.UI;
using UnityEngine.UI;

namespace Example
{
    // The host's part at run time: the frame loop, input actions from a device, and the clicks, drags and hovers
    // that Unity's EventSystem would deliver. The console (Program) and the tests play through it.
    public static class Game
    {
        /// <summary>
        /// Scenes.Register runs only on the first Start. Later calls only reload scene 0.
        /// </summary>
        static bool registered;
        static Notificationmanager notifications;
        /// <summary>
        /// Notes are compared by reference, so each notification object is printed once no matter
        /// how many frames it stays alive.
        /// </summary>
        static readonly HashSet<object> announced = new HashSet<object>(ReferenceEqualityComparer.Instance);
        /// <summary>
        /// The current hover target is remembered so the next Hover can send it a pointer-exit
        /// first.
        /// </summary>
        static InventoryItem hovered;

        public static void Start()
        {
            if (!registered) Scenes.Register();
            registered = true;
            EngineHost.LoadScene(0);
        }

        public static void Frame()
        {
            EngineHost.RunFrame();
            // The manager is searched for only while scene 1 is active and only until it is found.
            // Unity's null check becomes true once the object is destroyed, which starts the
            // search again.
            if (!notifications && EngineHost.activeScene == 1) notifications = Object.FindObjectOfType<Notificationmanager>();
            if (!notifications) return;
            // Every child of the manager is treated as a note and must carry a TMP_Text. A note is
            // printed the first frame it appears.
            foreach (Transform note in notifications.transform)
                if (announced.Add(note)) Console.WriteLine("[notification] " + note.GetComponent<TMP_Text>().text);
        }

        public static void Wait(float seconds)
        {
            // This runs 60 frames per simulated second, stopping early when a quit is requested.
            // Wait(0.5f) runs 30 frames, and anything under about 0.0083 s rounds down to no
            // frames.
            for (int i = Mathf.RoundToInt(seconds * 60); i > 0 && !EngineHost.quitRequested; i--) Frame();
        }

        public static void Perform(string action, bool gamepad = false, object value = null) =>
            EngineHost.Perform(Assets.actions[action], gamepad ? Gamepad.current : Keyboard.current, value);

        public static void Move(Vector2 direction, float seconds)
        {
            // The direction is held for the whole wait, then reset to zero so the player stops.
            Perform("Move", false, direction);
            Wait(seconds);
            Perform("Move", false, Vector2.zero);
        }

        // ---- pointer: what the EventSystem calls on the UI handler interfaces ----

        static bool UsesGamepad => Object.FindObjectOfType<InputDeviceManager>()?.CurrentGameDevice == Constants.GameDevice.Gamepad;

        static void PointAt(Vector3 position)
        {
            // With a gamepad, the virtual mouse's cursor image and its position state are moved
            // together. Otherwise the Point action gets the position.
            if (UsesGamepad)
            {
                VirtualMouseInput mouse = Object.FindObjectOfType<VirtualMouseInput>();
                mouse.GetComponentInChildren<Image>().transform.position = position;
                UnityEngine.InputSystem.LowLevel.InputState.Change(mouse.virtualMouse.position, (Vector2)position);
            }
            else Perform("Point", false, (Vector2)position);
        }

        static string Text(GameObject go) => go.GetComponentInChildren<TMP_Text>()?.text ?? go.GetComponentInChildren<Text>()?.text;
        static bool Named(GameObject go, string label) => go.name == label || go.name == label + "(Clone)";
        /// <summary>
        /// A null row matches anything. Otherwise some child of the component's parent, the
        /// component itself included, must have a TMP_Text equal to row. Since &amp;&amp; binds
        /// tighter than ||, the parent check applies only when a row is given.
        /// </summary>
        static bool InRow(Component c, string row) => row == null || c.transform.parent != null && c.transform.parent.Cast<Transform>().Any(t => t.GetComponent<TMP_Text>()?.text == row);

        /// <summary>
        /// A button matches when its label text equals the label or its name equals the label with
        /// or without "(Clone)". The index counts from 1 in FindObjectsOfType order, so index 2
        /// skips one match.
        /// </summary>
        public static Button FindButton(string label, string row = null, int index = 1) =>
            Object.FindObjectsOfType<Button>().Where(b => (Text(b.gameObject) == label || Named(b.gameObject, label)) && InRow(b, row)).Skip(index - 1).FirstOrDefault();

        public static bool Click(string label, string row = null, int index = 1)
        {
            Button button = FindButton(label, row, index);
            if (!button) return false;
            PointAt(button.transform.position);
            // Only click handlers on the button's own object run, not those on its label child. A
            // missing button returns false before any pointer move.
            foreach (IPointerClickHandler handler in button.GetComponentsInChildren<IPointerClickHandler>().Where(h => ((Component)h).gameObject == button.gameObject))
                handler.OnPointerClick(new PointerEventData());
            return true;
        }

        // slots by the names `look` prints: 1..20, melee, range, shield, armor, input, fuel, output
        public static GameObject Slot(string name)
        {
            // Numbered names count from 1, so "3" is child index 2 of MainInventory.
            if (int.TryParse(name, out int n)) return GameObject.Find("MainInventory")?.transform.GetChild(n - 1).gameObject;
            string[] equip = { "melee", "range", "shield", "armor" };
            // The word's position in the array is cast to UsableItemType, so "melee" is value 0
            // and "armor" is value 3.
            if (Array.IndexOf(equip, name) >= 0) return Object.FindObjectsOfType<EquipSlot>().FirstOrDefault(s => s.itemType == (Constants.UsableItemType)Array.IndexOf(equip, name))?.gameObject;
            // Other names are mapped to refine-menu slot objects or passed straight to
            // GameObject.Find.
            string slot = name == "input" ? "InputSlot" : name == "fuel" ? "RequiredResourceSlot" : name == "output" ? "OutputSlot" : name;
            return GameObject.Find(slot);
        }

        public static InventoryItem ItemIn(string slot) => Slot(slot)?.GetComponentInChildren<InventoryItem>();

        public static bool Drag(GameObject item, GameObject target)
        {
            PointerEventData data = new PointerEventData { pointerDrag = item };
            foreach (IBeginDragHandler h in item.GetComponentsInChildren<IBeginDragHandler>()) h.OnBeginDrag(data);
            // A begin-drag handler can clear pointerDrag to refuse the drag. In that case nothing
            // is dropped and the method returns false.
            if (data.pointerDrag == null) return false;
            PointAt(target.transform.position);
            foreach (IDragHandler h in item.GetComponentsInChildren<IDragHandler>()) h.OnDrag(data);
            // Only drop handlers on the target object itself receive the drop. End-drag is then
            // sent to the item whatever the drop did.
            foreach (IDropHandler h in target.GetComponentsInChildren<IDropHandler>().Where(h => ((Component)h).gameObject == target)) h.OnDrop(data);
            foreach (IEndDragHandler h in item.GetComponentsInChildren<IEndDragHandler>()) h.OnEndDrag(data);
            return true;
        }

        public static void Hover(InventoryItem item)
        {
            // The previous item gets its exit before the new item is entered. Passing null only
            // clears the hover.
            if (hovered) hovered.OnPointerExit(new PointerEventData());
            hovered = item;
            if (!item) return;
            PointAt(item.transform.position);
            item.OnPointerEnter(new PointerEventData());
        }

        public static bool Type(string row, string text)
        {
            // The text goes into the first input field whose row matches. The result tells whether
            // one was found.
            TMP_InputField field = Object.FindObjectsOfType<TMP_InputField>().FirstOrDefault(f => InRow(f, row));
            if (field) field.text = text;
            return field;
        }

        public static bool Pick(string option)
        {
            // The first dropdown that offers the option is switched to that option's index.
            TMP_Dropdown dropdown = Object.FindObjectsOfType<TMP_Dropdown>().FirstOrDefault(d => d.options.Any(o => o.text == option));
            if (dropdown) dropdown.value = dropdown.options.FindIndex(o => o.text == option);
            return dropdown;
        }

        // ---- what the screen shows ----

        public static string Look()
        {
            // The header shows the scene index and the engine time to one decimal.
            StringBuilder s = new StringBuilder("scene " + EngineHost.activeScene + ", " + Time.time.ToString("0.0", CultureInfo.InvariantCulture) + " s\n");
            Player player = Object.FindObjectOfType<Player>();
            if (player)
                s.Append($"HP {player.HP:0} | money {player.money} | at {player.transform.position} | gathering {player.gatheringSkillLevel} | crafting {player.craftingSkillLevel}\n");
            // Only root canvases are walked, and Describe recurses into their children.
            foreach (Canvas canvas in Object.FindObjectsOfType<Canvas>().Where(c => c.transform.parent == null)) Describe(canvas.transform, 0, s);
            if (!player) return s.ToString();
            s.Append("around (the nearest of each kind):");
            // Only root objects with a collider are listed, excluding the player, spawn managers
            // and terrain. They are sorted by distance and grouped by name, keeping the closest of
            // each name.
            foreach (Transform t in Object.FindObjectsOfType<Transform>()
                         .Where(t => t.parent == null && t.GetComponent<Collider>() && t != player.transform && !t.GetComponent<EnemyAndMerchantSpawnManager>() && !t.GetComponent<Terrain>())
                         .OrderBy(t => Vector3.Distance(t.position, player.transform.position)).GroupBy(t => t.name).Select(g => g.First()))
            {
                Slider bar = t.GetComponentsInChildren<Slider>().FirstOrDefault(b => b.gameObject.activeInHierarchy); // its world bar: HP, regrow or refine
                string state = bar ? " bar " + bar.value.ToString("0.00", CultureInfo.InvariantCulture) : "";
                s.Append($" {t.name} {t.position} {Vector3.Distance(t.position, player.transform.position):0.0}m{state};");
            }
            return s.Append('\n').ToString();
        }

        static void Describe(Transform t, int depth, StringBuilder s)
        {
            // An inactive object hides its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            string line = t.name;
            // Inventory children are shown by their 1-based slot number instead of their name.
            if (t.parent != null && t.parent.name == "MainInventory") line = "slot " + (t.GetSiblingIndex() + 1);
            if (t.GetComponent<EquipSlot>()) line = t.GetComponent<EquipSlot>().itemType + " slot";
            InventoryItem item = t.GetComponent<InventoryItem>();
            if (item) line += $": {item.item.name} x{item.count}" + (item.item is UsableItem ? $" durability {item.ItemDurability}" : "");
            // A button line replaces everything built so far. It is marked disabled when either
            // interactable or the component itself is off.
            if (t.GetComponent<Button>()) line = "[" + (Text(t.gameObject) ?? t.name) + "]" + (t.GetComponent<Button>().interactable && t.GetComponent<Button>().enabled ? "" : " (disabled)");
            else if (t.GetComponent<TMP_Text>()) line += ": " + t.GetComponent<TMP_Text>().text;
            if (t.GetComponent<TMP_InputField>()) line += ": '" + t.GetComponent<TMP_InputField>().text + "'";
            if (t.GetComponent<TMP_Dropdown>()) line += ": " + string.Join(" / ", t.GetComponent<TMP_Dropdown>().options.Select(o => o.text));
            if (t.GetComponent<Slider>()) line += ": " + t.GetComponent<Slider>().value.ToString("0.00", CultureInfo.InvariantCulture);
            if (t.GetComponent<Image>()?.sprite) line += " <" + t.GetComponent<Image>().sprite.name + ">";
            // Positions are shown only below depth 1 and only when they are not zero.
            if (t is RectTransform r && depth > 1 && r.anchoredPosition != Vector2.zero) line += " @" + r.anchoredPosition;
            if (t.GetComponent<SquareHide>() is SquareHide piece) line += " <" + piece.shapeImage.sprite?.name + "> rotated " + t.rotation.eulerAngles.z.ToString("0", CultureInfo.InvariantCulture);
            s.Append(new string(' ', depth * 2)).Append(line).Append('\n');
            // Buttons and items are not expanded, because their text is already on their own line.
            if (t.GetComponent<Button>() || item) return;
            foreach (Transform child in t) Describe(child, depth + 1, s);
        }
    }
}
