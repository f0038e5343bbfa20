/*
 * Tests the storage helpers and the parsing of site data. Each test gets a new instance, so the
 * constructor points the static App.PathRoot at a fresh temp folder and Dispose deletes it. The
 * tests cover saving sessions, merging and clearing rows by scope, adding lists and searching
 * them, reading OlxUser JSON and reading profile addresses. The Merge and Existing helpers both
 * call MergeInto: Merge writes every row, and Existing only reads through the callback.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Mapster;
using Newtonsoft.Json;
using Xunit;

namespace Obsalin.Tests
{
    /// <summary>
    /// xUnit runs the tests of one collection one after another, which keeps tests that set the
    /// static App.PathRoot from running at the same time.
    /// </summary>
    [Collection("App")]
    public class DbTests : IDisposable
    {
        public DbTests()
        {
            App.PathRoot = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "obsalin-db-" + Guid.NewGuid().ToString("N"))).FullName;
        }

        public void Dispose() => Directory.Delete(App.PathRoot, true);

        [Fact]
        public void SessionSavedTwiceKeepsOneIdAndItsLatestValues()
        {
            var session = new AppSession("bz", "Bezaat", new AppSettings()) { SearchKeyword = "cars" };
            session.Logs.Add(new Log { ToolName = "bz", Message = "start", Category = "Info" });
            var row = session.Adapt<AppSessionDb>();
            row.AccountId = "acc1";
            session.SessionDbId = DbHelper.Save(RepositorySession.Fields, row);

            row.CountResult = 7;
            row.IsCompleted = true;
            // The same row object is saved again after changes, and the same id must come back, so
            // the second save must update the session rather than add one.
            Assert.Equal(session.SessionDbId, DbHelper.Save(RepositorySession.Fields, row));

            var last = DbHelper.LastSession("bz", "acc1");
            Assert.Equal(session.SessionDbId, last.SessionDbId);
            Assert.Equal(7, last.CountResult);
            Assert.True(last.IsCompleted);
            Assert.Equal("cars", last.SearchKeyword);
            Assert.Equal("start", Assert.Single(last.Logs).Message);
            // LastSession selects by tool code and account, and an account with no sessions gives
            // null.
            Assert.Null(DbHelper.LastSession("bz", "acc2"));

            // A new session for the same tool and account gets a new id and becomes the one
            // LastSession returns.
            var next = new AppSession("bz", "Bezaat", new AppSettings()).Adapt<AppSessionDb>();
            next.AccountId = "acc1";
            int nextId = DbHelper.Save(RepositorySession.Fields, next);
            Assert.NotEqual(session.SessionDbId, nextId);
            Assert.Equal(nextId, DbHelper.LastSession("bz", "acc1").SessionDbId);
        }

        [Fact]
        public void MergeUpdatesByKeyAndExecuteClearsOnlyItsScope()
        {
            // Both commands target the Leads table and differ only by AccountId, so each one
            // scopes its own set of rows.
            var a = new DbCommand("Leads", new DbParam("ToolCode", "bz"), new DbParam("AccountId", "a"));
            var b = new DbCommand("Leads", new DbParam("ToolCode", "bz"), new DbParam("AccountId", "b"));
            Merge(a, Lead("1", "111"), Lead("2", "222"));
            Merge(b, Lead("1", "999"));
            // Tracing the merges: scope a holds 1→111 and 2→222, and scope b holds 1→999. Merging
            // 1→333 into a then replaces 111 by key Id, so a ends with 333 and 222 while b keeps
            // 999.
            Merge(a, Lead("1", "333"));

            Assert.Equal(new object[] { "333", "222" }, Existing(a, "1", "2"));
            Assert.Equal(new object[] { "999" }, Existing(b, "1"));

            // Execute on scope a empties only a's rows, so Id 1 in a now has no stored row (null),
            // while b's 999 survives.
            DbHelper.Execute(a);
            Assert.Equal(new object[] { null }, Existing(a, "1"));
            Assert.Equal(new object[] { "999" }, Existing(b, "1"));
            // A table that doesn't exist must not throw here, or the test fails.
            DbHelper.Execute(new DbCommand("NoSuchTable", new DbParam("AccountId", "a")));
        }

        [Fact]
        public void ListAddedIsFoundBySearch()
        {
            DbHelper.AddToList(new DbList { ListId = 5, Username = "ali", ScrapeBy = "1" });
            DbHelper.AddToList(new DbList { ListId = 6, Username = "bob", ScrapeBy = "2" });
            // The query quotes table and column names, and it binds @s through DbParam("s", ...).
            // Only the list with ScrapeBy "1" (ali) matches.
            var found = DbHelper.Search(new DbQuery("SELECT * FROM \"Lists\" WHERE \"ScrapeBy\" = @s", new DbParam("s", "1")));
            Assert.Equal("ali", Assert.Single(found).Username);
        }

        [Fact]
        public void OlxUserReadsNestedImagesAndAddress()
        {
            string json = "{\"data\":{\"id\":7,\"name\":\"Ali\",\"images\":[{\"id\":1,\"url\":\"http://i/1.jpg\",\"width\":100,\"height\":80}],"
                + "\"showroom_address\":{\"address\":\"Rue 1\",\"city\":\"Tunis\",\"zip\":\"1000\",\"lat\":36.8,\"lon\":10.18}}}";
            var user = JsonConvert.DeserializeObject<OlxUser>(json);
            Assert.Equal("Ali", user.data.name);
            Assert.Equal(80, Assert.Single(user.data.images).height);
            Assert.Equal("Tunis", user.data.showroom_address.city);
            // The lon value 10.18 in the JSON parses to the same double as the literal, so an
            // exact comparison holds.
            Assert.Equal(10.18, user.data.showroom_address.lon);
        }

        [Fact]
        public void ProfileReadsUsernameAndProfileUrl()
        {
            var p = new Profile();
            // The username is the path segment after /profile/, without the trailing slash or the
            // query.
            Assert.Equal("ali", p.GetUsername("https://site.tn/profile/ali/?x=1"));
            // The profile link is chosen over the earlier /ad/1 link in the same HTML.
            Assert.Equal("/profile/bob", p.GetProfileUrl("<a href='/ad/1'>ad</a><a href='/profile/bob'>Bob</a>"));
        }

        private static Dictionary<string, object> Lead(string id, string phone)
        {
            // Rows are keyed by Id, and every row carries the Phone, Progres and DateCreated
            // fields.
            return new Dictionary<string, object> { ["Id"] = id, ["Phone"] = phone, ["Progres"] = 0, ["DateCreated"] = DateTime.Now };
        }

        private static void Merge(DbCommand cmd, params Dictionary<string, object>[] rows)
        {
            // The callback returns true for every existing row, so each merged row is written over
            // a stored row with the same Id.
            DbHelper.MergeInto(cmd, RepositoryProfile.Fields, rows.ToList(), RepositoryProfile.Fields.Key, (old, f, row) => true);
        }

        /// <summary>
        /// The callback records the stored row's Phone, or null when no row has that Id. It then
        /// returns false, and the assertions rely on that leaving the stored rows unchanged.
        /// </summary>
        private static List<object> Existing(DbCommand cmd, params string[] ids)
        {
            var phones = new List<object>();
            var rows = ids.Select(id => new Dictionary<string, object> { ["Id"] = id });
            DbHelper.MergeInto(cmd, RepositoryProfile.Fields, rows, RepositoryProfile.Fields.Key, (old, f, row) =>
            {
                phones.Add(old?["Phone"]);
                return false;
            });
            return phones;
        }
    }
}
