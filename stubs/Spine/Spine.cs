// Stand-in for the Spine runtime (Spine.AnimationState and friends): named animations on tracks,
// played in order, each lasting Animation.Duration; events are raised by the host or a test.
using System.Collections.Generic;

namespace Spine {
  // Named apart from UnityEngine.Animation, which FinishScreen uses beside `using Spine`.
  public class TrackAnimation {
    public string Name;
    public float Duration = 5f;
  }

  public class EventData {
    public string Name;
  }

  public class Event {
    public EventData Data;
  }

  public class TrackEntry {
    public TrackAnimation Animation;
    public bool Loop;
    public float Time;
    public float EndTime { get { return Animation.Duration; } }
  }

  public delegate void EventDelegate(AnimationState state, int trackIndex, Event e);

  public class AnimationState {
    // Per track: the current entry first, then the queued ones.
    private readonly Dictionary<int, List<TrackEntry>> tracks = new Dictionary<int, List<TrackEntry>>();

    public event EventDelegate Event;

    // The stand-in starts a queued entry when the one before it ends; delay is not modelled.
    public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay) {
      var entry = new TrackEntry { Animation = new TrackAnimation { Name = animationName }, Loop = loop };
      if (!tracks.ContainsKey(trackIndex)) tracks[trackIndex] = new List<TrackEntry>();
      tracks[trackIndex].Add(entry);
      return entry;
    }

    public void ClearTracks() {
      tracks.Clear();
    }

    public TrackEntry GetCurrent(int trackIndex) {
      List<TrackEntry> t;
      return tracks.TryGetValue(trackIndex, out t) && t.Count > 0 ? t[0] : null;
    }

    public void Update(float delta) {
      foreach (var t in tracks.Values) {
        if (t.Count == 0) continue;
        t[0].Time += delta;
        // A looping entry keeps its time growing (callers take it modulo EndTime).
        while (t.Count > 1 && !t[0].Loop && t[0].Time >= t[0].EndTime) {
          t[1].Time = t[0].Time - t[0].EndTime;
          t.RemoveAt(0);
        }
      }
    }

    // Host hook: what a keyed event in the playing animation does.
    public void RaiseEvent(int trackIndex, string name) {
      if (Event != null) Event(this, trackIndex, new Spine.Event { Data = new EventData { Name = name } });
    }
  }
}

namespace Spine.Unity {
  public class SkeletonGraphic : UnityEngine.MonoBehaviour {
    public Spine.AnimationState AnimationState = new Spine.AnimationState();
    public float timeScale = 1f;

    void Update() {
      AnimationState.Update(UnityEngine.Time.deltaTime * timeScale);
    }
  }
}
