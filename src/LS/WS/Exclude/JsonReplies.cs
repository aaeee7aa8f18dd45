/*
 * Plain data classes for JSON replies. JsonPing and MyJsonStatus each carry an int Status.
 * JsReturnObject carries an error flag and message plus added rows and column names, and
 * serialises itself with JSONHelper.ToJSON. Scanserverinfo holds per-server scan counts.
 */
using System.Collections.Generic;

namespace LS.WS.Exclude
{
    public class JsonPing
    {
        public JsonPing() {}

        public int Status
        {
            get; set;
        }
    }


    public class JsReturnObject
    {
        public bool Error { get; set; }
        public string Emsg { get; set; }

        public List<string[]> AddedRows { get; set; }
        
        public List<string> Columns { get; set; }

        /// <summary>
        /// Starts with no error, an empty message and empty lists, so callers can add rows and
        /// columns without null checks.
        /// </summary>
        public JsReturnObject()
        {
            Error = false;
            Emsg = string.Empty;

            AddedRows = new List<string[]>();
            Columns = new List<string>();
        }

        public string GetJson()
        { 
            return JSONHelper.ToJSON(this);
        }

    }

    public class MyJsonStatus
    {

        public MyJsonStatus() {}

        public int Status
        {
            get; set;
        }

    }

    public class Scanserverinfo
    {

        public Scanserverinfo()
        {
            lastscans = new List<string>();
        }

        public string Scanserver;
        public bool Isrunning;
        public int Totalscanproc;
        public int Totalscanqueue;
        public int TotalScans;
        public readonly List<string> lastscans;

    }


}
