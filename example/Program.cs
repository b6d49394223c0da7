// The start: builds the scene, plays the intro, then plays the game from commands on standard input,
// one a line: a shown button's name taps it, "type TEXT" fills the open name field, "back" presses
// the Android back key and "wait SECONDS" lets game time pass. "--amazon" uses the Amazon shop.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;

public static class Program {
  public static void Main(string[] args) {
    Scene scene = new Scene(args.Contains("--amazon"));
    Engine.Run(Scene.ZOOM_IN_SECONDS + 1);
    string line;
    while (!Application.quit && (line = Console.ReadLine()) != null) {
      line = line.Trim();
      if (line == "") continue;
      Console.WriteLine("> " + line);
      string[] words = line.Split(' ', 2);
      string rest = words.Length > 1 ? words[1] : "";
      if (words[0] == "wait") {
        if (double.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out double seconds)) Engine.Run(seconds);
        else Console.WriteLine("wait takes a number of seconds");
        continue;
      }
      if (words[0] == "back") Input.Release(KeyCode.Escape);
      else if (words[0] == "type") { if (!scene.Type(rest)) Console.WriteLine("no name field is open"); }
      else if (!scene.Tap(line)) Console.WriteLine("no button \"" + line + "\" is shown");
      // Time for the dialogs' animations.
      Engine.Run(2);
    }
  }
}
