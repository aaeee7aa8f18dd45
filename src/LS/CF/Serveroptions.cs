/*
 * Drives the server options page. On the first request it reads one configuration row for the
 * requested server and copies its columns into the page's text boxes and check boxes, and it
 * deletes a server's row when deleteserver is in the query. On postback it rebuilds the row from
 * the posted form, deleting any existing row for that server name and inserting the new values,
 * then runs upd9. Both writes report failure as status 500 with the exception message instead of
 * throwing.
 */
using System;
using System.Data;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.CF
{
    public static class Serveroptions
    {
        /// <summary>
        /// Sets servername from the request on every call, so the caller gets it back through the
        /// ref parameter whether or not the form is filled.
        /// </summary>
        public static void Load(ref string servername)
        {
            // The page and the request both come from the current HttpContext, so this only works
            // when the current handler is a Page.
            Page p = (Page)HttpContext.Current.Handler;
            HttpContext c = HttpContext.Current;
            servername = c.Request["servername"];
            if (!p.IsPostBack)
            {
                // Only row 0 is read, and an empty result throws. Each check box value goes
                // through bool.Parse, so the column text must be True or False, which is what a
                // bit column's ToString gives.
                DataTable result = DB.ExecuteDataset("select22", DB.NewDBParameter("servername", servername));
                ((TextBox)p.FindControl("portnumber")).Text = result.Rows[0]["portnumber"].ToString();
                ((TextBox)p.FindControl("ipfilter")).Text = result.Rows[0]["ipfilter"].ToString();
                ((TextBox)p.FindControl("timelimit")).Text = result.Rows[0]["timelimit"].ToString();
                ((TextBox)p.FindControl("esmtpaddress")).Text = result.Rows[0]["esmtpaddress"].ToString();
                ((TextBox)p.FindControl("esmtpport")).Text = result.Rows[0]["esmtpport"].ToString();
                ((TextBox)p.FindControl("mailsubject")).Text = result.Rows[0]["mailsubject"].ToString();
                ((CheckBox)p.FindControl("usewmilookups")).Checked = bool.Parse(result.Rows[0]["usewmilookups"].ToString());
                ((CheckBox)p.FindControl("usesnmplookups")).Checked = bool.Parse(result.Rows[0]["usesnmplookups"].ToString());
                ((CheckBox)p.FindControl("networkrange1")).Checked = bool.Parse(result.Rows[0]["networkrange1"].ToString());
                ((CheckBox)p.FindControl("networkrange2")).Checked = bool.Parse(result.Rows[0]["networkrange2"].ToString());
                ((CheckBox)p.FindControl("esmtpauth")).Checked = bool.Parse(result.Rows[0]["esmtpauth"].ToString());
                ((CheckBox)p.FindControl("esmtpssl")).Checked = bool.Parse(result.Rows[0]["esmtpssl"].ToString());
                ((CheckBox)p.FindControl("esmtpreplyto")).Checked = bool.Parse(result.Rows[0]["esmtpreplyto"].ToString());
                ((CheckBox)p.FindControl("enablesnmpv1")).Checked = bool.Parse(result.Rows[0]["enablesnmpv1"].ToString());
                ((CheckBox)p.FindControl("esmtpauth")).Checked = bool.Parse(result.Rows[0]["esmtpauth"].ToString());
                ((CheckBox)p.FindControl("networkrange2")).Checked = bool.Parse(result.Rows[0]["networkrange2"].ToString());
                ((CheckBox)p.FindControl("systemtrays")).Checked = bool.Parse(result.Rows[0]["systemtrays"].ToString());
                ((CheckBox)p.FindControl("runservice")).Checked = bool.Parse(result.Rows[0]["runservice"].ToString());
                ((CheckBox)p.FindControl("networkrange1proto")).Checked = bool.Parse(result.Rows[0]["networkrange1proto"].ToString());
                ((CheckBox)p.FindControl("networkrange2proto")).Checked = bool.Parse(result.Rows[0]["networkrange2proto"].ToString());
                ((TextBox)p.FindControl("key")).Text = result.Rows[0]["key"].ToString();
                ((TextBox)p.FindControl("totalips")).Text = result.Rows[0]["totalips"].ToString();
                ((TextBox)p.FindControl("usedips")).Text = result.Rows[0]["usedips"].ToString();
            }
            // Runs after the fill, so a non-postback delete request still loads and fills the form
            // first. A postback always saves and never deletes.
            if (!p.IsPostBack)
            {
                if (c.Request["deleteserver"] != null)
                {
                    delete(p, c);
                }
            }
            else
            {
                insert(p, c);
            }
        }

        private static void delete(Page p, HttpContext c)
        {
            // The server to remove comes from deleteserver, not servername, so the fill above and
            // this delete can target different rows.
            string servername = c.Request["deleteserver"];
            try
            {
                DB.ExecuteNonQuery("delete from Configuration where servername = @servername",
                    DB.NewDBParameter("servername", servername));
            }
            catch (Exception ex)
            {
                // Failure reaches the client as a 500 response carrying the exception text, and
                // nothing is rethrown.
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }
        }

        private static void insert(Page p, HttpContext c)
        {
            try
            {
                // Browsers post a checked box that has no value attribute as on and leave
                // unchecked boxes out, so any other value, including a missing one, maps to 0.
                int networkrange1 = c.Request["networkrange1"] == "on" ? 1 : 0;
                int networkrange2 = c.Request["networkrange2"] == "on" ? 1 : 0;
                int usewmilookups = c.Request["usewmilookups"] == "on" ? 1 : 0;
                int usesnmplookups = c.Request["usesnmplookups"] == "on" ? 1 : 0;
                int esmtpauth = c.Request["esmtpauth"] == "on" ? 1 : 0;
                int esmtpssl = c.Request["esmtpssl"] == "on" ? 1 : 0;
                int esmtpreplyto = c.Request["esmtpreplyto"] == "on" ? 1 : 0;
                int systemtrays = c.Request["systemtrays"] == "on" ? 1 : 0;
                int enablesnmpv1 = c.Request["enablesnmpv1"] == "on" ? 1 : 0;
                int runservice = c.Request["runservice"] == "on" ? 1 : 0;

                // Text fields pass through as raw strings with no parsing, and a missing field is
                // null here.
                string portnumber = c.Request["portnumber"];
                string ipfilter = c.Request["ipfilter"];
                string timelimit = c.Request["timelimit"];
                string esmtpaddress = c.Request["esmtpaddress"];
                string esmtpport = c.Request["esmtpport"];
                string mailsubject = c.Request["mailsubject"];
                int networkrange1proto = c.Request["networkrange1proto"] == "on" ? 1 : 0;
                int networkrange2proto = c.Request["networkrange2proto"] == "on" ? 1 : 0;
                string servername = c.Request["servername"];
                string key = c.Request["key"];
                string totalips = c.Request["totalips"];
                string usedips = c.Request["usedips"];
                // Spliced between the column list and the values clause.
                string onduplicatekeys = " ";
                // Columns and values line up by position: the second value, bound from the name
                // parameter, lands in usewmilookups.
                string sql = @"insert into Configuration (servername, usewmilookups, usesnmplookups, networkrange1, networkrange2, esmtpauth, esmtpssl,
esmtpreplyto, enablesnmpv1, portnumber, ipfilter, timelimit, esmtpaddress, esmtpport, mailsubject, systemtrays, runservice, networkrange1proto,
networkrange2proto, [key], totalips, usedips)" +
onduplicatekeys +
@"values (@servername, @name, @usesnmplookups, @networkrange1, @networkrange2, @esmtpauth, @esmtpssl, @esmtpreplyto, @enablesnmpv1, @portnumber,
@ipfilter, @timelimit, @esmtpaddress, @esmtpport, @mailsubject, @systemtrays, @runservice, @networkrange1proto, @networkrange2proto,
@key, @totalips, @usedips)";

                // Saving a server that has options already replaces them.
                DB.ExecuteNonQuery("delete from Configuration where servername = @servername", DB.NewDBParameter("servername", servername));
                // Runs after the delete, so for a given servername only the newly posted row
                // remains. The name parameter carries usewmilookups to match its position in the
                // values list.
                DB.ExecuteNonQuery(sql,
                    DB.NewDBParameter("servername", servername),
                    DB.NewDBParameter("name", usewmilookups),
                    DB.NewDBParameter("usesnmplookups", usesnmplookups),
                    DB.NewDBParameter("networkrange1", networkrange1),
                    DB.NewDBParameter("networkrange2", networkrange2),
                    DB.NewDBParameter("esmtpauth", esmtpauth),
                    DB.NewDBParameter("esmtpssl", esmtpssl),
                    DB.NewDBParameter("esmtpreplyto", esmtpreplyto),
                    DB.NewDBParameter("enablesnmpv1", enablesnmpv1),
                    DB.NewDBParameter("portnumber", portnumber),
                    DB.NewDBParameter("ipfilter", ipfilter),
                    DB.NewDBParameter("timelimit", timelimit),
                    DB.NewDBParameter("esmtpaddress", esmtpaddress),
                    DB.NewDBParameter("esmtpport", esmtpport),
                    DB.NewDBParameter("mailsubject", mailsubject),
                    DB.NewDBParameter("systemtrays", systemtrays),
                    DB.NewDBParameter("runservice", runservice),
                    DB.NewDBParameter("networkrange1proto", networkrange1proto),
                    DB.NewDBParameter("networkrange2proto", networkrange2proto),
                    DB.NewDBParameter("key", key),
                    DB.NewDBParameter("totalips", totalips),
                    DB.NewDBParameter("usedips", usedips)
                         );

                // upd9 runs through ExecuteDataset after both writes and its result is discarded.
                // If an earlier write throws, upd9 is skipped.
                DB.ExecuteDataset("upd9");

            }
            catch (Exception ex)
            {
                // Uses the same 500-plus-message reporting as delete, so the client must check the
                // status code to see a failed save.
                p.Response.StatusCode = 500;
                p.Response.Write(ex.Message);
            }


        }


    }
}
