// Stands in for the company's server that the app's API class (src/Data/API.cs) talks to: an
// ASP.NET Core minimal API with exactly the endpoints API calls, answering with the app's own DTOs
// as JSON. State is kept in memory (see Store.cs): the seed plus everything uploaded.
// `dotnet run --project stubs/Server` listens on http://127.0.0.1:5080 unless --urls says otherwise;
// tests call ServerApp.Start("http://127.0.0.1:0") and read the bound address from app.Urls.
using SysaVia.Data;
using SysaVia.Model;

namespace SysaVia.Server
{
    public static class ServerApp
    {
        public static void Main(string[] args)
        {
            Build(args, true).Run();
        }

        /// <summary>Starts a server with a fresh store from the seed; dispose it to stop.</summary>
        public static WebApplication Start(string url)
        {
            var app = Build(new[] { "--urls", url }, false);
            app.StartAsync().GetAwaiter().GetResult();
            return app;
        }

        static WebApplication Build(string[] args, bool log)
        {
            var builder = WebApplication.CreateSlimBuilder(args);
            if (string.IsNullOrEmpty(builder.Configuration["urls"]))
                builder.WebHost.UseUrls("http://127.0.0.1:5080");
            builder.Logging.AddFilter("Microsoft.AspNetCore", LogLevel.Warning);
            if (!log)
                builder.Logging.ClearProviders();
            builder.Services.AddSingleton(Store.FromSeed());

            var app = builder.Build();
            var store = app.Services.GetRequiredService<Store>();
            Map(app, store);
            return app;
        }

