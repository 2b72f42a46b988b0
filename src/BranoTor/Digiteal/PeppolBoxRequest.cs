/*
 * Describes a box query for a user, site and application, with a sandbox flag, a count-only
 * option, ids to delete and a list of identifier restrictions.
 */
using System;
using Newtonsoft.Json;

namespace BranoTor.Digiteal
{
    public class PeppolBoxRequest
    {
        public PeppolBoxRequest()
        {
        }

        public string Util { get; set; }

        public string Site { get; set; }

        public string Appl { get; set; }

        public bool SandBoxMode { get; set; }

        public string Sha { get; set; }
        public bool OnlyCount { get; set; }
        public Guid[] ToDelete { get; set; }

        /// <summary>
        /// Built on each read, never stored: for Util "u", Site "s" and Appl "a" it yields "u|s|a";
        /// a null part gives an empty segment.
        /// </summary>
        public string Ident => $"{Util}|{Site}|{Appl}";

        public string[] PeppolIdRestrictions { get; set; }
    }
}
