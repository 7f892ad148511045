/*
 * These tests check BeatmapDataBuilder.BuildBeatmapData on small hand-built maps: conversion from
 * beats to seconds and sorting, when lighting events beyond the basic ones survive, keyword
 * filtering of basic events, and which event box groups are kept. Every test goes through Build,
 * which fixes a 120 bpm start, the default difficulty and light group 1 as the environment's only
 * light group, and fills in the arguments a test leaves out.
 */
using BeatmapSaveDataVersion3;
using Xunit;

public class BeatmapDataBuilderTests {
    /// <summary>
    /// Missing defaults become an empty DefaultEnvironmentEvents rather than null. Settings stay
    /// null unless given, and the environment gets no keywords unless some are passed.
    /// </summary>
    static BeatmapData Build(BeatmapSaveData map, bool designated = true, DefaultEnvironmentEvents defaults = null,
        PlayerSpecificSettings settings = null, params string[] keywords) =>
        BeatmapDataBuilder.BuildBeatmapData(map, default, 120f, designated, new EnvironmentKeywords(keywords),
            new EnvironmentLightGroups(1), defaults ?? new DefaultEnvironmentEvents(), settings);

    [Fact]
    public void BuildsSortedObjectsAndEventsInSeconds() {
        var map = new BeatmapSaveData();
        map.bpmEvents.Add(new() { beat = 4f, bpm = 60f });
        map.bombNotes.Add(new() { beat = 5f });
        map.colorNotes.Add(new() { beat = 2f });
        // Before the last note and the tempo change: right only after Reset.
        map.basicBeatmapEvents.Add(new() { beat = 1f });
        map.lightColorEventBoxGroups.Add(new() { beat = 6f, groupId = 1 });
        BeatmapData data = Build(map);
        // At 120 bpm a beat is 0.5 s, so the note at beat 2 gives 1 s. The bomb at beat 5 gives 4
        // × 0.5 + 1 × 1 = 3 s, because the tempo drops to 60 at beat 4. The bomb was added before
        // the note, so this also checks the sorting.
        Assert.Equal([1f, 3f], data.beatmapObjectDatas.Select(item => item.time));
        // The tempo change at beat 4 lands at 2 s, and the box group at beat 6 lands at 2 + 2 × 1
        // = 4 s. A tempo event at -100 s is expected as well, and it sorts first.
        Assert.Equal(["BPMChangeBeatmapEventData -100", "BasicBeatmapEventData 0.5", "BPMChangeBeatmapEventData 2",
            "BeatmapEventDataBoxGroup 4"], data.beatmapEventDatas.Select(item => $"{item.GetType().Name} {item.time}"));
    }

    /// <summary>
    /// Each row gives the designated flag, the map's compatible flag, whether default events are
    /// passed, the filter preset for the default difficulty, and the expected outcome. Without
    /// designation, full lighting needs compatible events and no defaults. With designation, it
    /// holds unless the preset is 10.
    /// </summary>
    [Theory]
    [InlineData(false, true, false, null, true)]
    [InlineData(false, true, true, null, false)]
    [InlineData(false, false, false, null, false)]
    [InlineData(true, false, false, 10, false)]
    [InlineData(true, false, false, 0, true)]
    public void FullLightingNeedsACompatibleEnvironmentAndAPresetOtherThan10(
        bool designated, bool compatible, bool withDefaults, int? preset, bool fullLighting) {
        var map = new BeatmapSaveData { useNormalEventsAsCompatibleEvents = compatible };
        map.basicBeatmapEvents.Add(new());
        map.colorBoostBeatmapEvents.Add(new());
        // All three lighting events sit at beat 0. The box group uses group 1, which the
        // environment has.
        map.lightColorEventBoxGroups.Add(new() { groupId = 1 });
        BeatmapData data = Build(map, designated,
            withDefaults ? new DefaultEnvironmentEvents(new BeatmapSaveData.EventBoxGroup { groupId = 2 }) : null,
            preset == null ? null
                : new PlayerSpecificSettings(new() { [default] = (EnvironmentEffectsFilterPreset)preset }));
        // With full lighting the basic, boost and box-group events all stay beside the tempo
        // event, which makes 4. Otherwise one event is left.
        Assert.Equal(fullLighting ? 4 : 1, data.beatmapEventDatas.Count);
    }

    [Fact]
    public void DropsBasicEventsOfKeywordsTheEnvironmentLacksAndKeepsAllKeywords() {
        var map = new BeatmapSaveData();
        map.basicEventTypesWithKeywords.data.Add(new() { keyword = "a", eventTypes = [1] });
        map.basicEventTypesWithKeywords.data.Add(new() { keyword = "b", eventTypes = [2] });
        for (int type = 1; type <= 3; type++)
            map.basicBeatmapEvents.Add(new() { beat = type, eventType = type });
        BeatmapData data = Build(map, keywords: "a");
        // Skip(1) passes over the leading tempo event. Beats 1 and 3 give 0.5 s and 1.5 s. Type 2
        // at beat 2 belongs to keyword b, which the environment lacks, while type 3 has no keyword
        // and stays.
        Assert.Equal([0.5f, 1.5f], data.beatmapEventDatas.Skip(1).Select(item => item.time));
        // Both keywords are recorded, even though the events of b were dropped.
        Assert.Equal(["a", "b"], data.specialBasicBeatmapEventKeywords);
    }

    [Theory]
    [InlineData(true, 4f)]
    [InlineData(false, 0.5f)]
    public void BoxGroupsOfKnownLightGroupsGetTimesFromTheSyncWithDefaultEvents(bool designated, float time) {
        var map = new BeatmapSaveData();
        map.bpmEvents.Add(new() { beat = 4f, bpm = 60f });
        map.lightColorEventBoxGroups.Add(new() { beat = 6f, groupId = 1 });
        map.lightRotationEventBoxGroups.Add(new() { beat = 2f, groupId = 2 });
        var defaults = new DefaultEnvironmentEvents(new BeatmapSaveData.EventBoxGroup { beat = 1f, groupId = 1 });
        BeatmapData data = Build(map, designated, defaults);
        // When designated, only the map's group-1 box at beat 6 survives, at 4 s. Otherwise the
        // map's box groups give way to the default one at beat 1, which lands at 0.5 s. The
        // group-2 box never appears, since the environment has only group 1.
        Assert.Equal([time], data.beatmapEventDatas.OfType<BeatmapEventDataBoxGroup>().Select(item => item.time));
    }
}
