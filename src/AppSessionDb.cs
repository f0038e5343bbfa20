/*
 * Carries one session's settings, counters and results in the shape DbHelper stores, and names the
 * Sessions and Profiles tables with their key columns.
 */
using System;
using System.Collections.Generic;

namespace Obsalin
{
    public class AppSessionDb
    {
        /// <summary>
        /// Key column for RepositorySession.Fields; DbHelper.Save treats 0 as a new row and writes
        /// back the id that SQLite assigns.
        /// </summary>
        public int SessionDbId { get; set; }
        public string Code { get; set; }
        public string Name { get; set; }
        public string AccountId { get; set; }
        public string CountryCode { get; set; }
        public string LastProcess { get; set; }
        public string SearchKeyword { get; set; }
        public string Category { get; set; }
        public int TargetLimit { get; set; }
        public bool IsDebug { get; set; }
        public bool IsLoadImage { get; set; }
        public int Page { get; set; }
        public int ScrollKe { get; set; }
        public bool IsProcessing { get; set; }
        public bool IsStopScroll { get; set; }
        public int JmlInsert { get; set; }
        public int JmlUpdate { get; set; }
        public int JmlIgnored { get; set; }
        /// <summary>
        /// DbHelper stores this as round-trip ISO text and parses it back with its kind kept.
        /// </summary>
        public DateTime LastUpdate { get; set; }
        public int ScrapeBy { get; set; }
        public int SaveMode { get; set; }
        /// <summary>
        /// This is neither a string nor a primitive, so DbHelper keeps it as JSON text in one
        /// column and deserializes it on read.
        /// </summary>
        public List<Log> Logs { get; set; }
        public string Link { get; set; }
        public int CountResult { get; set; }
        public string ResultJSON { get; set; }
        public bool IsCompleted { get; set; }
        public DateTime DateUpdated { get; set; }
    }

    public static class RepositorySession
    {
        public static readonly DbFields Fields = new DbFields("Sessions", "SessionDbId");
    }

    public static class RepositoryProfile
    {
        public static readonly DbFields Fields = new DbFields("Profiles", "Id");
    }
}
