// Stands in for the company server's database. Everything is held IN MEMORY: it starts from
// seed.json (embedded in this assembly) and every upload is added to it; nothing is written to disk,
// so a restart begins again from the seed. Every stored row gets the next value of one increasing
// counter as its LastModifiedAuto (and uploads take their server id from the same counter).
using System.Reflection;
using System.Text.Json;
using SysaVia.Model;

namespace SysaVia.Server
{
    /// <summary>A user account as the server keeps it: the app's Users row plus its state.</summary>
    public class Account : Users
    {
        public bool IsActive { get; set; } = true;
        /// <summary>False: not yet synced to the company system (login answers -2).</summary>
        public bool IsSynced { get; set; } = true;
    }

    public class Store
    {
        public int AndroidVersion { get; set; }
        public int IOSVersion { get; set; }
        public List<Account> Users { get; set; } = new();
        public List<Projects> Projects { get; set; } = new();
        public List<Activities> Activities { get; set; } = new();
        public List<TimeTypes> TimeTypes { get; set; } = new();
        public List<VernerundemalApp> Vernerundemaler { get; set; } = new();

        public List<HoursSynced> Hours { get; } = new();
        public List<NoteSynced> Notes { get; } = new();
        public Dictionary<int, List<NoteImagesViewModel>> NoteImages { get; } = new();
        public List<AvvikViewModel> Avvik { get; } = new();
        public Dictionary<int, List<AvvikImagesViewModel>> AvvikImages { get; } = new();
        public List<ServerVernerunde> Vernerunder { get; } = new();
        public Dictionary<int, UploadVernerunde> VernerundeDetails { get; } = new();
        public List<AppStat> AppStats { get; } = new();

        int counter;

        /// <summary>The next value of the counter; callers hold the lock on the store.</summary>
        public int Next() => ++counter;

        public static Store FromSeed()
        {
            using var stream = Assembly.GetExecutingAssembly().GetManifestResourceStream("seed.json");
            var store = JsonSerializer.Deserialize<Store>(stream, new JsonSerializerOptions(JsonSerializerDefaults.Web));
            store.Projects.ForEach(x => x.LastModifiedAuto = store.Next());
            store.Activities.ForEach(x => x.LastModifiedAuto = store.Next());
            store.TimeTypes.ForEach(x => x.LastModifiedAuto = store.Next());
            return store;
        }

        public Account FindUser(int serverUserId) => Users.FirstOrDefault(x => x.ServerUserId == serverUserId);
    }
}
