// The host's part: a small map, loaded for its designated environment.
using BeatmapSaveDataVersion3;

// The map starts at 120 bpm and drops to 60 bpm at beat 4. Beats before 4 last 0.5 s and later
// ones 1 s, so the note at beat 2 lands at 1 s and the bomb at beat 5 at 3 s.
var map = new BeatmapSaveData();
map.bpmEvents.Add(new() { beat = 4f, bpm = 60f });
map.colorNotes.Add(new() { beat = 2f });
map.bombNotes.Add(new() { beat = 5f });
map.basicBeatmapEvents.Add(new() { beat = 1f });
map.lightColorEventBoxGroups.Add(new() { beat = 6f, groupId = 1 });
BeatmapData data = BeatmapDataBuilder.BuildBeatmapData(map, default, 120f, true, new EnvironmentKeywords(),
    new EnvironmentLightGroups(1), new DefaultEnvironmentEvents(), null);
// Objects print before events, and each list is sorted by time on its own.
foreach (BeatmapDataItem item in data.beatmapObjectDatas.Concat<BeatmapDataItem>(data.beatmapEventDatas))
    Console.WriteLine($"{item.GetType().Name} at {item.time}s");
