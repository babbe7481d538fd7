/*
 * Plain holder for a request's root name, action name and parameter list; Parameters stays null
 * until it is assigned.
 */
using System.Collections.Generic;

namespace ZenraDor.Entities.Common
{
    public class BasicPostMessage
    {
        public string Root { get; set; }
        public string ActionName { get; set; }
        public List<string> Parameters { get; set; }
    }
}