        static void Map(WebApplication app, Store store)
        {
            // Login: the app sends Security.Encrypt(username/password); the server encrypts its own
            // records the same way and compares.
            app.MapPost("Users/Login", (Users login) =>
            {
                lock (store)
                {
                    var account = store.Users.FirstOrDefault(x => Security.Encrypt(x.Username) == login.Username && Security.Encrypt(x.Password) == login.Password);
                    int id = account == null ? 0 : !account.IsSynced ? -2 : !account.IsActive ? -3 : account.ServerUserId;
                    if (id <= 0)
                        return new Users { ServerUserId = id };
                    return new Users
                    {
                        ServerUserId = account.ServerUserId,
                        ServerCompanyId = account.ServerCompanyId,
                        Name = account.Name,
                        StandardUser = account.StandardUser,
                        CanRegisterHours = account.CanRegisterHours,
                        CanRegisterChecklists = account.CanRegisterChecklists,
                        CanRegisterHSE = account.CanRegisterHSE,
                        IsCompanyAdmin = account.IsCompanyAdmin,
                        CustomerNr = account.CustomerNr
                    };
                }
            });

            app.MapGet("App/AndroidVersion", () => store.AndroidVersion);
            app.MapGet("App/IOSVersion", () => store.IOSVersion);

            app.MapPost("Statistics/UploadApp", (AppStat stat) =>
            {
                lock (store)
                    store.AppStats.Add(stat);
                return true;
            });

            // All or nothing: refused unless every hour belongs to a user allowed to register hours.
            app.MapPost("Hours/Register", (List<HoursNotSynced> hours) =>
            {
                lock (store)
                {
                    if (hours.Any(h => store.FindUser(h.ServerUserId)?.CanRegisterHours != true))
                        return Results.BadRequest();
                    foreach (var h in hours)
                    {
                        int id = store.Next();
                        store.Hours.Add(new HoursSynced
                        {
                            ServerTimeId = id,
                            ServerCompanyId = store.FindUser(h.ServerUserId).ServerCompanyId,
                            ServerUserId = h.ServerUserId,
                            LocalActivityId = h.LocalActivityId,
                            LocalProjectId = h.LocalProjectId,
                            LocalTimeTypeId = h.LocalTimeTypeId,
                            Date = h.Date,
                            Hours = h.Hours,
                            Note = h.Note,
                            LastModifiedAuto = id
                        });
                    }
                    return Results.Ok(true);
                }
            });

            app.MapPost("Avvik/Upload", (AvvikViewModel avvik) =>
            {
                lock (store)
                {
                    if (store.FindUser(avvik.ServerUserID) == null)
                        return Results.BadRequest();
                    avvik.ServerAvvikId = avvik.LastModifiedAuto = store.Next();
                    avvik.Images = null;
                    store.Avvik.Add(avvik);
                    store.AvvikImages[avvik.ServerAvvikId] = new();
                    return Results.Ok(avvik.ServerAvvikId);
                }
            });

            app.MapPost("Avvik/UploadImage", (AvvikViewModel avvik) =>
            {
                lock (store)
                {
                    if (!store.AvvikImages.TryGetValue(avvik.ServerAvvikId, out var images))
                        return Results.NotFound();
                    images.AddRange(avvik.Images ?? new());
                    return Results.Ok(true);
                }
            });

            app.MapPost("Notes/Upload", (NoteViewModelApp note) =>
            {
                lock (store)
                {
                    if (store.FindUser(note.ServerUserId) == null)
                        return Results.BadRequest();
                    int id = store.Next();
                    store.Notes.Add(new NoteSynced
                    {
                        NoteId = id,
                        ServerCompanyId = note.ServerCompanyId,
                        ServerUserId = note.ServerUserId,
                        LocalProjectID = note.LocalProjectID,
                        Title = note.Title,
                        Notes = note.Notes,
                        Created = note.Created,
                        Modified = note.Modified,
                        LastModifiedAuto = id
                    });
                    store.NoteImages[id] = new();
                    return Results.Ok(id);
                }
            });

            // The note's server id travels in ServerCompanyId.
            app.MapPost("Notes/UploadImage", (NoteViewModelApp note) =>
            {
                lock (store)
                {
                    if (!store.NoteImages.TryGetValue(note.ServerCompanyId, out var images))
                        return Results.NotFound();
                    images.AddRange(note.images ?? new());
                    return Results.Ok(true);
                }
            });

            app.MapPost("Vernerunde/Upload", (UploadVernerunde v) =>
            {
                lock (store)
                {
                    if (store.FindUser(v.ServerUserId) == null)
                        return Results.BadRequest();
                    var stored = new ServerVernerunde
                    {
                        ServerVernerundeId = store.Next(),
                        ServerCompanyId = v.ServerCompanyId,
                        ServerUserId = v.ServerUserId,
                        ProjectName = store.Projects.FirstOrDefault(p => p.ServerCompanyId == v.ServerCompanyId && p.LocalProjectId == v.LocalProjectId)?.Name,
                        Date = v.Created,
                        Number = v.Number,
                        HasAvvik = v.HasAvvik
                    };
                    store.Vernerunder.Add(stored);
                    store.VernerundeDetails[stored.ServerVernerundeId] = v;
                    return Results.Ok(stored);
                }
            });

            // Downloads and change checks, per company or per user.
            MapList(app, store, "Projects", s => s.Projects, (x, id) => x.ServerCompanyId == id, x => x.LastModifiedAuto);
            MapList(app, store, "Activities", s => s.Activities, (x, id) => x.ServerCompanyId == id, x => x.LastModifiedAuto);
            MapList(app, store, "TimeTypes", s => s.TimeTypes, (x, id) => x.ServerCompanyId == id, x => x.LastModifiedAuto);
            MapList(app, store, "Hours", s => s.Hours, (x, id) => x.ServerUserId == id, x => x.LastModifiedAuto);
            MapList(app, store, "Notes", s => s.Notes, (x, id) => x.ServerUserId == id, x => x.LastModifiedAuto);
            MapList(app, store, "Avvik", s => s.Avvik, (x, id) => x.ServerUserID == id, x => x.LastModifiedAuto);
            app.MapGet("Vernerunde/{userId:int}", (int userId) =>
            {
                lock (store)
                    return store.Vernerunder.Where(x => x.ServerUserId == userId).ToList();
            });

            // Templates: those the device lacks or holds with another counter, and the ids it holds
            // that the company no longer has.
            app.MapPost("Vernerundemaler/{companyId:int}", (int companyId, List<LocalMal> local) =>
            {
                lock (store)
                {
                    var maler = store.Vernerundemaler.Where(m => m.ServerCompanyId == companyId).ToList();
                    return new VernerundemalerCollection
                    {
                        Maler = maler.Where(m => !local.Any(l => l.MalId == m.ServerVernerundemalId && l.IncrementCounter == m.IncrementCounter)).ToList(),
                        ItemsToDelete = local.Where(l => !maler.Any(m => m.ServerVernerundemalId == l.MalId)).Select(l => l.MalId).ToList()
                    };
                }
            });
        }

        static void MapList<T>(WebApplication app, Store store, string kind, Func<Store, List<T>> rows, Func<T, int, bool> owner, Func<T, int> lastModifiedAuto)
        {
            app.MapGet(kind + "/{id:int}", (int id) =>
            {
                lock (store)
                    return rows(store).Where(x => owner(x, id)).ToList();
            });
            app.MapGet(kind + "/{id:int}/Changed", (int id, int since) =>
            {
                lock (store)
                    return rows(store).Any(x => owner(x, id) && lastModifiedAuto(x) > since);
            });
        }
    }
}
