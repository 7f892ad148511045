/*
 * Converts version-3 beatmap save data into a runtime BeatmapData in three passes over merged
 * source lists: gameplay objects, then events, then light event box groups. One BpmTimeProcessor
 * is shared by all three passes and is reset before the second and third. A fullLighting flag is
 * computed once. When it is set, the events pass uses the specific basic and color boost
 * convertors and box groups are converted. When it is not, those events go through default
 * convertors and default environment events are inserted instead. The result is synced with the
 * box groups, processed and sorted before it is returned.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using BeatmapSaveDataVersion3;

public static class BeatmapDataBuilder {
    [MethodImpl(MethodImplOptions.NoInlining)]
    public static BeatmapData BuildBeatmapData(
        BeatmapSaveData beatmapSaveData,
        BeatmapDifficulty beatmapDifficulty,
        float startBpm,
        bool loadingForDesignatedEnvironment,
        EnvironmentKeywords environmentKeywords,
        EnvironmentLightGroups environmentLightGroups,
        DefaultEnvironmentEvents defaultEnvironmentEvents,
        PlayerSpecificSettings playerSpecificSettings
    ) {
        // The && binds tighter than the ||, so a designated environment alone is enough; otherwise
        // the save data must allow normal events as compatible and the default environment events
        // must be empty.
        bool compatibleEnvironment = loadingForDesignatedEnvironment ||
                     beatmapSaveData.useNormalEventsAsCompatibleEvents && defaultEnvironmentEvents.isEmpty;
        // Missing player settings count as allowing effects; otherwise only the filter preset cast
        // from 10 turns them off.
        bool effectsAllowed = playerSpecificSettings == null ||
                     playerSpecificSettings.GetEnvironmentEffectsFilterPreset(beatmapDifficulty) !=
                     (EnvironmentEffectsFilterPreset)10;
        // Both operands are plain bools that are already computed, so the non-short-circuit &
        // gives the same result as &&.
        bool fullLighting = compatibleEnvironment & effectsAllowed;
        BeatmapData beatmapData = new BeatmapData(4);
        // Seeds the event list with the start BPM at time -100, which puts it ahead of any event
        // at time zero or later.
        beatmapData.InsertBeatmapEventData(new BPMChangeBeatmapEventData(-100f, startBpm));
        List<BeatmapSaveData.BpmChangeEventData> bpmEvents = beatmapSaveData.bpmEvents;
        foreach (BeatmapSaveData.BasicEventTypesWithKeywords.BasicEventTypesForKeyword data in beatmapSaveData
                     .basicEventTypesWithKeywords.data)
            beatmapData.AddSpecialBasicBeatmapEventKeyword(data.keyword);
        BeatmapDataLoader.BpmTimeProcessor beatmapTimeConvertor =
            new BeatmapDataLoader.BpmTimeProcessor(startBpm, bpmEvents);
        var specialEventsFilter = new BeatmapDataLoader.SpecialEventsFilter(
            beatmapSaveData.basicEventTypesWithKeywords,
            environmentKeywords
        );
        // Merges the six object lists into a single stream, and each of the six convertors below
        // handles one of these item types.
        var multipleSortedListsEnumerator1 = new MultipleSortedListsEnumerator<BeatmapSaveData.BeatmapSaveDataItem>(
            beatmapSaveData.colorNotes, beatmapSaveData.bombNotes, beatmapSaveData.obstacles, beatmapSaveData.sliders,
            beatmapSaveData.burstSliders, beatmapSaveData.waypoints
        );
        var dataConvertor1 = new DataConvertor<BeatmapObjectData>();
        dataConvertor1.AddConvertor(new BeatmapDataLoader.ColorNoteConvertor(beatmapTimeConvertor));
        dataConvertor1.AddConvertor(new BeatmapDataLoader.BombNoteConvertor(beatmapTimeConvertor));
        dataConvertor1.AddConvertor(new BeatmapDataLoader.ObstacleConvertor(beatmapTimeConvertor));
        dataConvertor1.AddConvertor(new BeatmapDataLoader.SliderConvertor(beatmapTimeConvertor));
        dataConvertor1.AddConvertor(new BeatmapDataLoader.BurstSliderConvertor(beatmapTimeConvertor));
        dataConvertor1.AddConvertor(new BeatmapDataLoader.WaypointConvertor(beatmapTimeConvertor));
        // Items whose convertor returns null are skipped and never reach beatmapData.
        foreach (BeatmapSaveData.BeatmapSaveDataItem obj in multipleSortedListsEnumerator1) {
            BeatmapObjectData item = dataConvertor1.ProcessItem(obj);
            if (item != null)
                beatmapData.AddBeatmapObjectData(item);
        }

        // Reset so the events pass starts with fresh processor state after the objects pass has
        // used it.
        beatmapTimeConvertor.Reset();
        DataConvertor<BeatmapEventData> dataConvertor2 = new DataConvertor<BeatmapEventData>();
        dataConvertor2.AddConvertor(new BeatmapDataLoader.BpmEventConvertor(beatmapTimeConvertor));
        dataConvertor2.AddConvertor(new BeatmapDataLoader.RotationEventConvertor(beatmapTimeConvertor));
        // With full lighting, basic events go through the keyword filter built from the save data
        // and the environment keywords.
        if (fullLighting) {
            dataConvertor2.AddConvertor(
                new BeatmapDataLoader.BasicEventConvertor(beatmapTimeConvertor, specialEventsFilter)
            );
            dataConvertor2.AddConvertor(new BeatmapDataLoader.ColorBoostEventConvertor(beatmapTimeConvertor));
        } else {
            // Without full lighting, basic and color boost events use default convertors, so the
            // special events filter is not applied.
            dataConvertor2
                .AddConvertor(new DefaultDataConvertor<BeatmapEventData, BeatmapSaveData.BasicEventData,
                    BasicBeatmapEventData>());
            dataConvertor2.AddConvertor(new DefaultDataConvertor<BeatmapEventData, BeatmapSaveData.ColorBoostEventData,
                ColorBoostBeatmapEventData>());
        }

        // The BPM events are listed again here, so BpmEventConvertor also turns them into event
        // data.
        var multipleSortedListsEnumerator2 =
            new MultipleSortedListsEnumerator<BeatmapSaveData.BeatmapSaveDataItem>(bpmEvents,
                beatmapSaveData.basicBeatmapEvents, beatmapSaveData.colorBoostBeatmapEvents,
                beatmapSaveData.rotationEvents);
        foreach (BeatmapSaveData.BeatmapSaveDataItem obj in multipleSortedListsEnumerator2) {
            BeatmapEventData item = dataConvertor2.ProcessItem(obj);
            if (item != null)
                beatmapData.InsertBeatmapEventData(item);
        }

        // Reset again so the box group conversion starts with fresh processor state.
        beatmapTimeConvertor.Reset();
        var eventBoxGroupLists =
            new BeatmapEventDataBoxGroupLists(beatmapData, beatmapTimeConvertor, false);
        if (fullLighting) {
            var eventBoxGroupConvertor = new BeatmapDataLoader.EventBoxGroupConvertor(environmentLightGroups);
            var multipleSortedListsEnumerator3 = new MultipleSortedListsEnumerator<BeatmapSaveData.EventBoxGroup>(
                beatmapSaveData.lightColorEventBoxGroups, beatmapSaveData.lightRotationEventBoxGroups,
                beatmapSaveData.lightTranslationEventBoxGroups);
            // Groups that convert to null are dropped; the others are inserted under their own
            // groupId.
            foreach (BeatmapSaveData.EventBoxGroup beatmapSaveDataItem in multipleSortedListsEnumerator3) {
                BeatmapEventDataBoxGroup eventDataBoxGroup = eventBoxGroupConvertor.Convert(beatmapSaveDataItem);
                if (eventDataBoxGroup != null)
                    eventBoxGroupLists.Insert(beatmapSaveDataItem.groupId, eventDataBoxGroup);
            }
        }

        // Without full lighting, default environment events go in before the sync, so it covers them.
        if (!fullLighting)
            DefaultEnvironmentEventsFactory.InsertDefaultEnvironmentEvents(beatmapData,
                eventBoxGroupLists, defaultEnvironmentEvents, environmentLightGroups);
        // Runs after every box group and default event has been inserted, so the sync sees the
        // final content.
        eventBoxGroupLists.SyncWithBeatmapData();
        // Handles the remaining data before the final processing and sort, which is the last step
        // before the data is returned.
        beatmapData.ProcessRemainingData();
        beatmapData.ProcessAndSortBeatmapData();
        return beatmapData;
    }
}
