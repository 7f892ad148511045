// Stand-in for the host game's types: beatmap data and what builds it.
#pragma warning disable CS9113, CS9124
using static BeatmapSaveDataVersion3.BeatmapSaveData;
using static BeatmapDataLoader;

public class BeatmapData(int numberOfLines) {
    public List<BeatmapObjectData> beatmapObjectDatas = [];
    public List<BeatmapEventData> beatmapEventDatas = [];
    public List<string> specialBasicBeatmapEventKeywords = [];

    public void AddBeatmapObjectData(BeatmapObjectData item) => beatmapObjectDatas.Add(item);
    public void InsertBeatmapEventData(BeatmapEventData item) => beatmapEventDatas.Add(item);
    public void AddSpecialBasicBeatmapEventKeyword(string keyword) => specialBasicBeatmapEventKeywords.Add(keyword);
    public void ProcessRemainingData() { }

    public void ProcessAndSortBeatmapData() {
        beatmapObjectDatas = beatmapObjectDatas.OrderBy(item => item.time).ToList();
        beatmapEventDatas = beatmapEventDatas.OrderBy(item => item.time).ToList();
    }
}

public class BeatmapDataItem { public float time; }
public class BeatmapObjectData : BeatmapDataItem;
public class BeatmapEventData : BeatmapDataItem;
public class BasicBeatmapEventData : BeatmapEventData;
public class ColorBoostBeatmapEventData : BeatmapEventData;
public class BeatmapEventDataBoxGroup : BeatmapEventData { public float beat; }

public class BPMChangeBeatmapEventData : BeatmapEventData {
    /// <summary>
    /// This stub ignores the bpm argument. The host type keeps it.
    /// </summary>
    public BPMChangeBeatmapEventData(float time, float bpm) => this.time = time;
}

public enum BeatmapDifficulty { }
public enum EnvironmentEffectsFilterPreset { }

public record EnvironmentKeywords(params string[] keywords);
public record EnvironmentLightGroups(params int[] groupIds);

public record DefaultEnvironmentEvents(params EventBoxGroup[] eventBoxGroups) {
    public bool isEmpty => eventBoxGroups.Length == 0;
}

public record PlayerSpecificSettings(
    Dictionary<BeatmapDifficulty, EnvironmentEffectsFilterPreset> environmentEffectsFilterPresets) {
    public EnvironmentEffectsFilterPreset GetEnvironmentEffectsFilterPreset(BeatmapDifficulty difficulty) =>
        environmentEffectsFilterPresets.GetValueOrDefault(difficulty);
}

public class MultipleSortedListsEnumerator<T>(params IEnumerable<T>[] lists) where T : BeatmapSaveDataItem {
    public IEnumerator<T> GetEnumerator() => lists.SelectMany(list => list).OrderBy(item => item.beat).GetEnumerator();
}

public class DataItemConvertor<TIn>(Func<TIn, object> convert) {
    public object Convert(object item) => convert((TIn)item);
}

public class DefaultDataConvertor<TBase, TIn, TOut>() : DataItemConvertor<TIn>(item => default(TOut));

public class DataConvertor<TBase> {
    readonly Dictionary<Type, Func<object, object>> convertors = [];

    public void AddConvertor<TIn>(DataItemConvertor<TIn> convertor) => convertors[typeof(TIn)] = convertor.Convert;
    public TBase ProcessItem(object item) => (TBase)convertors[item.GetType()](item);
}

public class BeatmapEventDataBoxGroupLists(BeatmapData beatmapData, BpmTimeProcessor processor, bool _) {
    readonly List<BeatmapEventDataBoxGroup> boxGroups = [];

    public void Insert(int groupId, BeatmapEventDataBoxGroup group) => boxGroups.Add(group);

    public void SyncWithBeatmapData() {
        foreach (BeatmapEventDataBoxGroup group in boxGroups.OrderBy(group => group.beat)) {
            group.time = processor.ConvertBeatToTime(group.beat);
            beatmapData.InsertBeatmapEventData(group);
        }
    }
}

