/*
 * Reports the rescan status for the requested "utype", "service" and "server_id" through its out
 * and ref parameters. If General.ServiceDown reports the service down, only serverdown is set.
 * Otherwise a first check that returns a non-null value sets Inprogress and stops. Failing that,
 * the latest queued entry is read and, when one exists, a sum of queue positions from
 * tblScanToProcess is computed and stored in Placeinqueue.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;


namespace LS.WS
{
    public static class Scanstatus
    {
        public static void Load(object sender, EventArgs e, out bool Inprogress, ref int Placeinqueue, ref bool serverdown)
        {
            // Inprogress is the only output set on every path; Placeinqueue and serverdown keep
            // their incoming values unless a branch below assigns them.
            Inprogress = false;
            Page thisPage = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            object dbresult = null;
            DataTable dtInProgress;


            if (context.Request["utype"] != null)
            {
                // "ips" gives 1 and any other value gives 3, so the object names below become
                // Rescan_CheckQ2 and Rescan_Getla1, or Rescan_CheckQ4 and Rescan_Getla3.
                int utype = 3;
                if (context.Request["utype"] == "ips")
                {
                    utype = 1;
                }

                if (!General.ServiceDown(context.Request["service"]))
                {

                    dbresult = DB.ExecuteScalar("Rescan_CheckQ" + (utype + 1), DB.NewDBParameter("@scantype", context.Request["server_id"]), DB.NewDBParameter("@service", context.Request["service"]));
                    if (dbresult != null)
                    {
                        Inprogress = true;
                        return;
                    }

                    dtInProgress = DB.ExecuteDataset("Rescan_Getla" + utype, DB.NewDBParameter("@scantype", context.Request["server_id"]), DB.NewDBParameter("@service", context.Request["service"]));

                    if (dtInProgress.Rows.Count > 0)
                    {
                        string tclient = dtInProgress.Rows[0]["tclient"].ToString();
                        string lsonline = "\'E01\'";
                        // The cast throws if the column holds DBNull or a non-bool value.
                        bool exportstrHosts = (bool)dtInProgress.Rows[0]["exportstrHosts"];
                        if (exportstrHosts)
                        {
                            lsonline = "LsOnline";

                        }

                        // lsonline only chooses between the two queries below, and it keeps
                        // "'E01'" whenever exportstrHosts is false.
                        if (lsonline == "\'E01\'")
                        {
                            // TOP takes utype rows, so this sums the first 1 or 3 matching
                            // positions ordered by placeinqueue, and it counts only entries whose
                            // tempip ends in ",E01" or ";E01".
                            dbresult = DB.ExecuteScalar("SELECT ISNULL(SUM(Placeinqueue),0) AS Placeinqueue FROM(SELECT TOP " + utype + " Placeinqueue FROM tblScanToProcess WHERE tclient=@tclient AND (tempip LIKE '%,E01' OR tempip LIKE '%;E01') AND (processing=0 OR error=0) AND service=@service AND scantype=" + utype + " ORDER BY placeinqueue) AS T", DB.NewDBParameter("@tclient", tclient), DB.NewDBParameter("@service", context.Request["service"]));
                        }
                        else
                        {
                            dbresult = DB.ExecuteScalar("SELECT ISNULL(SUM(Placeinqueue),0) AS Placeinqueue FROM tblScanToProcess WHERE tclient=@tclient AND (processing=0 OR error=0) AND service=@service AND scantype=" + utype, DB.NewDBParameter("@tclient", tclient), DB.NewDBParameter("@service", context.Request["service"]));

                        }

                        if (dbresult != null)
                        {
                            // ISNULL(SUM(...),0) yields 0 when no rows match, so the query itself
                            // gives zero rather than null.
                            Placeinqueue = Convert.ToInt32(dbresult.ToString());
                            return;
                        }
                    }
                }
                else
                {
                    // serverdown is only ever set to true here, never cleared.
                    serverdown = true;
                }
            }
        }
    }
}
