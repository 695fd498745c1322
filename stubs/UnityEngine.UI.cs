// Stand-in for Unity's UI: nothing is drawn; texts, images and buttons hold their state.
using System;

namespace UnityEngine.UI;

public class Text : Behaviour { public string text = ""; }

public class Image : Behaviour { public Sprite sprite; }

public class Button : Behaviour
{
    public ButtonClickedEvent onClick = new();

    public class ButtonClickedEvent
    {
        Action listeners;
        public void AddListener(Action call) => listeners += call;
        public void Invoke() => listeners?.Invoke();
    }
}
