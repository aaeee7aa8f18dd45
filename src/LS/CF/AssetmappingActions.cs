/*
 * Serves the asset mapping node actions. Load reads the actionid request value and dispatches to
 * one handler. Each handler reads request fields, works on the tsysassetmappingnodes table through
 * DB, and writes its reply to the current page's response. Most handlers reply with JSON from a
 * JsReturnObject, setting Error and Emsg when an exception is caught and listing rows in
 * AddedRows. MoveNode instead answers failures with status 500, and GetLocs builds its own JSON
 * and ends the response. The add action is split by postback state: a first request runs the
 * parameterless AddNode and a postback runs the overload taking sender and e.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Data;
using System.Text;

namespace LS.CF
{
    public static class AssetmappingActions
    {
        /// <summary>
        /// Runs on each request. The first switch handles every action but runs add only when the
        /// request is not a postback, and the second switch sends add on postback to the overload
        /// taking sender and e, so one request never runs both add handlers.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;
            // The getassets action is routed to EditGroups; an actionid that matches no case, or
            // is absent, writes nothing here.
            switch (h.Request["actionid"])
            {
                case "getlocs":
                    GetLocs();
                    break;
                case "getassets":
                    EditGroups();
                    break;
                case "getgroups":
                    GetGroups();
                    break;
                case "movenode":
                    MoveNode();
                    break;
                case "delete":
                    Delete();
                    break;
                case "edit":
                    EditNode();
                    break;
                case "add":
                    if (!p.IsPostBack) AddNode();
                    break;
            }

            if (p.IsPostBack)
            {
                switch (h.Request["actionid"])
                {
                    case "add":
                        AddNode(sender, e);
                        break;
                }
            }
        }

        /// <summary>
        /// Deletes every node whose computername equals the request's computername and always
        /// writes the JSON result, with Error set only if the delete throws; a value that matches
        /// no row deletes nothing and still reports success.
        /// </summary>
        static void Delete()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            string compnm = h.Request["computername"];

            //return object
            WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
            try
            {
                DB.ExecuteNonQuery("DELETE FROM tsysassetmappingnodes WHERE computername = @computername", DB.NewDBParameter("@computername", compnm));
            }
            catch (Exception ex)
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
            }
            p.Response.Write(jr.GetJson());
        }

        /// <summary>
        /// Parses parentid, so a missing or non-numeric value throws and becomes an error reply. It
        /// then requires the value to be 900 or more and refuses it when a node with that
        /// computername already exists; otherwise the node named by the request's computername gets
        /// that ParentID. Example: 950 with no node 950 updates, 850 fails the first check, and 950
        /// with an existing node 950 fails the second.
        /// </summary>
        static void EditNode()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
            try
            {
                Int32 ParentID = Int32.Parse(h.Request["parentid"]);

                if (ParentID < 900)
                { throw new Exception("All static nodes are located below ID 900. Create a new node first."); }

                int count = (Int32)DB.ExecuteScalar("SELECT COUNT(*) FROM tsysassetmappingnodes WHERE computername = @ID", DB.NewDBParameter("@ID", ParentID));
                if (count != 0)
                {
                    throw new Exception("The ID " + ParentID + " is already in use. Choose another root parent ID, or edit the node instead.");
                }

                DB.ExecuteNonQuery("UPDATE tsysassetmappingnodes SET ParentID = @parentid WHERE computername = @ID", DB.NewDBParameter("@ID", h.Request["computername"]), DB.NewDBParameter("@parentid", ParentID));
            }
            catch (Exception ex)
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
            }
            p.Response.Write(jr.GetJson());
        }
        /// <summary>
        /// Postback add: reads the highest computername and uses 900 when that value is below 900,
        /// otherwise that value plus one, then inserts a top-level node with a null ParentID.
        /// Example: a highest value of 912 gives 913, while a highest value of 40 gives 900.
        /// </summary>
        static void AddNode(object sender, EventArgs e)
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
            try
            {
                string gname = h.Request["groupname"];
                string warningrule = h.Request["warningRule"];
                string warningrulevars = h.Request["warningRuleVars"];
                string SQLrule = h.Request["sqlrule"];

                Int32 id = Convert.ToInt32(DB.ExecuteScalar("SELECT TOP 1 computername FROM tsysassetmappingnodes ORDER BY computername DESC"));
                if (id < 900)
                { id = 900; }
                else
                { id++; }

                DB.ExecuteNonQuery("INSERT INTO tsysassetmappingnodes " +
                                "(computername,ParentID,groupname,warningRule,warningRuleVars,SQLrule) " +
                                "VALUES (@computername,@newparentid,@groupname,@warningRule,@warningRuleVars,@SQLrule)",
                                DB.NewDBParameter("@computername", id),
                                DB.NewDBParameter("@newparentid", DBNull.Value),
                                DB.NewDBParameter("@SQLrule", SQLrule),
                                DB.NewDBParameter("@groupname", gname),
                                DB.NewDBParameter("@warningRule", warningrule),
                                DB.NewDBParameter("@warningRuleVars", warningrulevars));

                // The reply row holds, in this order, a folder icon whose title is the
                // HTML-attribute-encoded warning rule, the SQL rule, the new id, the group name,
                // the warning rule and the warning rule variables.
                var newrow = new string[]
                    {
                        "<img  border=0 src='"+General.PathPrefix()+"scripts/extjs4/resources/themes/images/default/tree/folder.gif' title='"+HttpUtility.HtmlAttributeEncode(warningrule)+"'/>",
                        SQLrule,
                        id.ToString(),
                        gname,
                        warningrule,
                        warningrulevars
                    };

                jr.AddedRows.Add(newrow);
            }
            catch (Exception ex)
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
                // On any failure the request's recnr is returned as the only value of the added
                // row.
                jr.AddedRows.Add(new string[]{ h.Request["recnr"] });
            }

            p.Response.Write(jr.GetJson());
        }

        /// <summary>
        /// First-request add: parses parentid and takes each field from its data[...] key, or from
        /// newrowvalue when that key is absent from the request. It rejects any parentid in the
        /// exclusion list, then inserts a node with a null computername under that parent and
        /// echoes newrowvalue as the added row.
        /// </summary>
        static void AddNode()
        {
            //get excluded tag id's
            int[] exclude_tagidnodes = new int[] { 
            -1, //root
            57,53,16,0,15,11,3,4,18,22,13,1,12,10,52
            };

            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            //return object
            WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
            try
            {

                Int32 ParentID = Int32.Parse(h.Request["parentid"]);

                string groupname = h.Request["data[groupname]"] ?? h.Request["newrowvalue"];
                string warningrule = h.Request["data[warningrule]"] ?? h.Request["newrowvalue"];
                string warningrulevars = h.Request["data[warningrulevars]"] ?? h.Request["newrowvalue"];
                string SQLrule = h.Request["data[sqlrule]"] ?? h.Request["newrowvalue"];

                if (exclude_tagidnodes.Contains(ParentID))
                {
                    throw new Exception("You cannot use this rootnode for the mapping structure. Root nodes are reserved for the software.");
                }

                DB.ExecuteNonQuery("INSERT INTO tsysassetmappingnodes " +
                                "(computername,ParentID,groupname,warningRule,warningRuleVars,SQLrule) " +
                                "VALUES (@computername,@newparentid,@groupname,@warningRule,@warningRuleVars,@SQLrule)",
                                DB.NewDBParameter("@computername", DBNull.Value),
                                DB.NewDBParameter("@newparentid", ParentID),
                                DB.NewDBParameter("@groupname", groupname),
                                DB.NewDBParameter("@warningRule", warningrule),
                                DB.NewDBParameter("@warningRuleVars", warningrulevars),
                                DB.NewDBParameter("@SQLrule", SQLrule));

                jr.AddedRows.Add(new string[]{ h.Request["newrowvalue"] });

            }
            catch (Exception ex)
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
                jr.AddedRows.Add(new string[] { h.Request["recnr"] });
            }

            p.Response.Write(jr.GetJson());
        }

        /// <summary>
        /// On a first request, fills the ddlGroupNodes drop-down with nodes that have neither a
        /// warning rule nor an SQL rule, showing groupname and using ParentID as the value. On
        /// postback, inserts a group from groupname, the selected ddlGroupNodes value and rcrd,
        /// then replies with JSON.
        /// </summary>
        static void GetGroups()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            if (!p.IsPostBack)
            {
                DropDownList ddl = (DropDownList)p.FindControl("ddlGroupNodes");
                ddl.DataSource = DB.ExecuteDataset("SELECT * FROM tsysassetmappingnodes WHERE warningRule IS NULL AND SQLrule IS NULL ORDER BY groupname");
                ddl.DataValueField = "ParentID";
                ddl.DataTextField = "groupname";
                ddl.DataBind();
            }
            else
            {
                //return object
                WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
                try
                {
                    string groupname = h.Request["groupname"];
                    // A missing or non-numeric selection makes Int32.Parse throw, which is not a
                    // database exception, so it lands in the general catch and returns recnr.
                    Int32 parentid = Int32.Parse(h.Request["ddlGroupNodes"]);
                    string rcrd = h.Request["rcrd"];

                    string isql = "INSERT INTO [tsysassetmappingnodes] (groupname,ParentID,rcrd) VALUES (@groupname,@parentid,@rcrd)";

                    DB.ExecuteNonQuery(isql,
                        DB.NewDBParameter("@groupname", groupname),
                        DB.NewDBParameter("@parentid", parentid),
                        DB.NewDBParameter("@rcrd", rcrd));

                    //add empty id to added rows
                    jr.AddedRows.Add(new string[] { string.Empty });
                }
                catch (SqlException sqlex)//mssql
                {
                    // SQL Server and SQL Server Compact failures are caught separately, and each
                    // turns one specific ErrorCode into the fixed quote-character message or else
                    // reports code and text. Both add the literal string rcrd as the row. These
                    // catches must stay above the general one, because C# rejects a catch for a
                    // derived type placed after a catch for Exception.
                    jr.AddedRows.Add(new string[] { "rcrd" });
                    jr.Error = true;
                    if (sqlex.ErrorCode == -2146232060)
                    {
                        jr.Emsg = "You cannot use \" or ' or ` as input in fields";
                    }
                    else
                    {
                        jr.Emsg = sqlex.ErrorCode + " - " + sqlex.Message;
                    }
                }
                catch (SqlCeException ceex)//mssqlce
                {
                    jr.AddedRows.Add(new string[] { "rcrd" });
                    jr.Error = true;
                    if (ceex.ErrorCode == -2147467259)
                    {
                        jr.Emsg = "You cannot use \" or ' or ` as input in fields";
                    }
                    else
                    {
                        jr.Emsg = ceex.ErrorCode + " - " + ceex.Message;
                    }
                }
                catch (Exception ex)//general
                {
                    jr.Error = true;
                    jr.Emsg = ex.Message;
                    jr.AddedRows.Add(new string[] { h.Request["recnr"] });
                }

                p.Response.Write(jr.GetJson());
            }
        }

        /// <summary>
        /// Updates groupname and ParentID on the node whose computername equals recnr. Each value
        /// comes from rcrd or ddlGroupNodes and falls back to newrowvalue only when that field is
        /// present but empty; an absent field gives null, because null does not equal string.Empty.
        /// Example: rcrd empty and newrowvalue Servers sets groupname to Servers.
        /// </summary>
        static void EditGroups()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            //return object
            WS.Exclude.JsReturnObject jr = new WS.Exclude.JsReturnObject();
            try
            {
                string recnr = h.Request["recnr"];
                string groupname = h.Request["rcrd"] == string.Empty ? h.Request["newrowvalue"] : h.Request["rcrd"];
                string ParentID = h.Request["ddlGroupNodes"] == string.Empty ? h.Request["newrowvalue"] : h.Request["ddlGroupNodes"];

                DB.ExecuteNonQuery("UPDATE tsysassetmappingnodes SET groupname=@groupname,ParentID=@parentid WHERE computername=@recnr",
                    DB.NewDBParameter("@recnr", recnr),
                    DB.NewDBParameter("@groupname", groupname),
                    DB.NewDBParameter("@parentid", ParentID));

                jr.AddedRows.Add(new string[] { h.Request["newrowvalue"] });
            }
            catch (SqlException sqlex)//mssql
            {
                // Database errors echo newrowvalue as the row, while the general catch below
                // returns recnr instead.
                jr.AddedRows.Add(new string[] { h.Request["newrowvalue"] });
                jr.Error = true;
                if (sqlex.ErrorCode == -2146232060)
                {
                    jr.Emsg = "You cannot use \" or ' or ` as input in fields";
                }
                else
                {
                    jr.Emsg = sqlex.ErrorCode + " - " + sqlex.Message;
                }
            }
            catch (SqlCeException ceex)//mssqlce
            {
                jr.AddedRows.Add(new string[] { h.Request["newrowvalue"] });
                jr.Error = true;
                if (ceex.ErrorCode == -2147467259)
                {
                    jr.Emsg = "You cannot use \" or ' or ` as input in fields";
                }
                else
                {
                    jr.Emsg = ceex.ErrorCode + " - " + ceex.Message;
                }
            }
            catch (Exception ex)//general
            {
                jr.Error = true;
                jr.Emsg = ex.Message;
                jr.AddedRows.Add(new string[] { h.Request["recnr"] });
            }

            p.Response.Write(jr.GetJson());
        }

        /// <summary>
        /// Sets ParentID on the node named by computername to data[parentid]. It returns without
        /// writing anything when that field is present but empty, and also writes nothing on
        /// success. Any failure, including an absent or non-numeric value reaching Int32.Parse,
        /// sets status 500 and writes the exception text as the body.
        /// </summary>
        static void MoveNode()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            string computername = h.Request["computername"];
            if (h.Request["data[parentid]"] == string.Empty) { return; }

            try
            {
                Int32 newparentid = Int32.Parse(h.Request["data[parentid]"]);

                DB.ExecuteNonQuery("UPDATE tsysassetmappingnodes SET ParentID=@newparentid WHERE computername=@computername",
                    DB.NewDBParameter("@computername", computername),
                    DB.NewDBParameter("@newparentid", newparentid));
            }
            catch (Exception ex)
            {//return with error
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }

        /// <summary>
        /// Returns one page of nodes as JSON. start and limit select the page passed to
        /// DB.ExecuteDataset, and the same query run without them gives totalrows. Rows must have a
        /// groupname LIKE the query wrapped in %, and limitnodes equal to True keeps rows whose
        /// chosen rule column is set, while any other value keeps rows where it is null.
        /// </summary>
        static void GetLocs()
        {
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext h = HttpContext.Current;

            string where = string.Empty;
            // start, limit and root must all be integers; a missing or non-numeric value throws
            // before any response is written.
            int start = Int32.Parse(h.Request.Params["start"]);
            int limit = Int32.Parse(h.Request.Params["limit"]);

            //check other params
            int _ParentID = Int32.Parse(h.Request.Params["root"]);

            string searchvalue = "%" + h.Request.Params["query"] + "%";
            string groupnamesearch = "%" + h.Request["groupname"] + "%";
            string computernamesearch = "%" + h.Request["computername"] + "%";
            string filter = "%" + h.Request["filter"] + "%";

            string column = "groupname";
            // Maps type to a column name from a fixed set, so only these names are ever
            // concatenated into the SQL text. Every branch assigns a value: warningrulevars gives
            // warningRuleVars, sqlrule gives SQLrule, and warningrule, an unknown type or a
            // missing type all give warningRule.
            switch (h.Request["type"])
            {
                case "warningrule":
                    column = "warningRule";
                    break;
                case "warningrulevars":
                    column = "warningRuleVars";
                    break;
                case "sqlrule":
                    column = "SQLrule";
                    break;
                default:
                    column = "warningRule";
                    break;
            }

            StringBuilder sb = new StringBuilder();
            where += "groupname LIKE @sqlquery";
            where = "WHERE " + where;
            where += (h.Request["limitnodes"] == "True") ? " AND "+column+" IS NOT NULL" :  " AND "+column+" IS NULL";

            // Example: query abc, type sqlrule and limitnodes True give SELECT * FROM
            // tsysassetmappingnodes WHERE groupname LIKE @sqlquery AND SQLrule IS NOT NULL, with
            // @sqlquery bound to %abc%.
            string sql = "SELECT * FROM tsysassetmappingnodes " + where;

            DataTable nodes = DB.ExecuteDataset(sql, start, limit, DB.NewDBParameter("@sqlquery", searchvalue), DB.NewDBParameter("@parentid", groupnamesearch), DB.NewDBParameter("@searchtext", computernamesearch), DB.NewDBParameter("@groupname", filter));
            int totalrows = DB.ExecuteDataset(sql, DB.NewDBParameter("@sqlquery", searchvalue), DB.NewDBParameter("@parentid", groupnamesearch), DB.NewDBParameter("@searchtext", computernamesearch), DB.NewDBParameter("@groupname", filter)).Rows.Count;

            // The views are read only to fill the groups array in the reply.
            DataTable views = DB.ExecuteDataset("SELECT computername, tblmappingtable from tsysviews");

            sb.Clear();

            //format objects as json
            foreach (DataRow dr in nodes.Rows)
            {

                // Each node becomes one object followed by a comma. computername is written
                // unescaped into both computername and rcrd, groupname is HTML-encoded inside a
                // span and then JSON-encoded, and warningrule is JSON-encoded only.
                sb.Append('{');

                sb.Append(String.Format("\"computername\": \"{0}\",", dr["computername"]));
                sb.Append(String.Format("\"rcrd\": \"{0}\",", dr["computername"]));

                //add group name
                sb.Append(String.Format("\"groupname\": {0},", JSONHelper.ToJSON("<span>" + HttpUtility.HtmlEncode(dr["groupname"].ToString()) + "</span>")));

                //add warning rule rule
                sb.Append(String.Format("\"warningrule\":{0},", JSONHelper.ToJSON(dr["warningRule"].ToString())));

                //add edit values
                sb.Append("\"edit\": [\"<a  href='" + General.PathPrefix() + "computer/'><img border=0 src='" + General.PathPrefix() + "images/bricks.png'/></a>\"]");
                
                sb.Append("},");
            }

            /// Return the built up string
            string objects = sb.ToString();
            // Removes the trailing comma; with no rows the string is empty and is left as it is,
            // giving an empty objects array.
            if (objects.Length > 1)
            {
                objects = objects.Remove(objects.Length - 1); //remove last col seperator on whole
            }

            //groups
            sb.Clear();
            foreach (DataRow dr in views.Rows)
            {
                sb.Append("{");
                sb.Append("\"view\":");
                // The view value is appended without quoting or encoding, so it appears as a bare
                // JSON value, while name goes through JSONHelper.ToJSON.
                sb.Append(dr["computername"]);
                sb.Append(',');
                sb.Append("\"name\":");
                sb.Append(JSONHelper.ToJSON(dr["tblmappingtable"]));
                sb.Append("},");
            }

            string groups = sb.ToString();
            if (groups.Length > 0)
            {
                groups = groups.Remove(groups.Length - 1);
            }

            sb.Clear();
            //build obj
            sb.Append('{');
            // Builds the envelope with resultstart, totalrows, rowcount, objects and groups.
            // rowcount repeats totalrows, which counts all matching rows rather than only the rows
            // on this page.
            sb.Append("\"resultstart\":");
            sb.Append(start);
            sb.Append(',');
            sb.Append("\"totalrows\":");
            sb.Append(totalrows);
            sb.Append(',');
            sb.Append("\"rowcount\":");
            sb.Append(totalrows);
            sb.Append(',');
            sb.Append("\"objects\":");
            sb.Append('[');
            sb.Append(objects);
            sb.Append(']');
            sb.Append(",\"groups\":");
            sb.Append('[');
            sb.Append(groups);
            sb.Append(']');
            sb.Append('}');

            objects = sb.ToString();

            // Clearing first discards any output already buffered for the page, and End stops the
            // rest of the page from running, so only this JSON is sent.
            p.Response.Clear();
            p.Response.Write(objects);
            p.Response.End();
        }
    }
}
