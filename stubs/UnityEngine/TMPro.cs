// Plain stand-in for TextMeshPro (TMPro): only the members the game's scripts call.
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : Graphic
    {
        public string text { get; set; } = "";
    }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        string current = "";
        public string text
        {
            get => current;
            set { if (current == value) return; current = value; onValueChanged.Invoke(value); }
        }
    }

    public class TMP_Dropdown : Selectable
    {
        public class OptionData { public string text; public OptionData(string text) { this.text = text; } }
        public class DropdownEvent : UnityEvent<int> { }
        public DropdownEvent onValueChanged = new DropdownEvent();
        public List<OptionData> options = new List<OptionData>();
        int current;
        public int value
        {
            get => current;
            // This stub stores any index as given, unlike TMP_Dropdown, which clamps the value to
            // the option range.
            set { if (current == value || options.Count == 0) return; current = value; onValueChanged.Invoke(value); }
        }
    }
}
