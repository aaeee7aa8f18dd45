/*
 * Serves the asset group configuration page. AssetGroups.Load fills three lookup tables for the
 * page. AssetgroupsActions.Load is wired as a page event handler: it reads the request's action
 * value and dispatches to one handler, which changes AssetGroups, IPRanges or AssetGroups_Assets.
 * Every handler takes its inputs from HttpContext.Current and writes its outcome to the current
 * page's response. That outcome is either JSON from JsReturnObject or, for deletes and membership
 * changes, a 500 status with the exception message. IP bounds are stored twice: as dotted text,
 * and as the padded digit string that IPtoIPnumeric builds.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Net;
using System.Web;
using System.Web.UI.WebControls;
using LS.WS.Exclude;

namespace LS.CF
{
	public static class AssetGroups
	{
		/// <summary>
		/// Returns its results through the ref parameters. The first holds scan range names sorted
		/// by name. The second holds UserGroup 0 groups for which the left join finds no IPRanges
		/// row with an IPFrom value. The third holds every UserGroup 1 group with its Sort value,
		/// where the left join repeats a group once for each matching IPRanges row.
		/// </summary>
		public static void Load(ref DataTable iprangeLocations, ref DataTable assetgroups, ref DataTable assetstandardgroups)
		{
			iprangeLocations = DB.ExecuteDataset("SELECT IPScanRangeID ,ScanRangeListName FROM [LOOKUP_IP_Scan_Ranges] ORDER BY ScanRangeListName");
			assetgroups = DB.ExecuteDataset("SELECT AssetGroupsID, AssetGroupName FROM AssetGroups LEFT JOIN IPRanges ON AssetGroups.AssetGroupsID = IPRanges.AssetGroupID WHERE AssetGroups.UserGroup=0 AND IPRanges.IPFrom IS NULL");
            assetstandardgroups = DB.ExecuteDataset("SELECT Sort, AssetGroupsID, AssetGroupName FROM AssetGroups LEFT JOIN IPRanges ON AssetGroups.AssetGroupsID = IPRanges.AssetGroupID WHERE AssetGroups.UserGroup=1");
		}
	}

	public static class AssetgroupsActions
	{
		public static void Load(object sender, EventArgs e)
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			// The two insert actions run only on postback. A non-postback request with action save
			// or savestandard falls through to the switch, matches no case and does nothing.
			if(page.IsPostBack && ctx.Request["action"] == "save")
			{
				InsertNew_Standard();
				return;
			}

			if (page.IsPostBack && ctx.Request["action"] == "savestandard")
			{
				InsertNew_Standard_group();
				return;
			}
			
			// The remaining actions run whether or not the request is a postback. An unknown or
			// missing action leaves the response untouched.
			switch(ctx.Request["action"])
			{
				case "delete":
					Delete();
					break;
				case "update":
					Update();
					break;
				case "deleterange":
					DeleteRange();
					break;
				case "updatecustom":
					UpdateCustom();
					break;
				case "addassets":
					Addassetsgroup();
					break;
				case "removeassets":
					Removeassetsgroup();
					break;
			}

		}

        

		private static void Delete()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			try
			{
				// A missing or non-numeric id throws here and is reported as status 500 with the
				// exception text; nothing is deleted.
				int id = int.Parse(ctx.Request["id"]);

				const string sql = @"DELETE FROM AssetGroups WHERE AssetGroupsID=@id";
				DB.ExecuteNonQuery(sql, new[] { DB.NewDBParameter("@id", id) });
			}
			catch (Exception ex)
			{
				page.Response.StatusCode = 500;
				page.Response.Write(ex.Message);
			}
		}
		
		private static void Update()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			JsReturnObject data = new JsReturnObject();
			try
			{
                var groupname = ctx.Request["computername"] ?? ctx.Request["name"];
                // IPAddress.Parse validates both bounds before any SQL runs and supplies the text
                // for the display columns. A bad address lands in the catch, which still echoes
                // the request's name.
                var groupipFrom = IPAddress.Parse(ctx.Request["ipfrom"] ?? ctx.Request["name"]);
                var groupipTo = IPAddress.Parse(ctx.Request["ipto"] ?? ctx.Request["name"]);


                var c_ipFrom = IPtoIPnumeric(ctx.Request["ipfrom"] ?? ctx.Request["computername"]);
                var c_ipTo = IPtoIPnumeric(ctx.Request["ipto"] ?? ctx.Request["computername"]);


                var groupfrom = IPtoIPnumeric(groupipFrom.ToString());
                var groupto = IPtoIPnumeric(groupipTo.ToString());

                const string sql = @"UPDATE AssetGroups SET AssetGroupName=@groupname, ipFrom=@c_ipFrom, ipTo=@c_ipTo, ipFromDisplay=@groupipFrom, ipToDisplay=@groupipTo WHERE AssetGroupsID=@id";
				DB.ExecuteDataset(sql,
                    DB.NewDBParameter("@c_ipFrom", c_ipFrom),
                    DB.NewDBParameter("@c_ipTo", c_ipTo),
                    DB.NewDBParameter("@groupfrom", groupfrom),
                    DB.NewDBParameter("@groupto", groupto),
                    DB.NewDBParameter("@groupname", groupname),
                    DB.NewDBParameter("@groupipFrom", groupipFrom.ToString()),
                    DB.NewDBParameter("@groupipTo", groupipTo.ToString()),
                    DB.NewDBParameter("@id", ctx.Request["id"]));

                // The client gets back the submitted name in one row whether the update succeeds
                // or fails; Error and Emsg tell the two cases apart.
                data.AddedRows.Add(new string[] { ctx.Request["name"] });
			}
			catch (Exception ex)
			{
			    data.Error = true;
                data.Emsg = ex.Message;
			    data.AddedRows.Add(new string[] { ctx.Request["name"] });
			}

			page.Response.Write(data.GetJson());
		}

		private static void UpdateCustom()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			JsReturnObject data = new JsReturnObject();
			try
			{
				// Renames only and leaves the IP columns as they are. A non-numeric id reaches the
				// catch, and the response carries Error plus the submitted name.
				int id = int.Parse(ctx.Request["id"]);
			    string groupname = ctx.Request["name"];
				const string sql = @"UPDATE AssetGroups SET AssetGroupName=@groupname WHERE AssetGroupsID=@id";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@id", id), 
                    DB.NewDBParameter("@groupname", groupname));
                data.AddedRows.Add(new string[] { groupname });
			}
			catch (Exception ex)
			{
                data.Error = true;
                data.Emsg = ex.Message;
                data.AddedRows.Add(new string[] { ctx.Request["name"] });
			}

			page.Response.Write(data.GetJson());
		}

		private static void DeleteRange()
		{
			HttpContext ctx = HttpContext.Current;

			// Rows match only when their stored padded forms equal those built from the request.
			// Exceptions are not caught here, and nothing is written to the response.
			object ipfrom = IPtoIPnumeric(ctx.Request["ipfrom"]);
			object ipto = IPtoIPnumeric(ctx.Request["ipto"]);

			const string sql = @"DELETE FROM IPRanges WHERE IPFrom=@from AND IPTo=@to";
			DB.ExecuteNonQuery(sql, DB.NewDBParameter("@from", ipfrom), DB.NewDBParameter("@to", ipto));
		}

		private static void InsertNew_Standard()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;
			JsReturnObject data = new JsReturnObject();

			try
			{
				// Both bounds must parse as IP addresses. The numeric values are then built from
				// each parsed address's ToString form, not from the request text.
				IPAddress ipfrom = IPAddress.Parse(ctx.Request["ipfrom"]);
				IPAddress ipto = IPAddress.Parse(ctx.Request["ipto"]);
				string groupname = ctx.Request["groupname"];

                var groupfrom = IPtoIPnumeric(ipfrom.ToString());
                var groupto = IPtoIPnumeric(ipto.ToString());

                // The INSERT lists no columns, so its values bind by position to the AssetGroups
                // column order. The report-to value is sent as DBNull.
                const string sql = @"INSERT INTO AssetGroups VALUES(@reportto, NULL, NULL, @from, @to, NULL, 1, 'Yes', '1', @groupname, @ipFromDisplay, @ipToDisplay)";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@reportto", DBNull.Value), DB.NewDBParameter("@from", groupfrom), DB.NewDBParameter("@to", groupto),
                    DB.NewDBParameter("@groupname", groupname), DB.NewDBParameter("@ipFromDisplay", ipfrom.ToString()),
                    DB.NewDBParameter("@ipToDisplay", ipto.ToString()));

				string[] dr = { ipfrom.ToString(), ipto.ToString(), groupname };

				data.AddedRows.Add(dr);
			}
            catch (SqlException ex)
			{
				data.Error = true;
			    // SQL Server errors 2627 and 2601 are unique constraint and unique index
			    // violations, shown to the user as a duplicate range. Any other SqlException
			    // reports its ErrorCode and message.
			    if (ex.Number == 2627 || ex.Number == 2601)
			    {
			        data.Emsg = "Duplicate IP-Range!";
			    }
			    else
			    {
			        data.Emsg = ex.ErrorCode + "! Error: " + ex.Message;
			    }
			}
            catch (SqlCeException ex)
            {
                data.Error = true;
                // The SQL Server Compact path maps native error 25016 to the same duplicate
                // message.
                if (ex.NativeError == 25016)
                {
                    data.Emsg = "Duplicate IP-Range!";
                }
                else
                {
                    data.Emsg = ex.ErrorCode + "! \nError: " + ex.Message;
                }
            }
            catch (Exception ex)
			{
				// Only this general catch adds a row, holding the raw ipfrom text. The two
				// database catches return Error with no row.
				data.Error = true;
				data.Emsg = ex.Message;
				data.AddedRows.Add(new string[] { ctx.Request["ipfrom"] });
			}

			page.Response.Write(data.GetJson());
		}

		private static void InsertNew_Standard_group()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;
			JsReturnObject data = new JsReturnObject();

			try
			{
				int sort;
				// The next sort position is one past the largest Sort in the table: a maximum of 7
				// gives 8. When MAX returns NULL, TryParse fails and leaves sort at 0, so the
				// first group gets 1.
				int.TryParse(DB.ExecuteDataset("SELECT MAX(Sort) AS MaxSort FROM AssetGroups").Rows[0]["MaxSort"].ToString(), out sort);
				string groupname = ctx.Request["groupname"];

				const string sql = @"INSERT INTO AssetGroups (AssetGroupName, Sort, UserGroup) VALUES(@groupname, @sort, 1)";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@groupname", groupname), DB.NewDBParameter("@sort", ++sort));

				// The row sent back is the name, a literal "0" and the new sort value, which the
				// INSERT call has already incremented.
				string[] dr = { groupname, "0", sort.ToString() };

				data.AddedRows.Add(dr);
			}
			catch (Exception ex)
			{
				data.Error = true;
				data.Emsg = ex.Message;
				data.AddedRows.Add(new string[] { ctx.Request["name"] });
			}

			page.Response.Write(data.GetJson());
		}

        #region IP to IP Numeric Conversion

        public static object IPtoIPnumeric(string ipAddress)
        {
            string[] ipNumArray;

            object ipNumNumber = DBNull.Value;

            if (ipAddress != string.Empty)
            {
                try
                {
                    ipNumArray = ipAddress.Split('.');
                    ipNumNumber = ipNumArray[0];
                    for (int i = 1; i <= 3; i++)
                    {
                        switch (ipNumArray[i].Length)
                        {
                            case 1:
                                ipNumNumber += "00" + ipNumArray[i];
                                break;
                            case 2:
                                ipNumNumber += "0" + ipNumArray[i];
                                break;
                            case 3:
                                ipNumNumber += ipNumArray[i];
                                break;
                        }
                    }
                }
                catch (Exception)
                {
                    ipNumNumber = DBNull.Value;
                }
            }

            return ipNumNumber.ToString();
        }
        #endregion

		private static void Addassetsgroup()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			// This is a positional insert: asset id first, then group id.
			string sql = @"INSERT INTO AssetGroups_Assets VALUES (@assetid, @asgroupid)";
			try
			{
				// Ids arrive as one pipe-separated value, and each becomes its own INSERT with the
				// group id from asgroup. The loop stops at the first failing id and returns status
				// 500 with the message. A missing dataarray fails the same way before any insert
				// runs.
				string[] dataArray = ctx.Request["dataarray"].Split('|');
				foreach (string assetid in dataArray)
				{
					DB.ExecuteDataset(sql,
						DB.NewDBParameter("@asgroupid", ctx.Request["asgroup"]),
						DB.NewDBParameter("@assetid", assetid));
				}
			}
			catch (Exception ex)
			{
				page.Response.StatusCode = 500;
				page.Response.Write(ex.Message);
			}
		}

		private static void Removeassetsgroup()
		{
			System.Web.UI.Page page = (System.Web.UI.Page)HttpContext.Current.Handler;
			HttpContext ctx = HttpContext.Current;

			string sql = @"DELETE FROM AssetGroups_Assets WHERE AssetGroupID = @assetgroup AND AssetID = @assetid";
			try
			{
				// Removes each pipe-separated asset id from the group in asgroup, one statement
				// per id. A failure stops the loop and returns status 500 with the message.
				string[] dataArray = ctx.Request["dataarray"].Split('|');
				foreach (string assetid in dataArray)
				{
					DB.ExecuteDataset(sql,
						DB.NewDBParameter("@assetgroup", ctx.Request["asgroup"]),
						DB.NewDBParameter("@assetid", assetid));
				}
			}
			catch (Exception ex)
			{
				page.Response.StatusCode = 500;
				page.Response.Write(ex.Message);
			}
		}
	}
}
