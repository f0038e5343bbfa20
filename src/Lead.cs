/*
 * Plain data holders for collected leads, targets to visit and log lines; they have no logic
 * beyond defaults and a constructor.
 */
using System;

namespace Obsalin
{
    public class Lead
    {
        public string Id { get; set; }
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Url { get; set; }
        public string ToolCode { get; set; }
        public string Keyword { get; set; }
        public int Progres { get; set; }
        /// <summary>
        /// Local time taken when the object is created, not when it is stored.
        /// </summary>
        public DateTime DateCreated { get; set; } = DateTime.Now;
    }

    public class LeadTarget
    {
        public string Id { get; set; }
        public string ExtId { get; set; }
        public string Phone { get; set; }
        public string Name { get; set; }
        public string ToolCode { get; set; }
        public string Keyword { get; set; }

        /// <summary>
        /// Id and ExtId both receive extId, so a new target is identified by its external id.
        /// </summary>
        public LeadTarget(string extId, string phone, string name, string toolCode, string keyword)
        {
            this.Id = extId;
            this.ExtId = extId;
            this.Phone = phone;
            this.Name = name;
            this.ToolCode = toolCode;
            this.Keyword = keyword;
        }
    }

    public class Log
    {
        /// <summary>
        /// Local time at creation, as in Lead.
        /// </summary>
        public DateTime Date { get; set; } = DateTime.Now;
        public string ToolName { get; set; }
        public string Message { get; set; }
        public string Category { get; set; }
    }
}
