// Stand-in for the game's server: the in-memory state (one player, card catalogue, park, friends...).
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace GameServer
{
    public class Card
    {
        public int Id;
        public string Name;
        public string Type;             // animal, baby, building, decoration, enclosure, enclosure_attachment, enclosure_object, employee
        public string Rarity = "common";
        public string Currency = "default";
        public int Price;
        public int Level = 1;
        public int PlacementXp = 5;
        public int Category = 1;
        public string Dimension = "2x2";
        public string FreeSpace = "0";
        public bool Unique;
        public JObject Info = new JObject();    // card-info fields (breeding_prob, employee_id, ...)
    }

    public class Template
    {
        public int Id;
        public int CardId;
        public string Kind;             // animals, buildings, decorations, enclosures, enclosureObjects, attachments
        public string Type;             // game_object_type (ground_type for attachments)
        public JObject Extra = new JObject();
    }

    public class Entity
    {
        public int Id;
        public string Kind;             // animals, buildings, decorations, enclosures, enclosureObjects, npcs
        public int TemplateId;
        public int X, Y;
        public bool Flipped;
        public int? EnclosureId;
        public JObject Extra = new JObject();
    }

    public class Park
    {
        public int Id;
        public int UserId;
        public string Name;
        public int X = 50, Y = 50, Width = 50, Height = 50;
        public int Expansions;
        public float Money;
        public float Waste;
        public List<Entity> Entities = new List<Entity>();
        public Dictionary<(int, int), int> Paths = new Dictionary<(int, int), int>();
    }

    public class Friend
    {
        public int Id;                  // friendship id
        public int UserId;
        public string Name;
        public int Level;
        public int AvatarId;
        public int JobsDone;
        public int JobsOpen = 3;
        public string Note = "";
        public Park Park;
        /// <summary>The star log of the jobs done in this friend's park, newest first (friends.getFriendJobsLog).</summary>
        public List<JObject> JobsLog = new List<JObject>();

        /// <summary>Counts jobs the player did in this park today, in the star log and in the totals.</summary>
        public void DoJobs(int n)
        {
            JobsOpen -= n;
            JobsDone += n;
            var today = Formats.Date(DateTime.Today);
            var entry = JobsLog.FirstOrDefault(e => (string)e["date"] == today);
            if (entry == null) JobsLog.Insert(0, entry = new JObject { ["jobs_done"] = 0, ["date"] = today, ["jobs_done_player"] = true });
            entry["jobs_done"] = (int)entry["jobs_done"] + n;
        }
    }

    public class Invite
    {
        public int Id;
        public Friend User;             // the other player (a friend once accepted)
        public bool Incoming;           // sent to the player (accept/decline) or by the player
    }

    public class Message
    {
        public int Id;
        public string Sender, Receiver, Title, Text;
        public int Box;                 // 0 inbox, 1 outbox
        public DateTime Created = DateTime.UtcNow;
        public bool Read;
    }

    public class GameState
    {
        public const string AcceptedVersion = "1.0.0";
        public const string VersionSalt = "GAME_VERSION_SALT_PLACEHOLDER";

        // player
        public int UserId = 1001;
        public string UserName = "Zookeeper";
        public bool UsernameValidated = true;
        public string Email = "player@example.com";
        public string Password = "secret";
        public int AvatarId = 101;
        public int Level = 3;
        public long Xp = 350;
        public int Balance = 5000;
        public int Premium = 50;
        public bool LoggedIn;
        public bool AccountDeleted;
        public JObject Settings;

        public List<Card> Cards = new List<Card>();
        public Dictionary<int, int> Library = new Dictionary<int, int>();
        public HashSet<int> Unlocked = new HashSet<int>();
        public Dictionary<int, int> CardParts = new Dictionary<int, int>();
        public List<Template> Templates = new List<Template>();
        public Park Park;
        public Dictionary<string, object> Constants;
        public Dictionary<string, string> Loca;
        public Dictionary<string, float> Statistics = new Dictionary<string, float>();
        /// <summary>Per action ("breed", "released") and animal template id: how often the player did it (user.getAnimalActions).</summary>
        public Dictionary<(string Action, int AnimalId), int> AnimalActions = new Dictionary<(string Action, int AnimalId), int>();
        public List<JObject> Notifications = new List<JObject>();
        public List<JObject> SystemLog = new List<JObject>();
        public List<JObject> Tutorials = new List<JObject>();
        /// <summary>Account role sent by user.getAccountSettings: "user" or "admin" (an admin gets the debug panel).</summary>
        public string Role = "user";
        public List<JObject> BuyOptions = new List<JObject>();

        public List<JObject> MiniTasks = new List<JObject>();
        public List<JObject> UserTasks = new List<JObject>();
        public int LastTaskDone;
        public List<JObject> StoryTasks = new List<JObject>();
        public List<JObject> StorySubTasks = new List<JObject>();
        public List<JObject> UserSubTasks = new List<JObject>();
        public List<JObject> Achievements = new List<JObject>();
        public List<JObject> UserAchievements = new List<JObject>();

        public List<JObject> BreedingSlots = new List<JObject>();
        public List<JObject> Employees = new List<JObject>();
        public List<JObject> EmployeeSlots = new List<JObject>();
        public Dictionary<int, int> Boosters = new Dictionary<int, int> { { 1, 1 }, { 2, 0 }, { 3, 0 } };
        public JObject OpenBooster;

        public List<Friend> Friends = new List<Friend>();
        public List<Friend> Users = new List<Friend>();     // other players known to the server, not (yet) friends
        public List<Invite> Invites = new List<Invite>();
        public List<int> Ignored = new List<int>();         // user ids the player ignores
        public List<JObject> TradeOffers = new List<JObject>();  // offers to the player: friends' (is_personal) and the random market's
        public List<JObject> TradeSlots = new List<JObject>();   // the player's own slots; "_offer" holds an inserted offer
        public List<Message> Messages = new List<Message>();
        public float Stars = 2;

        /// <summary>The server's dice (booster cards, breeding outcomes): the same sequence for each new state.</summary>
        public readonly Random Rng = new Random(7);

        private int _nextId = 1000;
        public int NextId() { return ++_nextId; }

        public GameState()
        {
            Seed.Fill(this);
        }

        public Friend UserNamed(string name)
        {
            return Friends.Concat(Users).FirstOrDefault(f => f.Name.Equals(name ?? "", StringComparison.OrdinalIgnoreCase));
        }

        public Friend UserById(int userId)
        {
            return Friends.Concat(Users).FirstOrDefault(f => f.UserId == userId);
        }

        /// <summary>Adds to a statistic the server keeps (tasks and achievements are counted on them).</summary>
        public void Count(string statistic, float amount = 1)
        {
            float total;
            Statistics.TryGetValue(statistic, out total);
            Statistics[statistic] = total + amount;
        }

        /// <summary>Adds to the count of an action for the animal template of a card (cards of no animal count nothing).</summary>
        public void CountAnimal(string action, int cardId, int amount)
        {
            var template = TemplateOfCard(cardId);
            if (template == null || template.Kind != "animals") return;
            int total;
            AnimalActions.TryGetValue((action, template.Id), out total);
            AnimalActions[(action, template.Id)] = total + amount;
        }

        /// <summary>An invite from another known player, announced by backend notification 100.</summary>
        public Invite ReceiveInvite(string name)
        {
            var user = UserNamed(name);
            var invite = new Invite { Id = NextId(), User = user, Incoming = true };
            Invites.Add(invite);
            Notices.Add(this, 100, new JObject { ["id"] = invite.Id, ["username"] = user.Name, ["user_level"] = user.Level.ToString() });
            return invite;
        }

        /// <summary>Cards gifted by friends, announced by backend notification 120.</summary>
        public void ReceiveGift(string friend, params int[] cards)
        {
            foreach (var c in cards) AddCards(c, 1);
            Notices.Add(this, 120, new JObject { ["card"] = new JArray(cards), ["user"] = new JArray(cards.Select(c => friend)) });
        }

        /// <summary>A level-up choice of cards from friends (backend notification 130); the chosen one is given on fetch.</summary>
        public void OfferCardChoice(params int[] cards)
        {
            Notices.Add(this, 130, new JObject { ["cards"] = new JArray(cards) });
        }

        public Card GetCard(int id) { return Cards.FirstOrDefault(c => c.Id == id); }

        public int CountOf(int cardId) { int n; return Library.TryGetValue(cardId, out n) ? n : 0; }

        public void AddCards(int cardId, int amount)
        {
            Library[cardId] = Math.Max(0, CountOf(cardId) + amount);
        }

        public Template GetTemplate(string kind, int id) { return Templates.FirstOrDefault(t => t.Kind == kind && t.Id == id); }

        public Template TemplateOfCard(int cardId) { return Templates.FirstOrDefault(t => t.CardId == cardId); }

        public Park ParkOfUser(int userId)
        {
            if (userId == UserId || userId == 0 || userId == Park.Id) return Park;
            var f = Friends.FirstOrDefault(x => x.UserId == userId || x.Park.Id == userId);
            return f != null ? f.Park : null;
        }

        // xp needed to reach a level: 0, 100, 300, 600, 1000, ...
        public static long LevelXp(int level) { return 50L * (level - 1) * level; }

        // the money a level brings when it is reached
        public static int LevelMoney(int level) { return 500 * level; }

        public float Const(string key)
        {
            return Convert.ToSingle(Constants[key], System.Globalization.CultureInfo.InvariantCulture);
        }
    }
}
