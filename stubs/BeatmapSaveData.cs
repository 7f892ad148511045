// Stand-in for the host game's types: version-3 save data.
namespace BeatmapSaveDataVersion3;

public class BeatmapSaveData {
    public bool useNormalEventsAsCompatibleEvents;
    public List<BpmChangeEventData> bpmEvents = [];
    public List<ColorNote> colorNotes = [];
    public List<BombNote> bombNotes = [];
    public List<Obstacle> obstacles = [];
    public List<Slider> sliders = [];
    public List<BurstSlider> burstSliders = [];
    public List<Waypoint> waypoints = [];
    public List<BasicEventData> basicBeatmapEvents = [];
    public List<ColorBoostEventData> colorBoostBeatmapEvents = [];
    public List<RotationEvent> rotationEvents = [];
    public List<EventBoxGroup> lightColorEventBoxGroups = [];
    public List<EventBoxGroup> lightRotationEventBoxGroups = [];
    public List<EventBoxGroup> lightTranslationEventBoxGroups = [];
    public BasicEventTypesWithKeywords basicEventTypesWithKeywords = new();

    public class BeatmapSaveDataItem { public float beat; }
    public class BpmChangeEventData : BeatmapSaveDataItem { public float bpm; }
    public class ColorNote : BeatmapSaveDataItem;
    public class BombNote : BeatmapSaveDataItem;
    public class Obstacle : BeatmapSaveDataItem;
    public class Slider : BeatmapSaveDataItem;
    public class BurstSlider : BeatmapSaveDataItem;
    public class Waypoint : BeatmapSaveDataItem;
    public class BasicEventData : BeatmapSaveDataItem { public int eventType; }
    public class ColorBoostEventData : BeatmapSaveDataItem;
    public class RotationEvent : BeatmapSaveDataItem;
    public class EventBoxGroup : BeatmapSaveDataItem { public int groupId; }

    public class BasicEventTypesWithKeywords {
        public List<BasicEventTypesForKeyword> data = [];

        public class BasicEventTypesForKeyword {
            public string keyword;
            public List<int> eventTypes = [];
        }
    }
}
