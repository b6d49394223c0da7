// Stand-in for the NGUI plugin's widgets (no namespace, as in the plugin): a panel, a label whose
// text is printed when it changes, an input field and a toggle with its group.
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour { }

public class UILabel : MonoBehaviour {
  string _text = "";
  public string text {
    get { return _text; }
    set {
      if (value == _text) return;
      _text = value;
      Engine.Print(name + ": \"" + value.Replace("\n", "\\n") + "\"");
    }
  }
}

public class UIInput : MonoBehaviour {
  public string value = "";
  public string defaultText = "";
}

// Setting value sets current and fires onChange; turning one toggle of a group on turns the others
// off. A toggle of a group that can't be none is only turned off by another one turning on.
public class UIToggle : MonoBehaviour {
  public static UIToggle current;
  public int group;
  public bool optionCanBeNone;
  public List<Action> onChange = new List<Action>();
  bool _value;

  public bool value {
    get { return _value; }
    set {
      if (!value && !optionCanBeNone && group != 0) return;
      Set(value);
    }
  }

  void Set(bool state) {
    if (state == _value) return;
    if (state && group != 0)
      foreach (UIToggle t in FindObjectsOfType<UIToggle>())
        if (t != this && t.group == group) t.Set(false);
    _value = state;
    UIToggle previous = current;
    current = this;
    foreach (Action a in onChange) a();
    current = previous;
  }
}
