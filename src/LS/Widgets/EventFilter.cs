/*
 * Drives an event-log widget that either saves its settings or shows matching events. Every
 * request refills the role, log type and source lookup tables. A save request rebuilds the
 * widget's XML state from the text boxes and the numbered filter fields posted by the form, then
 * saves and refreshes the widget. Any other request loads the stored state, or a default one,
 * copies it back into the controls and builds a parameterised query whose filters are grouped per
 * field into OR lists joined with AND, filling result.
 */
namespace LS.Widgets {
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Linq;
    using System.Xml.Linq;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.HtmlControls;

    public static class Eventfilter {
        /// <summary>
        /// Outputs go through the ref parameters: the lookup tables are set on every call, the save
        /// branch also sets only filters, and the load branch sets filters, title, height and
        /// result.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref HtmlForm WidgetForm, ref DataTable domainroles, ref XElement filters, ref string height, ref DataTable ntlogfiles, ref DataTable result, ref DataTable sources, ref string title, ref TextBox txtdays, ref TextBox txttitle, ref TextBox txttop, ref TextBox txtheight, ref TextBox nrFilters) {
            HttpContext context = HttpContext.Current;
            BaseControl dashboard = (BaseControl)HttpContext.Current.Handler;

            // The widget form posts to whatever action URL the hosting dashboard supplies.
            WidgetForm.Action = dashboard.FormAction;


            domainroles = DB.ExecuteDataset("SELECT DomainRoleID, RoleName FROM tblDomainRoles ORDER BY RoleName");
            ntlogfiles = DB.ExecuteDataset("SELECT ID,EventlogName FROM tblEventLogTypes ORDER BY EventlogName");
            sources = DB.ExecuteDataset("SELECT ID,SourceName FROM tblEventLogSources ORDER BY SourceName");

