/*
 * Runs the match rules for one player against spawned AI enemies. When Matching starts, the
 * enemies are created hidden and the current field's spawn points are shuffled; when Matching
 * ends, the enemies are placed and activated; when Back starts, they are destroyed. Deaths go
 * through LosePlayer, which counts down survivors, removes dead enemies, raises OnDeadPlayer and
 * OnWonPlayer, shifts to Success when the player outlasts every enemy, and retunes enemy AI as
 * numbers fall. InitGame must run before InitEnemiesTransform, because placement reads the
 * shuffled spawn points.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using UniRx;
using System;

public class GameRuleController : HyperCasual.SingletonMonoBehaviour<GameRuleController>
{
    /// <summary>
    /// The player is never in activeEnemies; LosePlayer tells it apart by reference.
    /// </summary>
    [SerializeField] BallHolderController player;
    public BallHolderController Player => player;

    [SerializeField] BallHolderController EnemyPrefab;
    [SerializeField] int enemyNum = 1;
    /// <summary>
    /// Counts the player plus the configured enemies; an enemyNum of 1 gives 2.
    /// </summary>
    public int PlayerNum => enemyNum + 1;
    

    /// <summary>
    /// Holds only living enemies. LosePlayer removes the dead at once, and the getter exposes this
    /// same list rather than a copy.
    /// </summary>
    readonly List<BallHolderController> activeEnemies = new List<BallHolderController>();
    public List<BallHolderController> ActiveEnemies => activeEnemies;

    /// <summary>
    /// Reset to PlayerNum in InitGame and decremented in LosePlayer, never below 1.
    /// </summary>
    int nowPlayerCount;

    /// <summary>
    /// Index 0 is reserved for the player and enemies start at index 1. The array is null until the
    /// first Matching start, so SpawnPointForPlayer must not be read earlier.
    /// </summary>
    Transform[] shuffledSpawnPoints;
    public Transform SpawnPointForPlayer => shuffledSpawnPoints[0];

    public event Action<BallHolderController> OnDeadPlayer;
    public event Action<BallHolderController> OnWonPlayer;

    void Start()
    {

        StateManager.Back.OnStart.Subscribe(_ => DeletePlayers());

        StateManager.Matching.OnStart.Subscribe(_ => InitGame());
        StateManager.Matching.OnEnd.Subscribe(_ => InitEnemiesTransform());

        // An empty enemy list means the match is already decided, so a later player death does not
        // trigger the lose state. For example, with one enemy killed, Success is reached and the
        // list is empty.
        player.OnDead += () =>
        {
            if (activeEnemies.Count == 0)
            {
                return;
            }

            LosePlayer(player);
            // LosePlayer runs before the state shift, so OnDeadPlayer and any OnWonPlayer fire
            // first; the surviving enemies then wander at random.
            StateManager.Instance.ShiftTo(StateManager.LosePlayer);
            ChangeAllEnemiesAI(AIInputWrapper.AiType.RandomWalk);
        };

        StateManager.Back.OnStart.Subscribe(_ =>
        {
            foreach (BallHolderController enemy in activeEnemies)
            {
                enemy.Destroy();
            }
        });

        // Enemies are stepped from here in Game, LosePlayer and Result by calling their
        // _FixedUpdate; this loop does not step the player.
        StateManager.Game.OnFixedUpdate.Merge(StateManager.LosePlayer.OnFixedUpdate, StateManager.Result.OnFixedUpdate).Subscribe(_ =>
        {
            foreach (BallHolderController enemy in activeEnemies)
            {
                enemy._FixedUpdate();
            }
        });
    }

    void InitGame()
    {
        // Enemies are created before the counter is set, but both depend only on enemyNum.
        SetEnemies(enemyNum);

        nowPlayerCount = PlayerNum;
        ShuffleSpawnpoint();
    }

    void ShuffleSpawnpoint()
    {
        var points = FieldManager.Instance.currentField.SpawnPoints;
        
        // Ordering by a fresh random Guid per element shuffles the points, giving a new order on
        // every Matching start.
        shuffledSpawnPoints = points.OrderBy(_=>Guid.NewGuid()).ToArray();
    }

    void SetEnemies(int enemyCount)
    {
        for (int i = 0; i < enemyCount; i++)
        {
            CreateEnemy(i);
        }
    }

    void CreateEnemy(int idx)
    {
        // The integer overload of Random.Range excludes its maximum, so the offset is -10 to 9.
        // For example, a player rank of 5 with an offset of -8 gives -3, which the next line
        // clamps to 0.
        var EnemyRank = HyperCasual.SingletonMonoBehaviour<ScoreManager>.Instance.Rank + UnityEngine.Random.Range(-10, 10);
        EnemyRank = Mathf.Max(EnemyRank, 0);

        // Parented to this controller and kept inactive until InitEnemiesTransform places it.
        var enemy = Instantiate(EnemyPrefab, transform);
        enemy.gameObject.SetActive(false);

        // Names are drawn independently, so two enemies can share one.
        enemy.PlayerName = nameList[UnityEngine.Random.Range(0, nameList.Length)];

        // The closure captures this particular enemy, so each death reports its own controller to
        // LosePlayer.
        enemy.OnDead += () =>
        {
            LosePlayer(enemy);
        };

        enemy.Rank = EnemyRank;

        // Each enemy copies the lose-case and win-case tuning from settings when it is created;
        // later settings changes do not reach existing enemies.
        enemy.MoveSensitivityWhenPlayerLose = HyperCasual.SingletonMonoBehaviour<SettingManager>.Instance.EnemysMoveSensitivityWhenPlayerLose;
        enemy.MoveSensitivityWhenPlayerWin = HyperCasual.SingletonMonoBehaviour<SettingManager>.Instance.EnemysMoveSensitivityWhenPlayerWin;

        enemy.BlowPowerRateWhenPlayerLose = HyperCasual.SingletonMonoBehaviour<SettingManager>.Instance.EnemysBlowPowerRateWhenPlayerLose;
        enemy.BlowPowerRateWhenPlayerWin = HyperCasual.SingletonMonoBehaviour<SettingManager>.Instance.EnemysBlowPowerRateWhenPlayerWin;

        // Gravity stays off while the enemy is hidden and is switched back on once it has a
        // position.
        enemy.GetComponent<Rigidbody>().useGravity = false;

        // The skin is chosen from the enemy's randomised rank rather than the player's.
        SkinManager.Instance.GetRandomSkin(EnemyRank).RegisterController(enemy);

        activeEnemies.Add(enemy);
    }

    void InitEnemiesTransform()
    {
        Debug.Log("AI setting");

        var points = shuffledSpawnPoints;

        int idx = 1; // for excluding spawnpoint of player
        foreach (var enemy in activeEnemies)
        {            
            var pos_offset = UnityEngine.Random.insideUnitCircle * 2f;
            // The index wraps modulo the point count, so with 4 points and 5 enemies they use
            // points 1, 2, 3, 0, 1, and the fourth shares the player's point. A random offset of
            // up to 2 units on the ground plane spreads enemies that share a point.
            var pos = points[idx++ % points.Length].position + new Vector3(pos_offset.x, 0f, pos_offset.y);
            
            // Height is forced to 0 whatever the spawn point's own height.
            pos.y = 0f;

            enemy.gameObject.SetActive(true);
            enemy.transform.SetParent(transform);
            // The attitude is reset before position and rotation are set, so the placement below
            // is applied last.
            enemy.initAttitude();

            enemy.transform.position = pos;
            enemy.transform.rotation = Quaternion.Euler(0f,UnityEngine.Random.value * 360f,0f);
            enemy.GetComponent<Rigidbody>().useGravity = true;

            enemy.SetSnowBall();

            // Every enemy chases and targets the player.
            enemy.GetComponent<AIInputWrapper>().ChangeAI(AIInputWrapper.AiType.AttackPlayer);
        }
    }

    float RandomFieldPos()
    {
        // The integer overload returns -13 to 12, converted to float.
        return UnityEngine.Random.Range(-13, 13);
    }

    void DeletePlayers()
    {
        foreach (BallHolderController enemy in activeEnemies)
        {
            enemy.Destroy();
        }

        // Clearing after destroying leaves the next Matching start with an empty list.
        activeEnemies.Clear();
    }

    void LosePlayer(BallHolderController machine)
    {
        // Once only one competitor remains, further deaths are ignored, so the outcome cannot
        // change after it is decided.
        if (nowPlayerCount <= 1)
        {
            return;
        }
        nowPlayerCount--;

        var isEnemy = Player != machine;

        if (isEnemy)
        {
            activeEnemies.Remove(machine);
            // Removal is immediate, so the counts checked below already reflect this death; the
            // GameObject itself is destroyed 2 seconds later.
            Destroy(machine.gameObject, 2f);
        }

        OnDeadPlayer?.Invoke(machine);

        // Win Player one!
        if (!player.isDead && activeEnemies.Count <= 0)
        {
            // With one enemy, its death drops the count from 2 to 1, empties the list and reaches
            // this state shift.
            StateManager.Instance.ShiftTo(StateManager.Success);
        }

        // When exactly two enemies remain with the player alive, both are switched to target the
        // player; for example, with 4 enemies this happens after the second death.
        if (!player.isDead && activeEnemies.Count == 2)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.AttackPlayer);
        }

        // The player was already dead and one enemy is left, so that enemy is declared winner and
        // all enemies stop moving.
        if (player.isDead && activeEnemies.Count == 1)
        {
            ChangeAllEnemiesAI(AIInputWrapper.AiType.Stay);

            OnWonPlayer?.Invoke(activeEnemies.First());
        }

        // Same condition as the Success shift above, so the player's win event fires after the
        // state change.
        if (!player.isDead && activeEnemies.Count == 0)
        {

            OnWonPlayer?.Invoke(player);
        }
    }

    public void ChangeAllEnemiesAI(AIInputWrapper.AiType type)
    {

        foreach (var enemy in activeEnemies)
        {
            // Every enemy must carry an AIInputWrapper component, or this call fails.
            enemy.GetComponent<AIInputWrapper>().ChangeAI(type);
        }
    }


    /// <summary>
    /// Enemy display names are picked uniformly at random; entries listed more than once are more
    /// likely to be chosen.
    /// </summary>
    static string[] nameList = new string[]{
        "Patches", "Vamos", "Senpai", "FireKeep", "Chantal", "Nicole", "Wendy", "Jooooo", "BeerWard", "Anonymous", "Howitzer", "oshimasta", "n0xz", "dargons", "flore5", "just4me", "fishymam", ":)", "-_-", "chat0021", "Mr.Cheat", "MIKADO", "Baitsua", "Boss", "Master", "Doctor", "Zodiac", "Viper", "Snake", "X", "Z", "FD", "HQ", "Earl", "HAL", "Bishop", "Jr.", "Buster", "Lightning", "Volt", "<html>", "8-bit", "Comet", "Hubble", "Supernova", "Dark Matter", "Agent 999",
        "Alias", "Blueberry", "Butterfly", "Champagne", "Chardonnay", "Black Lotus", "Black Widow", "Dahlia", "Dollface", "Firefly", "Frostbite", "Lunar", "Ai", "Neptune", "Shadow", "Venus", "Vivi", "Zelda", "Ivy", "Jo Jo", "Juno", "Dorothy", "Scarlet", "Sherry", "Soda Pop", "Pixy", "Shortcake", "Jolly", "Chocolate Chip", "Juice", "Juiz", "Aqua", "Pigtail", "CooCoo", "Kitten", "Tetra", "Iris",
        "Lilac", "Penny", "Ruby", "Aurora", "Crystal", "Lapis", "Lele", "Coco", "BBQ", "Pizza", "BBQ", "Pizza", "BBQ", "Pizza", "BBQ", "Choco", "Mustard", "Cheese", "Cheeser", "Choco", "Mustard", "Cheese", "Lion", "Pandei", "Mari", "VirtualDog", "4423", "Locopony", "stealthfrog", "Aquason", "Retoast", "Jam", "crimsama", "Timmy", "Doublejump", "Enigma", "Zoze", "Xylos", "A04", "<3", "iiiiiiii",
        ";P", "Mona", "ゆうた", "Ray", "Rio", "A10", "なぜわたし", "つみもないひと", "Zen", "Sato", "Pro", "NINJA", "J", "Hi", "K", "Alex", "King", "Bob", "Jay", "Killer", "joined", "join", "lol", "G", "Jeff", "Winner", "boi", "gg", "Jelly", "your mom", "Santa", "Max", "Jake", "daddy", "FBI", "Dan", "Jacob", "Kevin", "Blue", "James", "._.", "●", "XxX", "Daddy", "Frosty", "Yeet",
        "Me", "u", "Master", "Snow", "Oof", "mom", "Boi", "Jack", "T", "P", "Beast", "Santa", "Unicorn", "Otome", "Ryan", "Seal", "Sam", "Bella", "Yo", "Angel", "Rose", "あ", "aaaa", "ああああ", "Mia", "Mason", "Ben", "Tyler", "Ash", "Mike", "Pinky", "Emily", "Hunter", "Hero", "Fighter", "Daniel", "kiki", "Kevin", "2hotSomber", "2hottecheb", "4menitrac", "Abcronets", "Ablentisa",
        "Abouticin", "AboveReport", "Affaller", "Agensiq", "AgentStories", "Ahontach", "Aksight", "Albandet", "Alisten", "Allgold", "Alumind", "Alystero", "Americapeer", "Americarlea", "Amnistech", "Amputusin", "Amyellandle", "Anceival", "Andoviran", "Andspika", "Angelinstle", "Angurisserv", "Aquatichelp", "AraLucy", "Archerst", "Archronal", "ArsenalGutsy", "Asecatch", "Aspexafru", "Atoriana",
        "Atormill", "Banditemid", "BanditGlossy", "Bankfran", "Bankield", "Basemcclod", "Baueraltech", "Bauerhextke", "Beastagilya", "Beatedizor", "Beaticonds", "Bedagon", "BeDeepName", "Bettersh", "Bewiresi", "Bibcory", "Biddikin", "Biggruscra", "BinderPitcher", "Birdield", "Boatrati", "BoltInformer", "Boltonickl", "Bomberagro", "BomberCyber", "BooshChirp", "Bradleyde", "Braient",
        "BrainyBlond", "BrainyCy", "BreakingBill", "Breastar", "Breezenden", "Brideway", "Brightontr", "Brilliant", "Bristleweka", "Broadheit", "Broadmaki", "Broadwayal", "Broodleique", "Bugsonical", "Bulletinet", "Bunnyname", "Burntaxaley", "BurntBaby", "Cadfarail", "CakeIon", "Cakeriahei", "Calypsi", "Capvaubr", "Cardeenv", "Caroster", "Cartellsoe", "CatBird", "Celancept", "Celinkia",
        "CertNotice", "CertShabby", "ChanMissing", "ChariNaybor", "ChariYou", "Charmsbudd", "Chasermanal", "ChattyDigy", "CheeseClaw", "Chelleri", "Cherist", "Chikkernath", "Chikknock", "ChikkSun", "Chilledia", "Chilledinck", "ChiLogBandit", "Chirpedixel", "ChoneWater", "Choose2cute", "Chooseistu", "Chrison", "Chroncl", "ChunkyPress", "Circlinte", "Clamponli", "ClassyPro", "Classystic",
        "Cleauder", "Clemijal", "Cleveranka", "Clinlait", "ClownFree", "Coatravi", "Coinsuns", "Comvest", "Condeline", "Confiren", "ConnJung", "Cononvan", "Conosis", "Conovira", "Crownerplix", "Culuenab", "Cybeerty", "Cyntmarkqa", "Dailydata", "Dailynxtp", "Dalendi", "DanceBall", "DariIntincr", "DarkPuppy", "DaySchool", "DaysInterview", "Daysmas", "Dayspoton", "Daysystest", "Deangstopl",
        "Defenet", "Delfide", "Dendixel", "Despath", "Detectr", "Deuthfie", "Djettechot", "Doekison", "DollAbove", "Donesses", "Doodlector", "DoomSon", "Doublah", "Doubleracu", "DoubleRip", "DoubleWanna", "Doublyk", "Downerryti", "DragonSingSilly", "Dramannon", "DreamGiggly", "DreamySkater", "Dredgentek", "Drighten", "DrummerNate", "Dubyardan", "DubyaVibrant", "Ductorgi", "DudeCrawler",
        "Eadexter", "Eagerla", "Eastrumak", "Elganste", "Eliasight", "Eliopal", "Embranibb", "Emplogy", "Empsolin", "Enbeesar", "Endorks", "Enexify", "Enterand", "Enumedia", "Envizqui", "Erlkinsas", "Estelguts", "ExoticStand", "Expeetoo", "Experlios", "Experterco", "ExtraDirty", "Extrasyst", "Eyeshaiser", "EyeSoZaib", "EyeTicker", "Faceciuser", "Facentiosi", "Factecto", "Factuson",
        "Fallsapixtu", "Frogerjamb", "Fruitik", "Fullydericu", "Fullyster", "FunGroup", "Funnympaqwe", "FuzzyIs", "Gazertopref", "Gazettech", "Gazettell", "Genedata", "GeneralUn", "Geoment", "GiveTeen", "GlaceSocial", "Glamourer", "Glenclumi", "Glimmerbo", "GlimmerElite", "Glosconn", "GlossyBox", "Goodannaly", "Goofylfhe", "Goofynismay", "GoofySleekSurreal", "Gorgeousie", "Goshipod",
        "Gossiplity", "GotBuddieV2", "GotEternal", "GotPhreek", "HearPrep", "Heddadre", "Hehenspela", "HellIwant", "Helpfulandr", "Hemparrywa", "Heraldique", "Hilduplesh", "HippoBabe", "Hippolentus", "Hirostoptc", "Hitiondn", "HockeyWitha", "IamaMega", "Ianywachi", "Icontrat", "IcyAnime", "IcyScorpion", "Idealometek", "Ifallerma", "IffyHear", "Ilooptaso", "Imparma", "Inacelij", "IncaDoggBeat",
        "IneedSweetie", "Inemmeca", "Innomeder", "Innovil", "Insidertagr", "Insightlych", "Insightonsp", "InsightShiny", "Instanten", "Jeanserre", "Jellycule", "Jessary", "JewelShang", "Jimmyoksp", "Jingollived", "Kiddouteust", "KidPhia", "Kingerie", "Kinsmetecif", "Kinsysik", "Kitchershot", "Kiwinetmak", "Kiwithored", "Klerwrit", "Knighterci", "Knotexectr", "Knowler", "Koithmar",
        "LinkAce", "Lipsxippu", "LipsxZoom", "Livepipeop", "Locharie", "Logicankyiv", "Lolazunote", "Lollynninio", "Lordiwogsh", "LordPuppy", "LoveGurly", "Lovestorism", "Ludantifin", "Maklageme", "ManCapo", "Manitear", "Marcsysto", "MarsMercyLou", "Marylorce", "Materfer", "Megstowell", "Melloweric", "Mellowervi", "Menterra", "Meradida", "Merrysarc", "Metrouper", "Mewbuckin", "Mewburydg",
        "Mildrja", "MindWel", "Mintentech", "Miranne", "Monkeyebra", "Monkeyerro", "MonkeyThin", "Monomnexoft", "Mooninnimb", "MoreMaidRing", "MsSisExpert", "Mulleximi", "Murante", "Muraphynet", "Myheronapt", "Nabobalok", "Nanopodro", "Netflatch", "Newlist", "NewscastFlea", "Nghinkie", "Nicendsman", "NightCrunch", "Norikava", "Norworks", "NoteSolid", "Numtecol", "Occuldi", "Ofarains",
        "Offerpubl", "Olograir", "Packeitarch", "Pargins", "PatFlirty", "Peachembour", "PeakDiscover", "Peakership", "Peernite", "Platinumin", "Platinumix", "Playeroset", "Plextote", "PlusCoverPod", "PlusNath", "PlusSnoopy", "Plustroufr", "PodPost", "Poppyransul", "Popularlita", "Poshyssield", "Positiverh", "Postenixli", "PrestigeTara", "Pricelesswo", "Prigands", "Produlc", "Promonanz", "Propjet",
        "Proudoist", "ReaderTinker", "Readyanassi", "Reciperide", "RelaxExotic", "RelaxFox", "Rhonessix", "RichZinChell", "Rideronus", "Rightfishot", "Rimerna", "Robochuntil", "Rockerlect", "RocketBaby", "Rockletive", "RockPlace", "RonzGinger", "Rosagenett", "RosePriceless", "Saigatens", "Saiyandual", "SandAirSubject", "Sanddleaf", "Santarson", "SarenKenji", "Sarenwillam", "Saveret", "ScannerWicked",
        "Scanzaters", "Schoolment", "Shangstarbu", "Shardexinno", "SharkCrossed", "Sharkerissi", "Shatsketta", "ShayBing", "SportsChrome", "SportsForGo", "SportsRappa", "SpuffyFarer", "Spunkyatea", "Standleas", "Stomator", "Stoophili", "Storiesbygg", "Storiespath", "Streate", "Striksa", "Strongersp", "Supernsersu", "SurrealSlayer", "Surrield", "Susquarfo", "Sveriks", "SweetInca", "Swevenci", "Talerint",
        "TalesPuffFrog", "Tarlemed", "TasticKissez", "Teacubell", "TeamDeluxe", "Teariserso", "ThrillDrGlossy", "Thrillkido", "Thumbou", "TigerPhat", "TimeRatWzy", "Toptech", "Towneycorp", "Toysrouseal", "Trackerieve", "Trainesch", "Travondo", "Triblonca", "Trimblevlis", "TruckBliki", "Truckkiss", "TrumpBorn", "Trustarmp", "Unctorer", "Unguerie", "Uniquester", "UpdateKrool", "UpdatesHeart",
        "UpperTracker", "WarZineCar", "WasabiCover", "WaterAsta", "Watertina", "Weaveruste", "Webloguebu", "Webmind", "Weeklysive", "Weirdrisi", "WelCoolLove", "WelTwilight", "Westgluwi", "Wetherdia", "WisdomFluent", "Worldatixtv", "Worldcati", "Wowowmave", "Wyattengo", "Xcaptainst", "XoxoLeventis", "Xoxoxines", "Yauthievent", "Yogapeeple", "Zeetherbi"
        };
}
