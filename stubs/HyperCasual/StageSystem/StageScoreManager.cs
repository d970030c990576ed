// Replacement for the maker's SDK StageScoreManager (real logic): per stage, the play count (counted
// by StartStage), clears, fails and the best score, saved in the KeyValueStore "StageScore" under "stage<N>".
using HyperCasual.Storages;

namespace HyperCasual.StageSystem
{
    public class StageScoreSet
    {
        public int playCount;
        public long bestScore;
        public int clearCount;
        public int failCount;
    }

    public class StageScoreManager
    {
        static StageScoreManager defaultManager;
        public static StageScoreManager Default => defaultManager ??= new StageScoreManager(KeyValueStore.Get("StageScore"));

        readonly KeyValueStore store;
        StageScoreManager(KeyValueStore store) { this.store = store; }

        static string Key(int stage) => "stage" + stage;

        // Null while the stage has never been played.
        public StageScoreSet GetScoreSet(int stage) => store.Get<StageScoreSet>(Key(stage));

        public void StartStage(int stage) => Update(stage, s => s.playCount++);

        public void Fail(int stage) => Update(stage, s => s.failCount++);

        // `third` (the game passes the lives it used) is not kept: nothing reads it back.
        public void Success(int stage, long score, int third) => Update(stage, s =>
        {
            s.clearCount++;
            if (score > s.bestScore) s.bestScore = score;
        });

        public void DeleteStageData(int stage) => store.Remove(Key(stage));

        void Update(int stage, System.Action<StageScoreSet> change)
        {
            var set = GetScoreSet(stage) ?? new StageScoreSet();
            change(set);
            store.Set(Key(stage), set);
        }
    }
}
