/*
 * Handles asset-page administration requests made to the current Page and routes each one on the
 * "_function" request value. Each handler reads its inputs from HttpContext.Current.Request and
 * passes parameterised SQL text to DB. Most handlers then answer in one of two ways: with a
 * JsReturnObject serialised by GetJson, or, for the plain update and delete handlers, with an
 * empty body on success and status 500 plus the exception message on failure. Several handlers
 * also re-read DataTables into Session after a write (assetPagesTabs, customconnectors, tables,
 * tabCategory), so those cached copies follow the latest database change.
 */
using System;
using System.Data;
using System.Web.UI;
using System.Web;
using LS.WS.Exclude;
using System.IO;
using System.Data.SqlClient;
using System.Data.SqlServerCe;

namespace GARTATRO.CF
{
	public static class AssetpagesActions
	{
		/// <summary>
		/// Acts on HttpContext.Current rather than on sender. Non-postback requests use the first
		/// switch and postbacks use the second, so a _function name only works in its own branch.
		/// An unknown or missing _function does nothing.
		/// </summary>
		public static void Load(object sender, EventArgs e)
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

			if (!pg.IsPostBack)
			{
				switch (context.Request["_function"])
				{
				case "AssetPagesAdd": AssetPagesAdd(); break;
				case "AssetPagesDelete": AssetPagesDelete(); break;
				case "AssetPagesOpen": AssetPagesOpen(); break;
				case "AssetPagesLoadCategory": AssetPagesLoadCategory(); break;
				case "AssetPagesEditCategory": AssetPagesEditCategory(); break;
				case "AssetDetailsPagesRenameTranslate": AssetDetailsPagesRenameTranslate(); break;
				case "AssetDetailsPagesDelete": AssetDetailsPagesDelete(); break;
				// The "type" function name is the route to AssetpagesLoadAfterChange.
				case "type": AssetpagesLoadAfterChange(); break;
				}
			}
			else
			{
				switch (context.Request["_function"])
				{
				case "AssetEditDetailPage": AssetEditDetailPage(); break;
				case "AssetCustomDescriptorLabelsPage": AssetCustomDescriptorLabelsPage(); break;
				}
			}
		}

		/// <summary>
		/// Applies a setting change named by causedByCtrl, using the value in state. Any other
		/// causedByCtrl value changes nothing, and this handler writes nothing to the response.
		/// </summary>
		private static void AssetpagesLoadAfterChange()
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

			string causedByCtrl = context.Request["causedByCtrl"];
			string state = context.Request["state"];
			DataTable tables;