            if (dashboard.IsSaveState()) {
                dashboard.State = new XElement("Widget", string.Empty);
                Int32 tempnumber = 0;
                // TryParse only validates here: a valid entry is stored exactly as typed,
                // otherwise the default 7 is stored; Top and Height below follow the same pattern
                // with 25 and 175.
                dashboard.State.Add(Int32.TryParse(txtdays.Text, out tempnumber) ? new XElement("Days", txtdays.Text) : new XElement("Days", "7"));
                dashboard.State.Add(new XElement("Title", txttitle.Text));
                dashboard.State.Add(Int32.TryParse(txttop.Text, out tempnumber) ? new XElement("Top", txttop.Text) : new XElement("Top", "25"));

                Int32 tempheight = 0;
                dashboard.State.Add(Int32.TryParse(txtheight.Text, out tempheight) ? new XElement("Height", txtheight.Text) : new XElement("Height", "175"));

                Int32 totalfilters = 0;
                // A missing or non-numeric NrFilters leaves totalfilters at 0, so the loop runs no
                // times and an empty Filters element is saved.
                Int32.TryParse(context.Request.Form["NrFilters"], out totalfilters);
                filters = new XElement("Filters");
                // Indices run from 1 to totalfilters inclusive and an index whose conditionselect
                // field was not posted is skipped, so with NrFilters 3 and only fields 1 and 3
                // present, two Filter elements are saved.
                for (var i = 1; i < totalfilters + 1; i++) {
                    if (context.Request.Form["conditionselect" + i] != null) {
                        var f = new XElement("Filter");
                        f.Add(new XElement("Value", context.Request.Form["Valuefield" + i]));
                        f.Add(new XElement("Type", context.Request.Form["conditionselect" + i]));
                        f.Add(new XElement("Field", context.Request.Form["keyselectfield" + i]));
                        filters.Add(f);

                    }
                }
                // The XElement copy constructor adds a deep copy, so later changes to filters do
                // not reach the saved state.
                dashboard.State.Add(new XElement(filters));

                dashboard.SaveState();
                dashboard.RefreshWidget();

            } else {
                dashboard.LoadState();
                // With nothing stored, a default state is built in memory with no filters, 7 days,
                // title Eventlog, height 175 and top 25; this branch does not save it.
                if (dashboard.State == null) {
                    dashboard.State = new XElement("Widget", string.Empty);
                    dashboard.State.Add(new XElement("Filters", string.Empty));
                    dashboard.State.Add(new XElement("Days", "7"));
                    dashboard.State.Add(new XElement("Title", "Eventlog"));
                    dashboard.State.Add(new XElement("Height", "175"));
                    dashboard.State.Add(new XElement("Top", "25"));
                }

                filters = dashboard.State.Element("Filters");
                // Shows how many Filter children the state holds; the empty default Filters
                // element gives 0.
                nrFilters.Text = filters.Elements().Count().ToString();

                txtdays.Text = dashboard.State.Element("Days").Value;
                txttitle.Text = dashboard.State.Element("Title").Value;
                txtheight.Text = dashboard.State.Element("Height").Value;
                txttop.Text = dashboard.State.Element("Top").Value;

                result = new DataTable();

                title = dashboard.State.Element("Title").Value;
                height = dashboard.State.Element("Height").Value;
                // Int32.Parse throws if the stored Top is not an integer; the parsed number, not
                // the stored text, is what gets concatenated into the TOP clause.
                Int32 dashboardtop = Int32.Parse(dashboard.State.Element("Top").Value);



                // Base query for the newest events in the date window: it joins each event to its
                // asset, log type, source and code, left-joins domain roles so assets without a
                // role remain, and keeps rows whose DateAdded day lies between GETDATE() minus
                // @days and now.
                var sqlstring = "SELECT TOP " + dashboardtop + " EventTime as Time, tblAssets.AssetName as Computer, fkLogType.EventLogName As LogFile ,fkSource.SourceName AS Source,fkEventCode.EventCode, Entry " +
                                                  "FROM tblEventLog el  " +
                                                  "INNER JOIN tblAssets ON el.AssetID=tblAssets.AssetID " +
                                                  "LEFT JOIN tblDomainRoles ON tblDomainRoles.DomainRoleID = tblAssets.DomainRole " +
                                                  "INNER JOIN tblEventLogTypes fkLogType ON fkLogType.ID=el.fkLogType " +
                                                  "INNER JOIN tblEventLogSources fkSource ON fkSource.ID=el.fkSource " +
                                                  "INNER JOIN tblEventLogCodes fkEventCode ON fkEventCode.ID=el.fkEventCode " +
                                                  "WHERE CAST(el.DateAdded AS DATE) <= GETDATE() AND CAST(el.DateAdded AS DATE) >= GETDATE() -@days ";

                // Collects extra JOIN text that some filters need; it is appended to the base
                // query before the conditions.
                var sqlwhere = string.Empty;
                // One slot per filterable field. Key 0 holds a fixed condition limiting assets to
                // TypeID 1 or 2 and is never emptied, so it is always added; keys 1 to 9 start
                // empty and each grows into a bracketed OR list for one field.
                var filtertypesdict = new Dictionary<Int32, string> {
                    { 0, "tblAssets.TypeID IN (1,2)" },
                    { 1, string.Empty },
                    { 2, string.Empty },
                    { 3, string.Empty },
                    { 4, string.Empty },
                    { 5, string.Empty },
                    { 6, string.Empty },
                    { 7, string.Empty },
                    { 8, string.Empty },
                    { 9, string.Empty }
                };

                List<IDbDataParameter> sqlparameters = new List<IDbDataParameter>();

                // Numbers filters from 1 so each gets its own @filterfieldN placeholder and
                // matching parameter, even when several filters hit the same field.
                var counter = 0;
                foreach (var n in filters.Elements()) {

                    counter++;
                    var textcondition = string.Empty;

                    // Only =, >, < and LIKE are accepted; LIKE is padded with spaces so it stays
                    // apart from the column name. Any other stored value throws and ends the load.
                    switch (n.Element("Type").Value) {
                        case "=":
                            textcondition = "=";
                            break;
                        case ">":
                            textcondition = ">";
                            break;
                        case "<":
                            textcondition = "<";
                            break;
                        case "LIKE":
                            textcondition = " LIKE ";
                            break;
                        default:
                            throw new Exception("Incorrect condition--Report widget property error");

                    }

                    // Each case maps a stored field key to the column named in its condition. The
                    // first filter for a field opens the list, later ones strip the trailing ') '
                    // and add an OR term, and the bracket is closed again each time: two eventlog
                    // filters with = as filters 1 and 3 give '(source= @filterfield1 OR source=
                    // @filterfield3) '.
                    switch (n.Element("Field").Value) {
                        case "eventlog":
                            if (filtertypesdict[1] == string.Empty) {
                                filtertypesdict[1] = "(source" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[1] = filtertypesdict[1].Remove(filtertypesdict[1].Length - 2, 2) + " OR " + "source" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[1] = filtertypesdict[1] + ") ";
                            break;
                        case "log":
                            if (filtertypesdict[2] == string.Empty) {
                                filtertypesdict[2] = "(logfile" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[2] = filtertypesdict[2].Remove(filtertypesdict[2].Length - 2, 2) + " OR " + "logfile" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[2] = filtertypesdict[2] + ") ";
                            break;
                        case "source":
                            if (filtertypesdict[3] == string.Empty) {
                                filtertypesdict[3] = "(assetname" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[3] = filtertypesdict[3].Remove(filtertypesdict[3].Length - 2, 2) + " OR " + "assetname" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[3] = filtertypesdict[3] + ") ";
                            break;
                        case "domain":
                            // Domain and OU filters both need tblAdComputers; the Contains check
                            // adds that join once even when both kinds of filter are present.
                            if (sqlwhere.Contains("tblADComputers") == false) {
                                sqlwhere = sqlwhere + " LEFT JOIN tblAdComputers ON tblAssets.assetname = tblADComputers.ComputerName";
                            }
                            if (filtertypesdict[4] == string.Empty) {
                                filtertypesdict[4] = "(tblAdComputers." + "DomainName" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[4] = filtertypesdict[4].Remove(filtertypesdict[4].Length - 2, 2) + " OR " + "tblAdComputers." + "DomainName" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[4] = filtertypesdict[4] + ") ";
                            break;
                        case "ou":
                            if (sqlwhere.Contains("tblADComputers") == false) {
                                sqlwhere = sqlwhere + " LEFT JOIN tblAdComputers ON tblAssets.assetname = tblADComputers.ComputerName";
                            }
                            if (filtertypesdict[5] == string.Empty) {
                                filtertypesdict[5] = "(tblAdComputers.DistinguishedName" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[5] = filtertypesdict[5].Remove(filtertypesdict[5].Length - 2, 2) + " OR " + "tblAdComputers.DistinguishedName" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[5] = filtertypesdict[5] + ") ";
                            break;
                        case "type":
                            if (filtertypesdict[6] == string.Empty) {
                                filtertypesdict[6] = "(tblAssets.TypeName" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[6] = filtertypesdict[6].Remove(filtertypesdict[6].Length - 2, 2) + " OR "  + "tblAssets.TypeName" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[6] = filtertypesdict[6] + ") ";
                            break;
                        case "ip":
                            if (filtertypesdict[7] == string.Empty) {
                                filtertypesdict[7] = "(tblAssets.IPAddress" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[7] = filtertypesdict[7].Remove(filtertypesdict[7].Length - 2, 2) + " OR " + "tblAssets.IPAddress" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[7] = filtertypesdict[7] + ") ";
                            break;
                        case "serial":
                            if (filtertypesdict[8] == string.Empty) {
                                filtertypesdict[8] = "(tblAssets.Serialnumber" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[8] = filtertypesdict[8].Remove(filtertypesdict[8].Length - 2, 2) + " OR " + "tblAssets.Serialnumber" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[8] = filtertypesdict[8] + ") ";
                            break;
                        case "domainrole":
                            if (filtertypesdict[9] == string.Empty) {
                                filtertypesdict[9] = "(tblDomainRoles.DomainRoleID" + textcondition + " " + "@filterfield" + counter;
                            } else {
                                filtertypesdict[9] = filtertypesdict[9].Remove(filtertypesdict[9].Length - 2, 2) + " OR " + "tblDomainRoles.DomainRoleID" + textcondition + " " + "@filterfield" + counter;
                            }
                            filtertypesdict[9] = filtertypesdict[9] + ") ";
                            break;
                        default:
                            // An unknown field key throws, so no stored filter is passed over
                            // without notice.
                            throw new Exception("Report widget error");
                    }



                    // Binds the filter's stored value to the parameter for this counter, whatever
                    // field it belongs to.
                    sqlparameters.Add(DB.NewDBParameter("filterfield" + counter, n.Element("Value").Value));

                }

                sqlstring = sqlstring + sqlwhere;
                // Every non-empty slot is added with AND, so filters on different fields must all
                // match while filters on one field need only one match.
                foreach (var n in filtertypesdict.Values) {
                    if (n != string.Empty) {
                        sqlstring = sqlstring + " AND " + n;
                    }

                }

                // Newest events come first, so TOP keeps the most recent ones.
                sqlstring = sqlstring + " ORDER BY EventTime DESC";

                // Days is parsed from the state at this point; a non-integer stored value throws
                // here.
                sqlparameters.Add(DB.NewDBParameter("days", Int32.Parse(dashboard.State.Element("Days").Value)));

                result = DB.ExecuteDataset(sqlstring, sqlparameters.ToArray());
            }
        }

    }
}
