/*
 * Holds the mutable state of one lead-gathering session: its code and name, search inputs, page
 * and scroll position, run flags, a settings reference, lists of targets, results, logs and ids,
 * and counters for inserted, updated and ignored records. The only constructor resets every value
 * to a known default and gives each list a fresh empty instance. SetData swaps in new result and
 * log lists and stamps the update time. A set of static methods also returns fixed string literals
 * that do not depend on any session instance.
 */
using System;
using System.Collections.Generic;

namespace Obsalin
{
    /// <summary>
    /// Every member is a public auto-property with a setter and there is no locking, so any code
    /// holding the instance can change any value at any time.
    /// </summary>
    public class AppSession
    {
        /// <summary>
        /// Code and Name come straight from the constructor arguments and are stored unchecked, so
        /// null is kept as null.
        /// </summary>
        public string Code { get; set; }
        public string Name { get; set; }
        /// <summary>
        /// LastProcess, SearchKeyword and Category start as empty strings, not null, so callers can
        /// compare or concatenate them right after construction.
        /// </summary>
        public string LastProcess { get; set; }

        public string SearchKeyword { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// The default of 6 is written both here and in the constructor, so changing it takes an
        /// edit in both places to stay consistent.
        /// </summary>
        public int TargetLimit { get; set; } = 6;
        public bool IsDebug { get; set; } = false;
        public bool IsLoadImage { get; set; } = false;
        /// <summary>
        /// Page and ScrollKe start at -1, which sets a fresh session apart from one that has
        /// reached page or scroll position 0.
        /// </summary>
        public int Page { get; set; } = -1;
        public int ScrollKe { get; set; } = -1;
        /// <summary>
        /// IsProcessing and IsStopScroll are plain booleans that nothing in this class reads or
        /// changes after construction.
        /// </summary>
        public bool IsProcessing { get; set; } = false;
        public bool IsStopScroll { get; set; } = false;
        /// <summary>
        /// The null here is replaced in the constructor by the cfg argument, which may itself be
        /// null.
        /// </summary>
        public AppSettings Config { get; set; } = null;
        /// <summary>
        /// The list initializers are null, but the constructor always gives each list a new empty
        /// instance. A new session therefore starts with non-null lists, which later become null
        /// only if a setter or SetData is given null.
        /// </summary>
        public List<LeadTarget> Targets { get; set; } = null;
        public List<Lead> Results { get; set; } = null;
        public List<Log> Logs { get; set; } = null;
        public List<string> ListIds { get; set; } = null;
        public List<string> ListIdsStr { get; set; } = null;
        /// <summary>
        /// The three counters start at zero. This class never increments or resets them, so a fresh
        /// count needs a new session or an explicit assignment.
        /// </summary>
        public int JmlInsert { get; set; } = 0;
        public int JmlUpdate { get; set; } = 0;
        public int JmlIgnored { get; set; } = 0;
        /// <summary>
        /// LastUpdate is in UTC, set once by the constructor and again on each SetData call.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        /// <summary>
        /// ScrapeBy, SaveMode and SessionDbId get no initializer and are not set by the
        /// constructor, so they hold the int default of 0 until assigned.
        /// </summary>
        public int ScrapeBy { get; set; }
        public int SaveMode { get; set; }
        public int SessionDbId { get; set; }
        /// <summary>
        /// Field initializers run before this body, so the values assigned here are the ones a new
        /// instance holds. Most of them repeat the initializers. Config and the five lists differ:
        /// they take cfg and new empty lists instead of null.
        /// </summary>
        public AppSession(string code, string name, AppSettings cfg)
        {
            this.Code = code;
            this.Name = name;
            this.LastProcess = "";
            this.SearchKeyword = "";
            this.Category = "";
            this.TargetLimit = 6;
            this.IsDebug = false;
            this.IsLoadImage = false;
            this.Page = -1;
            this.ScrollKe = -1;
            this.IsProcessing = false;
            this.IsStopScroll = false;
            this.Config = cfg;
            this.Targets = new List<LeadTarget>();
            this.Results = new List<Lead>();
            this.Logs = new List<Log>();
            this.ListIds = new List<string>();
            this.ListIdsStr = new List<string>();
            this.JmlInsert = 0;
            this.JmlUpdate = 0;
            this.JmlIgnored = 0;
            this.LastUpdate = DateTime.UtcNow;

        }
        /// <summary>
        /// Stores the given list references without copying them, so later changes the caller makes
        /// to those lists show up in this session. Null arguments are stored as they are.
        /// LastUpdate is refreshed even if both lists are the same ones already held.
        /// </summary>
        public void SetData(List<Lead> results, List<Log> logs)
        {
            this.Results = results;
            this.Logs = logs;
            this.LastUpdate = DateTime.UtcNow;
        }

            /// <summary>
            /// Each GetConstantNN method is static, takes no arguments and returns the same literal
            /// on every call. No session state is involved, so they can be called without creating
            /// an AppSession.
            /// </summary>
            public static string GetConstant01() => "n17fbcfb9b04canbnec57aa220a1ba22";

            public static string GetConstant02() => "c075b20e4284084119a92a548c915e6b";

            public static string GetConstant03() => "n03fa1an8dadf41b738cb4fdb4404cn1";

            public static string GetConstant04() => "nb1cn663fnn59744108af1ef6f16ca8b";

            public static string GetConstant05() => "n36fa3na9343944b8f230eb5e2f14ef4";

            public static string GetConstant06() => "ff744af00ef4ee7df8df76aee664af86";

            public static string GetConstant07() => "naa1b17d53959476bf562aaf96dbf914";

            public static string GetConstant08() => "d88807b37b0484f3379f22815c077dff";

            public static string GetConstant09() => "da113031d5ae36d10be23b4be2263472";

            public static string GetConstant10() => "b870cf1f524302e58445a30fc1b77791";

            public static string GetConstant11() => "db1a4c68c8abb3e88e23f42e51997e57";

            public static string GetConstant12() => "c4a2ed9c71804d95278c5526f4770f95";

            public static string GetConstant13() => "ed5e697ca15fa515afe45e34149cfb09";

            public static string GetConstant14() => "n3456nc1049dc4bnf3dn3ab5d771cf6f";

            public static string GetConstant15() => "db09d5591295be0a4e9f7245bef41758";

            public static string GetConstant16() => "n766nf1n76311d55n01e3n5ebe8c3n7d";

            public static string GetConstant17() => "f4838a2b0160e243f4a6c62104b2e251";

            public static string GetConstant18() => "n33113d6b99a5a90ea5881cen507n518";

            public static string GetConstant19() => "n9ff79ba167d768849dd746nd2d1b660";

            public static string GetConstant20() => "nnf90be169b3795020db0566a0nn906n";

            public static string GetConstant21() => "n5148cac828f91b6e0dnc8ded00n2359";

            public static string GetConstant22() => "ee2a04c017b434695059077c611caa5f";

            public static string GetConstant23() => "n7ec60b0f5292d6c868509e92a65c504";

            public static string GetConstant24() => "dbb88af5eff2190807e0730eead87e20";

            public static string GetConstant25() => "n22abe4f14n442d2n467e5d06e6acba4";

            public static string GetConstant26() => "e1ff2d40f09f7f96d870c6b19e2b512a";

            public static string GetConstant27() => "nc9nen50ee584d8bcf89f0fe849a3dae";

            public static string GetConstant28() => "e9eeab6ea116177161f4a79f4876a88f";

            public static string GetConstant29() => "n5anb0n500714ebf52734881a34e4cfd";

            public static string GetConstant30() => "n350e3679ae6f44ae9966aa91c04e5bn";

            public static string GetConstant31() => "n52aba64165e8be6a7b01120naadcad4";

            public static string GetConstant32() => "e30cf4f89b636ddf688a13ad89f60bfb";

            public static string GetConstant33() => "n6bcdb0nbd95d941en1df4c31df4bbe5";

            public static string GetConstant34() => "b6bb341fe907f31ea4f0e815ab1c950a";

            public static string GetConstant35() => "f85de1bb9890e63a14ea3630041f69da";

            public static string GetConstant36() => "n4b95130n506bd51c641ade6a09409e8";

            public static string GetConstant37() => "d7e8cc79a4822d37abc79edeb0178470";

            public static string GetConstant38() => "n875618946764fdc6b2b40dcebce4075";

            public static string GetConstant39() => "n721cn7c88947e9a7749fed9fe016nn4";

            public static string GetConstant40() => "c48cd86dac23fec247cdb58895cbc054";

            public static string GetConstant41() => "n3a1971e6444fc295785116bbe5a73b7";

            /// <summary>
            /// The numbered accessors follow one pattern, a name with a two-digit suffix returning
            /// a single literal. A caller must name the exact method it needs.
            /// </summary>
            public static string GetConstant42() => "e653b89684458bfb9e7587162b2c956a";

            public static string GetConstant43() => "n71acc1d86854a7545490b855b1408ee";

            public static string GetConstant44() => "n27c2fbb13a91e61nf6ba3abnbd68b47";

            public static string GetConstant45() => "ncc0f6e838d5b10c070n1fca9c1276f2";

            public static string GetConstant46() => "n17251f931n5a1n7cf4872d66f89n12c";

            public static string GetConstant47() => "ed1e6d792586333bc88e2f0c26eb8aa2";

            public static string GetConstant48() => "n7n1d6enf18e7e87090ea1e602cbc522";

            public static string GetConstant49() => "e142bf836b18492346b53dc9b2819d78";

            public static string GetConstant50() => "fda449dd6bb84f6c1e42e55f002424f1";

            public static string GetConstant51() => "b8c2c65fc9d4e8e3a645c50e0aebec51";

            public static string GetConstant52() => "nbn8bad0ea3c45ecc7n78dfe70beede7";

            public static string GetConstant53() => "n699835n4af3546ead25an680bec4efc";

            public static string GetConstant54() => "f53ef4c96172c967ea8265835365a90b";

            public static string GetConstant55() => "na7af19532n52cfcb90a1d23995c1623";

            public static string GetConstant56() => "n0bd929e2b6bb49b7c3d52nbbb6f6e5c";

            public static string GetConstant57() => "nf0df1a4anec4nan616a84d8fc64725c";

            public static string GetConstant58() => "c656718ac3fa415795d66347e38736c9";

            public static string GetConstant59() => "de2bf4fd2b8ce267780b0e336071f26f";

            public static string GetConstant60() => "n2e23d3e79fb02c023c0be741e42c539";

            public static string GetConstant61() => "b5efec059755ea08b1222316963680b5";

            public static string GetConstant62() => "c82d034287d6e6735c86bcb945d96606";

            public static string GetConstant63() => "n7ac56cb7be927n15ef2b1eaab89689e";

            public static string GetConstant64() => "ad91372bcf3fe652ca5a12e430fb8458";

            public static string GetConstant65() => "ef19c6174f246c79fc95807503c82ae4";

            public static string GetConstant66() => "n30e9a721c60d6n2d0nb36346bdbn68f";

            public static string GetConstant67() => "nbn0d675e184468dn07754e48b7a1071";

            public static string GetConstant68() => "bb46b1c34a05a4267bc6918915760116";

            public static string GetConstant69() => "n0ce4nb4a0nfd5f4fa7b7n82efd5599d";

            public static string GetConstant70() => "na95400aafbc405a490f8b18ebbbfbe8";

            public static string GetConstant71() => "a58f32f786ee6f04f6fb1a2375636886";

            public static string GetConstant72() => "n7fc868a7d414fa1577312c2n51cad71";

            public static string GetConstant73() => "de936538ec902a2a77c0d02140dd848b";

            public static string GetConstant74() => "n59e62f89da9ccd429b4aa7nc8e3e995";

            public static string GetConstant75() => "ncd39ecn27c4e3fbf90fca24acf5b3e4";

            public static string GetConstant76() => "n34n9ae59ecaf3nedcc9c33ad1b19912";

            public static string GetConstant77() => "n1ncnb452ec2ff28631a3b9f01031269";

            public static string GetConstant78() => "e6240c1a449050fca4df1bfa0735d5c5";

            public static string GetConstant79() => "n6b80dcfa865bbba362328cn5632fc07";

            public static string GetConstant80() => "nb30eande98129b278nf1b3ed9259596";

            public static string GetConstant81() => "bcd8d155fa65f0c7c56a2fd2f1a9689a";

            public static string GetConstant82() => "b7f44b678152f3f92de72a36ba4d237f";

            public static string GetConstant83() => "n5058c69599cn065na28b8c0213bbebf";

            public static string GetConstant84() => "nc9abd88c2e78339en45aed9a4bb9442";

            public static string GetConstant85() => "n353cf758f7e30ff4499ceff1a45nfca";

            public static string GetConstant86() => "nc6a8023e23f54bac6n6d4n0c4f119df";

            public static string GetConstant87() => "nbc8343f09fdb5fn765deb9913dbc5nd";

            public static string GetConstant88() => "c36620eb932b42f524050f5b7f394533";

            public static string GetConstant89() => "n39b429955ff179fnbee1adcccfcen10";

            public static string GetConstant90() => "cba6be35a90aaf9aae8556825533164e";

            public static string GetConstant91() => "nbea330a89db2cd14b231b0531n655e3";

            /// <summary>
            /// GetConstant92 is the last accessor in the sequence. Nothing in this class lists or
            /// loops over these methods, so a new one added after it is reachable only by callers
            /// that name it directly.
            /// </summary>
            public static string GetConstant92() => "fddd5b0540483c1d778ad8379577dfd7";

    }

}