			switch (causedByCtrl)
			{
				case "Excel":
					// For Excel the query result is not kept; only state is remembered in
					// Session["excelState"].
					DB.ExecuteDataset("select * from tables where db = @_state", DB.NewDBParameter("@_state", state));
					HttpContext.Current.Session["excelState"] = state;
					break;
				case "Filter":
					// Filter and Desc both write state to the tables table. They then re-read
					// tableRelationShipSQL and db, ordered by tableid, into Session["tables"], so
					// the cached copy reflects the write just made.
					DB.ExecuteDataset("update tables set filter = @_state", DB.NewDBParameter("@_state", state));
					tables = DB.ExecuteDataset("Select tableRelationShipSQL, db from tables order by tableid");
					HttpContext.Current.Session["tables"] = tables;
					break;
				case "Desc":
					// bool.Parse accepts only true or false, in any case and with surrounding
					// spaces allowed. Other text, or a missing state, throws an exception that
					// this method does not catch.
					DB.ExecuteDataset("update tables set sortdesc = @_state", DB.NewDBParameter("@_state", bool.Parse(state)));
					tables = DB.ExecuteDataset("Select tableRelationShipSQL, db from tables order by tableid");
					HttpContext.Current.Session["tables"] = tables;
					break;
			}
		}

		/// <summary>
		/// Postback handler that sets spanmaster to the posted unique id on every assetpages row of
		/// the given asset type. It answers with the pair [assetTypeID, uniqueID].
		/// </summary>
		private static void AssetEditDetailPage()
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;
			JsReturnObject returnValue = new JsReturnObject();
			string sql;
			try
			{
				string uniqueID = context.Request["_uniqueid"];
				string assetTypeID = context.Request["_assetTypeID"];
				sql = "update assetpages set spanmaster=@_id where assettypeid=@_value";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id",  uniqueID), DB.NewDBParameter("@_value",  assetTypeID));

				returnValue.AddedRows.Add(new string[] { assetTypeID, uniqueID });

			}
			catch (SqlException e)
			{
				returnValue.Error = true;
                // The listed SqlException numbers get the "already exists" text, and any other SQL
                // error reports its ErrorCode and message. The SqlCeException branch below does
                // the same for SQL Server Compact using NativeError.
                if (e.Number == 2627 || e.Number == 2601)
                {
                    returnValue.Emsg = "This detail page already exists.";
                }
                else
                {
                    returnValue.Emsg = e.ErrorCode + " " + e.Message;
                }
			}
			catch (SqlCeException e)
			{
				returnValue.Error = true;
                if (e.NativeError == 25016)
                {
                    returnValue.Emsg = "This detail page already exists.";
                }
                else
                {
                    returnValue.Emsg = e.ErrorCode + " " + e.Message;
                }
			}
			catch (Exception e)
			{
				returnValue.Error = true;
				returnValue.Emsg = e.Message;
                // Only failures outside the two SQL exception types echo _rowid back in AddedRows.
                returnValue.AddedRows.Add(new string[] { context.Request["_rowid"] });
			}
			pg.Response.Write(returnValue.GetJson());

		}

		/// <summary>
		/// Inserts one custom descriptor row and returns its cells as HTML, in this order: image,
		/// show-as text, field name, icon picker, sort order, and three disabled checkboxes for
		/// tab, details and summary.
		/// </summary>
		private static void AssetCustomDescriptorLabelsPage()
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;
			JsReturnObject returnValue = new JsReturnObject();
			string sql;
			
			try
			{
				string icon = context.Request["_icon"];
				// Only _fieldName is read from the posted form alone. The other values go through
				// Request's indexer, which can also take them from the query string, cookies or
				// server variables.
				string fieldName = context.Request.Form["_fieldName"];
				string showAs = context.Request["_showAs"];
				// A missing or non-numeric _sortorder throws here, before any insert, and ends in
				// the general catch.
				int sortOrder = Int32.Parse(context.Request["_sortorder"]);
				// HTML checkboxes post "on" when ticked and nothing when not, so each flag becomes
				// 1 or 0.
				int tab = context.Request["tab"] == "on" ? 1 : 0;
				int summary = context.Request["summary"] == "on" ? 1 : 0;
				int details = context.Request["details"] == "on" ? 1 : 0;

				sql = "INSERT INTO assettypecustomfields (Icon, FieldName, ShowAs, SortOrder, Tab, Details, Summary) VALUES (@_id, @_value, @_text, @_number, @_tab, @_details, @_summary)";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id",  icon), DB.NewDBParameter("@_value",  fieldName), DB.NewDBParameter("@_text",  showAs),
					DB.NewDBParameter("@_number", sortOrder), DB.NewDBParameter("@_tab", tab), DB.NewDBParameter("@_details", details), DB.NewDBParameter("@_summary", summary));

				// Re-reads the visible page labels and visible custom connectors into Session
				// after the insert; AssetPagesAdd refreshes the same two keys.
				DataTable assetPages = DB.ExecuteDataset("select assetpages.label from assetpages where Visible=1");
				HttpContext.Current.Session["assetPagesTabs"] = assetPages;

				DataTable customconnectors = DB.ExecuteDataset("select * from customconnectors where visible=1");
				HttpContext.Current.Session["customconnectors"] = customconnectors;

				// Builds a select listing every file in the assettypes image folder except
				// Thumbs.db, with the posted icon preselected. File names are HTML-encoded in the
				// markup but compared unencoded with icon.
				string iconList = "<select class=\"iconlist\">";
				DirectoryInfo iconFolder = new DirectoryInfo(context.Server.MapPath("~/WS/Img/assettypes/"));
				FileInfo[] files = iconFolder.GetFiles();
				foreach (FileInfo file in files)
				{
					if (file.Name != "Thumbs.db")
					{
						iconList = iconList + "<option value=\"" + context.Server.HtmlEncode(file.Name) + "\"";
						if (icon == file.Name)
							iconList += " selected=\"selected\"";
						iconList = iconList + ">" + context.Server.HtmlEncode(file.Name) + "</option>";
					}
				}
				iconList += "</select>";

                // Request strings are HTML-encoded before being embedded in markup; sortOrder is
                // already an int.
                returnValue.AddedRows.Add(new string[] {
					"<img src=\"" + General.PathPrefix() + "WS/Img/assettypes/" + context.Server.HtmlEncode(icon) + "\" />",
					context.Server.HtmlEncode(showAs),
					context.Server.HtmlEncode(fieldName),
					iconList,
					sortOrder.ToString(),
					"<input type=\"checkbox\" disabled=\"disabled\" " + CheckedAttribute(tab) + " name=\"tab\" />",
					"<input type=\"checkbox\" disabled=\"disabled\" " + CheckedAttribute(details) + " name=\"details\" />",
					"<input type=\"checkbox\" disabled=\"disabled\" " + CheckedAttribute(summary) + " name=\"summary\" />" });

			}
			catch (SqlException e)
			{
				returnValue.Error = true;
                                if (e.Number == 2627 || e.Number == 2601)
                                {
                                    returnValue.Emsg = "A descriptor with this name already exists.";
                                }
                                else
                                {
                                    returnValue.Emsg = e.ErrorCode + " " + e.Message;
                                }
			}
			catch (SqlCeException e)
			{
				returnValue.Error = true;
              if (e.NativeError == 25016)
              {
                  returnValue.Emsg = "A descriptor with this name already exists.";
              }
              else
              {
                  returnValue.Emsg = e.ErrorCode + " " + e.Message;
              }
			}
			catch (Exception e)
			{
				returnValue.Error = true;
				returnValue.Emsg = e.Message;
                returnValue.AddedRows.Add(new string[] { context.Request["_rowid"] });
			}
			pg.Response.Write(returnValue.GetJson());

		}

		/// <summary>
		/// Sets the language value for rows whose token equals either of two ids: uniqueid falling
		/// back to _rowid, or uniqueid falling back to rowid. translation falls back to rowid.
		/// Success and SQL errors echo rowid; other errors echo _rowid.
		/// </summary>
		private static void AssetDetailsPagesRenameTranslate()
		{
			string sql;
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;
			JsReturnObject returnValue = new JsReturnObject();
			try
			{
                string uniqueID = context.Request["uniqueid"] ?? context.Request["_rowid"];
				string token = context.Request["uniqueid"] ?? context.Request["rowid"];
                string translation = context.Request["translation"] ?? context.Request["rowid"];
                sql = "update languages set value = @_text where token = @_id or token = @_value";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", uniqueID), DB.NewDBParameter("@_value", token), DB.NewDBParameter("@_text", translation));

                returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
			}
			catch (SqlException e)
			{
				returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
				returnValue.Error = true;
				if (e.Number == 2627 || e.Number == 2601)
				{
					returnValue.Emsg = "This detail page already exists.";
				}
				else
				{
					returnValue.Emsg = e.ErrorCode + " " + e.Message;
				}
			}
			catch (SqlCeException e)
			{
				returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
				returnValue.Error = true;
				if (e.NativeError == 25016)
				{
					returnValue.Emsg = "This detail page already exists.";
				}
				else
				{
					returnValue.Emsg = e.ErrorCode + " " + e.Message;
				}
			}
			catch (Exception e)
			{
				returnValue.Error = true;
				returnValue.Emsg = e.Message;
				returnValue.AddedRows.Add(new string[] { context.Request["_rowid"] });
			}
			pg.Response.Write(returnValue.GetJson());
		}

		/// <summary>
		/// Deletes assetpages rows by uniqueid. On success nothing is written, so the caller gets
		/// an empty response. A failure returns 500 with the exception message.
		/// </summary>
		private static void AssetDetailsPagesDelete()
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;
            string sql;
			string id = context.Request["uniqueid"];
			try
			{
				sql = "delete from assetpages where uniqueid =@_id";
				DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", id));
			}
			catch (Exception err)
			{
				pg.Response.StatusCode = 500;
				pg.Response.Write(err.Message);
			}			
		}

		/// <summary>
		/// Stores the posted category in the derived column of one assetpages row chosen by id. The
		/// response works as in AssetDetailsPagesDelete: an empty body on success, 500 with the
		/// message on failure.
		/// </summary>
		private static void AssetPagesEditCategory()
		{
			string sql;
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

            string id = context.Request["id"];
			string category = context.Request["category"];
			try
			{
                sql = "update assetpages set derived=@_value where assetpages.id =@_id";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", id), DB.NewDBParameter("@_value", category));
			}
			catch (Exception err)
			{
				pg.Response.StatusCode = 500;
				pg.Response.Write(err.Message);
			}
		}

        /// <summary>
        /// Relabels the assetpages rows that match asset type, span master and table id. It then
        /// caches every id and label pair in Session["tabCategory"] and replies with a
        /// JsReturnObject.
        /// </summary>
        private static void AssetPagesLoadCategory()
        {
            string sql;
            Page pg = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            JsReturnObject returnValue = new JsReturnObject();

            try
            {
                string label = context.Request["label"] ?? context.Request["_rowid"];
                string tab = context.Request["assettypeid"] ?? context.Request["_rowid"];
                string spanMaster = context.Request["spanmaster"] ?? context.Request["rowid"];
                string tableId = context.Request["assettypeid"] ?? context.Request["rowid"];

                sql = "update assetpages set label = @_id where assettypeid = @_value and spanmaster = @_text and tableid = @_number";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", label), DB.NewDBParameter("@_value", tab), DB.NewDBParameter("@_text", spanMaster), DB.NewDBParameter("@_number", tableId));
                returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });

                DataTable category = DB.ExecuteDataset("select id, label from assetpages");
                HttpContext.Current.Session["tabCategory"] = category;
            }
            catch (Exception err)
            {
                returnValue.Error = true;
                returnValue.Emsg = err.Message;
                returnValue.AddedRows.Add(new string[] { context.Request["_rowid"] });
            }
            pg.Response.Write(returnValue.GetJson());
        }

		/// <summary>
		/// Changes one flag column on an assetpages row. The first parameter present among visible,
		/// tab and summary picks both the column and the value; for example, visible=0&amp;tab=1
		/// sets visible to 0.
		/// </summary>
		private static void AssetPagesOpen()
		{
			string sql = string.Empty;
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

            string id = context.Request["id"];
			if (context.Request["visible"] != null)
				sql = "update assetpages set visible = @_value where assetpages.id =@_id";
			else if (context.Request["tab"] != null)
				sql = "update assetpages set tab = @_value where assetpages.id =@_id";
			else if (context.Request["summary"] != null)
				sql = "update assetpages set summary = @_value where assetpages.id =@_id";
			try
			{
				// When none of the three parameters is present, Int32.Parse(null) throws before
				// the empty SQL string is used, so the response is a 500.
				int value = Int32.Parse(context.Request["visible"] ?? context.Request["tab"] ?? context.Request["summary"]);
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", id), DB.NewDBParameter("@_value", value));
			}
			catch (Exception err)
			{
				pg.Response.StatusCode = 500;
				pg.Response.Write(err.Message);
			}
		}

		/// <summary>
		/// Deletes one assetpages row by id. The response has no body on success and is a 500 with
		/// the message on failure.
		/// </summary>
		private static void AssetPagesDelete()
		{
			string sql;
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;

			string deleteRow = context.Request["id"];
			try
			{
                sql = "delete from assetpages where assetpages.id =@_id";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", deleteRow));
			}
			catch (Exception err)
			{
				pg.Response.StatusCode = 500;
				pg.Response.Write(err.Message);
			}
		}

		/// <summary>
		/// Inserts a new asset page. assetTypeID and uniqueid both come from the id parameter when
		/// it is present; only their fallbacks differ, _rowid for assetTypeID and rowid for
		/// uniqueid.
		/// </summary>
		private static void AssetPagesAdd()
		{
			Page pg = (Page)HttpContext.Current.Handler;
			HttpContext context = HttpContext.Current;
			JsReturnObject returnValue = new JsReturnObject();
			string sql;
			try
			{
                string uniqueID = context.Request["id"] ?? context.Request["rowid"];

				string assetTypeID = context.Request["id"] ?? context.Request["_rowid"];

				string label = context.Request["_label"] ?? context.Request["rowid"];

				// A missing or non-numeric table id throws here and is reported through the
				// general catch, which echoes _rowid.
				int tableID = Int32.Parse(context.Request["_tableid"] ?? context.Request["rowid"]);

				sql = "INSERT INTO assetpages (assetTypeID, uniqueid, Label, TableID) VALUES (@_id, @_value, @_text, @_number)";
                DB.ExecuteNonQuery(sql, DB.NewDBParameter("@_id", assetTypeID),
                    DB.NewDBParameter("@_value", uniqueID),
                    DB.NewDBParameter("@_text", label),
                    DB.NewDBParameter("@_number", tableID));

				DataTable assetPages = DB.ExecuteDataset("select assetpages.label from assetpages where Visible=1");
				HttpContext.Current.Session["assetPagesTabs"] = assetPages;

				DataTable customconnectors = DB.ExecuteDataset("select * from customconnectors where visible=1");
				HttpContext.Current.Session["customconnectors"] = customconnectors;

				// rowid is echoed on success and on SQL errors; other failures echo _rowid
				// instead.
				returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
			}
			catch (SqlException e)
			{
				returnValue.Error = true;
				returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
                if (e.Number == 2627 || e.Number == 2601)
                {
                    returnValue.Emsg = "A page with this name already exists.";
                }
                else
                {
                    returnValue.Emsg = e.ErrorCode + " " + e.Message;
                }
			}
			catch (SqlCeException e)
			{
				returnValue.Error = true;
				returnValue.AddedRows.Add(new string[] { context.Request["rowid"] });
                if (e.NativeError == 25016)
                {
                    returnValue.Emsg = "A page with this name already exists.";
                }
                else
                {
                    returnValue.Emsg = e.ErrorCode + " " + e.Message;
                }
			}
			catch (Exception e)
			{
				returnValue.Error = true;
				returnValue.Emsg = e.Message;
                returnValue.AddedRows.Add(new string[] { context.Request["_rowid"] });
			}
			pg.Response.Write(returnValue.GetJson());
		}

		/// <summary>
		/// Returns the checked attribute text for 1 and an empty string for any other value, such
		/// as 0.
		/// </summary>
		private static string CheckedAttribute(int value)
		{
			if (value == 1)
				return "checked=\"checked\"";
			return string.Empty;
		}
	}
}
