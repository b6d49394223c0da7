// Stand-in for the Parse SDK's analytics: there is no analytics server, so each event is printed
// (and so kept in Engine.log) instead of sent.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

namespace Parse {
  public static class ParseAnalytics {
    public static Task TrackEventAsync(string name) { return TrackEventAsync(name, null); }

    public static Task TrackEventAsync(string name, IDictionary<string, string> dimensions) {
      string values = dimensions == null ? "" : " (" + string.Join(", ", dimensions.Select(d => d.Key + "=" + d.Value)) + ")";
      Engine.Print("analytics: " + name + values);
      return Task.CompletedTask;
    }
  }
}