public static class DefaultEnvironmentEventsFactory {
    public static void InsertDefaultEnvironmentEvents(BeatmapData beatmapData,
        BeatmapEventDataBoxGroupLists eventBoxGroupLists, DefaultEnvironmentEvents defaultEnvironmentEvents,
        EnvironmentLightGroups environmentLightGroups) {
        var convertor = new EventBoxGroupConvertor(environmentLightGroups);
        foreach (EventBoxGroup saveData in defaultEnvironmentEvents.eventBoxGroups)
            if (convertor.Convert(saveData) is { } group)
                eventBoxGroupLists.Insert(saveData.groupId, group);
    }
}

public class BeatmapDataLoader {
    public class BpmTimeProcessor(float startBpm, List<BpmChangeEventData> bpmEvents) {
        int index;
        float beat, time, bpm = startBpm;

        public void Reset() => (index, beat, time, bpm) = (0, 0f, 0f, startBpm);

        public float ConvertBeatToTime(float toBeat) {
            for (; index < bpmEvents.Count && bpmEvents[index].beat <= toBeat; index++) {
                time += (bpmEvents[index].beat - beat) * 60f / bpm;
                beat = bpmEvents[index].beat;
                bpm = bpmEvents[index].bpm;
            }
            return time + (toBeat - beat) * 60f / bpm;
        }
    }

    public class SpecialEventsFilter(BasicEventTypesWithKeywords types, EnvironmentKeywords environmentKeywords) {
        readonly HashSet<int> rejected = types.data.Where(item => !environmentKeywords.keywords.Contains(item.keyword))
            .SelectMany(item => item.eventTypes).ToHashSet();

        public bool IsEventValid(int eventType) => !rejected.Contains(eventType);
    }

    public class EventBoxGroupConvertor(EnvironmentLightGroups environmentLightGroups) {
        public BeatmapEventDataBoxGroup Convert(EventBoxGroup saveData) => environmentLightGroups.groupIds
            .Contains(saveData.groupId) ? new BeatmapEventDataBoxGroup { beat = saveData.beat } : null;
    }

    public class TimeConvertor<TIn, TOut>(BpmTimeProcessor processor, Func<TIn, bool> isValid = null)
        : DataItemConvertor<TIn>(item => isValid?.Invoke(item) == false
            ? null
            : new TOut { time = processor.ConvertBeatToTime(item.beat) })
        where TIn : BeatmapSaveDataItem where TOut : BeatmapDataItem, new();

    public class ColorNoteConvertor(BpmTimeProcessor processor)
        : TimeConvertor<ColorNote, BeatmapObjectData>(processor);
    public class BombNoteConvertor(BpmTimeProcessor processor) : TimeConvertor<BombNote, BeatmapObjectData>(processor);
    public class ObstacleConvertor(BpmTimeProcessor processor) : TimeConvertor<Obstacle, BeatmapObjectData>(processor);
    public class SliderConvertor(BpmTimeProcessor processor) : TimeConvertor<Slider, BeatmapObjectData>(processor);
    public class BurstSliderConvertor(BpmTimeProcessor processor)
        : TimeConvertor<BurstSlider, BeatmapObjectData>(processor);
    public class WaypointConvertor(BpmTimeProcessor processor) : TimeConvertor<Waypoint, BeatmapObjectData>(processor);
    public class RotationEventConvertor(BpmTimeProcessor processor)
        : TimeConvertor<RotationEvent, BeatmapEventData>(processor);
    public class ColorBoostEventConvertor(BpmTimeProcessor processor)
        : TimeConvertor<ColorBoostEventData, ColorBoostBeatmapEventData>(processor);
    public class BasicEventConvertor(BpmTimeProcessor processor, SpecialEventsFilter filter)
        : TimeConvertor<BasicEventData, BasicBeatmapEventData>(processor, item => filter.IsEventValid(item.eventType));
    public class BpmEventConvertor(BpmTimeProcessor processor) : DataItemConvertor<BpmChangeEventData>(
        item => new BPMChangeBeatmapEventData(processor.ConvertBeatToTime(item.beat), item.bpm));
}
