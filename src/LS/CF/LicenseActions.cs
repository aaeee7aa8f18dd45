/*
 * Routes the current request's "action" parameter to one of many private handlers that read their
 * inputs from HttpContext.Current.Request and write through DB with parameterized statements. Load
 * first sets the currency symbol and a date-position string. When "lid" is present it runs a grid
 * loader that fills the ref DataTables, and then it runs one handler from the first-request switch
 * or one from the postback switch, so a single request can run two handlers. Handlers report back
 * by writing to the response: some send a JsReturnObject as JSON, others set status 500 with the
 * exception message. Uploaded files live under Uploads\License_Uploads as "<guid>.<name>", and
 * their SoftwareLicenceFiles or ExcludedFiles rows are flagged Deleted rather than removed.
 */
using LS.WS.Exclude;
using System;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.CF
{
	/// <summary>
	/// Holds no fields. Every method takes its state from HttpContext.Current, so each call has to
	/// run on an ASP.NET request thread whose handler is a Page.
	/// </summary>
	public static class LicenseActions
	{
		#region Load
		/// <summary>
		/// Sets the page up for any action need
		/// If none is set, the page is cleared for whatever
		/// ref is used
		/// </summary>
		/// <param name="currentsymbol"></param>
		/// <param name="dateformat4jquery"></param>
		/// <param name="licensetypes"></param>
		/// <param name="dtresults"></param>
		public static void Load(ref string currentsymbol, ref string dateformat4jquery, ref DataTable licensetypes, ref DataTable dtresults)
		{
			// The cast throws InvalidCastException if the handler is not a Page. Load needs the
			// Page for IsPostBack, which picks the switch that runs below.
			var page = (Page)HttpContext.Current.Handler;
			// The same context object is used for the server encoder, the request parameters and
			// the response for the rest of Load.
			var context = HttpContext.Current;

			//===CurrentCurrency 
			currentsymbol = context.Server.HtmlEncode(System.Globalization.CultureInfo.CurrentCulture.NumberFormat.CurrencySymbol);
			
			//===Date Formats
			switch (User.Current().DateFormat)
			{
				// The value names the position of year, month and day once the client splits a
				// date at its separator. "yyyy/MM/dd" and "yyyy-MM-dd" share one mapping because
				// only the order of the parts matters, not the separator.
				case "yyyy/MM/dd":
				case "yyyy-MM-dd":
					dateformat4jquery = "year-0,month-1,day-2";
					break;
				// With "MM/dd/yyyy" the month is part 0, the day is part 1 and the year is part 2.
				case "MM/dd/yyyy":
					dateformat4jquery = "month-0,day-1,year-2";
					break;
				case "dd/MM/yyyy":
					dateformat4jquery = "day-0,month-1,year-2";
					break;
				// A format other than these four throws before any action runs, so the whole
				// request fails and not just the date picker.
				default:
					throw new Exception(User.Current().DateFormat + " not a valid date format");
			}

			// The loaders run whenever "lid" is non-empty, on first requests and on postbacks
			// alike. They fill dtresults (and licensetypes for multiadd) so the page can bind its
			// grid before an action handler runs.
			if (!string.IsNullOrEmpty(context.Request["lid"]))
			{
				// A missing "action" becomes an empty string, which matches no case. ToLower makes
				// the match case-insensitive, so "MultiAdd" behaves like "multiadd".
				switch ((context.Request["action"] ?? string.Empty).ToLower())
				{
					// On a postback, "multiadd" also reaches addsoftware in the last switch. So a
					// postback with lid loads both tables first and then saves the edit dialog.
					case "multiadd":
						loaddevices(ref dtresults, ref licensetypes);
						break;
					case "excludelicensetypes":
						excludelicensetypes(ref dtresults);
						break;
					case "excludeconfigs":
						excludeconfigs(ref dtresults);
						break;
					case "excludedevices":
						excludedevices(ref dtresults);
						break;
					case "excludesoftware":
						excludesoftware(ref dtresults);
						break;
					case "excludehotfixes":
						excludehotfixes(ref dtresults);
						break;
					// "adddevices" and "addcms" run the same license-and-devices query as
					// "multiadd" but leave licensetypes as the caller passed it.
					case "adddevices":
						loaddevices(ref dtresults);
						break;
					case "addcms":
						addcms(ref dtresults);
						break;
					default:
						break;
				}
			}

			// On the first request the ajax handlers below run, and the return then skips the
			// postback switch. A given action string therefore runs one handler on a GET and a
			// different one, or none, on a POST.
			if (!page.IsPostBack)
			{
				switch ((context.Request["action"] ?? string.Empty).ToLower())
				{
					case "addsoftwareversion":
						addsoftwareversion();
						break;
					case "deleteuser":
						deleteuser();
						break;
					case "multiaddcm":
						multiaddcm();
						break;
					case "deletecm":
						deletecm();
						break;
					case "multiadduser":
						multiadd();
						break;
					case "deletelicense":
						deletelicense();
						break;
					case "edit":
						edit();
						break;
					case "deleteexcludedfile":
						deleteexcludedfile();
						break;
					case "downloadexcludedfile":
						downloadexcludedfile();
						break;
					case "renameexcludedfile":
						renameexcludedfile();
						break;
					case "deleteexclusion":
						deleteexclusion();
						break;
					case "excludesave":
						excludesave();
						break;
					case "multiaddsoftware":
						multiaddsoftware();
						break;
					case "deletesoftware":
						deletesoftware();
						break;
					case "multiaddconfig":
						multiaddconfig();
						break;
					case "multiadddevice":
						deletedevice();
						break;
					case "renamefile":
						renamefile();
						break;
					case "deletefile":
						deletefile();
						break;
					case "downloadfile":
						downloadfile();
						break;
				}
				// Without this return, an action name present in both switches would run two
				// handlers on a first request.
				return;
			}

			// These handlers only run on a postback, which is how form posts such as the file
			// upload and the bulk exclusion saves arrive.
			switch ((context.Request["action"] ?? string.Empty).ToLower())
			{
				case "multiadd":
					addsoftware();
					break;
				case "adddevice":
					adddevice();
					break;
				case "excj":
					excj();
					break;
				case "addfilesave":
					addfilesave();
					break;
				case "exj":
					exj();
					break;
				// On a postback with lid, "excludesoftware" first loads LicenseSoftware rows
				// through the lid switch and then saves the license header here through
				// savesoftware.
				case "excludesoftware":
					savesoftware();
					break;
				default:
					break;
			}

		}
		#endregion
		/// <summary>
		/// Used for cross license type modification actions
		/// such as move devices between license types, port devices of one license type to another, etc
		/// </summary>
		/// <param name="dtresults"></param>
		/// <param name="licensetypes"></param>
		private static void loaddevices(ref DataTable dtresults, ref DataTable licensetypes)
		{
			// The same context is used both to read "lid" and to report a failure.
			var context = HttpContext.Current;

			try
			{
				// This only returns on an empty string. Load has already rejected null, and a
				// non-numeric value makes int.Parse throw, which the catch turns into a 500
				// response.
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				// The left join returns one row per LicenseDevices row, each carrying the
				// license's Quantity, QuantityPO, Cost and Notes. If the license has no devices,
				// it returns a single row whose ld columns are null. sl.Id is aliased to SLID
				// because ld.* already brings its own Id column.
				dtresults = DB.ExecuteDataset("select ld.*, sl.Quantity, sl.QuantityPO, sl.Cost, sl.Notes, sl.Id as SLID from SoftwareLicenses sl left join LicenseDevices ld on sl.Id = ld.LicenseId where sl.Id=@id",
				DB.NewDBParameter("@id", lid));

				// Lists the licenses whose DeviceLicense is 0. addsoftware writes that flag as 0
				// unless "exl" is "true", so this is the set of licenses saved without that flag.
				licensetypes = DB.ExecuteDataset("select * from SoftwareLicenses where DeviceLicense=0");

			}
			catch (Exception ex)
			{
				// On failure, dtresults and licensetypes keep whatever the caller passed in. The
				// page can still render after the status code and message have been written.
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// The same query as the two-table overload, without loading licensetypes. It is used for
		/// "adddevices".
		/// </summary>
		private static void loaddevices(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			try
			{
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				dtresults = DB.ExecuteDataset("select ld.*, sl.Quantity, sl.QuantityPO, sl.Cost, sl.Notes, sl.Id as SLID from SoftwareLicenses sl left join LicenseDevices ld on sl.Id = ld.LicenseId where sl.Id=@id",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// This body is identical to the single-table loaddevices overload and is used for the
		/// "addcms" action.
		/// </summary>
		private static void addcms(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			try
			{
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				dtresults = DB.ExecuteDataset("select ld.*, sl.Quantity, sl.QuantityPO, sl.Cost, sl.Notes, sl.Id as SLID from SoftwareLicenses sl left join LicenseDevices ld on sl.Id = ld.LicenseId where sl.Id=@id",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// Returns the license row only if it is not soft-deleted. A license removed through
		/// deletelicense gives an empty table, not an error.
		/// </summary>
		private static void excludelicensetypes(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			try
			{
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				dtresults = DB.ExecuteDataset("select * from SoftwareLicenses where Id=@id and [Deleted]=0",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// Returns the exclusion rows (exclude=1) written by excludesave, exj, excj and adddevice
		/// with type "exclusion", leaving out rows flagged by deleteexclusion or deletelicense.
		/// </summary>
		private static void excludeconfigs(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			try
			{
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				dtresults = DB.ExecuteDataset("select * from LicenseDevices where LicenseId=@id and exclude=1 and [Deleted]=0",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// The complement of excludeconfigs: non-deleted LicenseDevices rows of this license whose
		/// exclude is 0.
		/// </summary>
		private static void excludedevices(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			try
			{
				if (context.Request["lid"] == string.Empty) return;
				var lid = int.Parse(context.Request["lid"]);
				dtresults = DB.ExecuteDataset("select * from LicenseDevices where LicenseId=@id and exclude=0 and [Deleted]=0",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// This loader and excludehotfixes have no try block, so a non-numeric lid or a database
		/// error propagates out of Load instead of becoming a 500 body. No Deleted filter is
		/// applied, matching deletesoftware, which removes LicenseSoftware rows outright.
		/// </summary>
		private static void excludesoftware(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			if (context.Request["lid"] == string.Empty) return;
			var lid = int.Parse(context.Request["lid"]);
			dtresults = DB.ExecuteDataset("select * from LicenseSoftware where LicenseId=@id",
			DB.NewDBParameter("@id", lid));
		}
		/// <summary>
		/// Reads the file records that addfilesave stores when "type" is "exclusion", leaving out
		/// those soft-deleted by deleteexcludedfile.
		/// </summary>
		private static void excludehotfixes(ref DataTable dtresults)
		{
			var context = HttpContext.Current;
			if (context.Request["lid"] == string.Empty) return;
			var lid = int.Parse(context.Request["lid"]);
			dtresults = DB.ExecuteDataset("select * from ExcludedFiles where LicenseId=@id and [Deleted]=0",
			DB.NewDBParameter("@id", lid));
		}
		#region ajax operation type
		
		#region Delete
		/// <summary>
		/// removes the actual files
		/// </summary>
		private static void deletefile()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// "fid" is passed to the query as a raw string. A missing row makes Rows[0] throw,
				// which ends in the 500 branch.
				var intLicenseId = context.Request["fid"];
				var licenses = DB.ExecuteDataset("SELECT * FROM [dbo].[SoftwareLicenceFiles] where Id=@id",
					DB.NewDBParameter("@id", intLicenseId));
				// The disk name is rebuilt as RealFileName + "." + FileName, the same shape
				// addfilesave saves with. For example, a GUID g and the name "a.pdf" give
				// "License_Uploads\g.a.pdf".
				var savefilepath = context.Server.MapPath("~/Uploads") + @"\License_Uploads\";
				var fullfilename = licenses.Rows[0]["RealFileName"].ToString() + "." +
								   licenses.Rows[0]["FileName"].ToString();
				//remove record
				DB.ExecuteNonQuery("update [dbo].[SoftwareLicenceFiles] set [Deleted]=1 where Id=@id",
					DB.NewDBParameter("@id", intLicenseId));

				// The record is flagged before the disk delete, so if File.Delete throws, the row
				// stays marked deleted while the file remains on disk. File.Delete does not throw
				// when the file is already gone.
				File.Delete(savefilepath + fullfilename);
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);

			}
		}
		/// <summary>
		/// removes an excluded file and its record
		/// </summary>
		private static void deleteexcludedfile()
		{
			// Mirrors deletefile for the ExcludedFiles table, using the same folder and naming
			// scheme.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				var intFileId = context.Request["fid"];
				var files = DB.ExecuteDataset("SELECT * FROM [dbo].[ExcludedFiles] where Id=@id",
					DB.NewDBParameter("@id", intFileId));
				var savefilepath = context.Server.MapPath("~/Uploads") + @"\License_Uploads\";
				// The file name is built from the ExcludedFiles row exactly as deletefile builds
				// it from SoftwareLicenceFiles.
				var fullfilename = files.Rows[0]["RealFileName"].ToString() + "." +
								   files.Rows[0]["FileName"].ToString();
				//remove record
				DB.ExecuteNonQuery("update [dbo].[ExcludedFiles] set [Deleted]=1 where Id=@id",
					DB.NewDBParameter("@id", intFileId));

				// As in deletefile, the row is flagged before the file is removed.
				File.Delete(savefilepath + fullfilename);
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// Delete a license
		/// </summary>
		private static void deletelicense()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// The license id comes from "licenseid", not "lid". A non-numeric value throws
				// before any update runs.
				int lid = int.Parse(context.Request["licenseid"]);
				// Four separate soft-delete calls follow. If a later one throws, the earlier flags
				// have already been written by the time the 500 response is sent. Uploaded files
				// stay on disk; only their rows are flagged.
				DB.ExecuteNonQuery("update SoftwareLicenses set deleted=1 where id=@id", DB.NewDBParameter("@id", lid));
				DB.ExecuteNonQuery("update SoftwareLicenceFiles set deleted=1 where licenseid=@id", DB.NewDBParameter("@id", lid));
				DB.ExecuteNonQuery("update LicenseDevices set deleted=1 where licenseid=@id", DB.NewDBParameter("@id", lid));
				DB.ExecuteNonQuery("update LicenseUsers set deleted=1 where licenseid=@id",
				DB.NewDBParameter("@id", lid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// delete a single user of a license
		/// </summary>
		private static void deleteuser()
		{
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// The "uid" parameter is the LicenseUsers row id, not a license id.
				int userid = int.Parse(context.Request["uid"]);
				// This is a hard delete, unlike the Deleted flag that deletelicense sets on the
				// same table.
				DB.ExecuteNonQuery("delete from LicenseUsers where id=@id", DB.NewDBParameter("@id", userid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// delete a single contract/maintenance entry
		/// </summary>
		private static void deletecm()
		{
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// "cid" is a LicenseDevices row id. Contract/maintenance entries share that table
				// with devices (see multiaddcm).
				int cmid = int.Parse(context.Request["cid"]);
				// This is a hard delete, so excludeconfigs and excludedevices stop returning the
				// row at once.
				DB.ExecuteNonQuery("delete from LicenseDevices where id=@id", DB.NewDBParameter("@id", cmid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// delete a single software entry of a license
		/// </summary>
		private static void deletesoftware()
		{
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// "sid" here is a LicenseSoftware row id, whereas multiaddsoftware reads "sid" as
				// a license id.
				int softwareid = int.Parse(context.Request["sid"]);
				DB.ExecuteNonQuery("delete from LicenseSoftware where id=@id", DB.NewDBParameter("@id", softwareid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// delete a single exclusion
		/// </summary>
		private static void deleteexclusion()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// The "licenseid" parameter carries the LicenseDevices row id here, not a license
				// id.
				int exclusionid = int.Parse(context.Request["licenseid"]);
				// The exclude=1 condition means an id that points to an ordinary device row
				// matches nothing, and that row is left unchanged.
				DB.ExecuteNonQuery("update LicenseDevices set deleted=1 where id=@id and exclude=1", DB.NewDBParameter("@id", exclusionid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		#endregion
		#region File Attachments
		/// <summary>
		/// Actual download of license file
		/// </summary>
		private static void downloadfile()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// "lid" is used as the file record id in this method, not as a license id.
				var intFileId = context.Request["lid"];
				var licenses = DB.ExecuteDataset("SELECT * FROM [dbo].[SoftwareLicenceFiles] where Id=@id",
					DB.NewDBParameter("@id", intFileId));


				var savefilepath = context.Server.MapPath("~/Uploads") + @"\License_Uploads\";

				// The path on disk uses the GUID-prefixed name, while the download header below
				// offers only the stored FileName to the browser.
				var fullfilepath = savefilepath + licenses.Rows[0]["RealFileName"].ToString() + "." +
								   licenses.Rows[0]["FileName"].ToString();
				// The filename value is inserted into the header as stored.
				context.Response.AddHeader("Content-Disposition", "attachment; filename=" + licenses.Rows[0]["FileName"].ToString());
				// The octet-stream type makes the browser treat every file as a download whatever
				// its extension.
				context.Response.ContentType = "application/octet-stream";

				// WriteFile streams the file from disk into the response.
				context.Response.WriteFile(fullfilepath);
			}
			catch (Exception)
			{
				// A missing row, a missing file or any other failure all give the same generic
				// message, so the exception text never reaches the client.
				context.Response.StatusCode = 500;
				context.Response.Write("The file could not be downloaded");
			}
		}
		/// <summary>
		/// Actual download of an excluded file
		/// </summary>
		private static void downloadexcludedfile()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// Mirrors downloadfile, but looks the id up in ExcludedFiles.
				var intFileId = context.Request["lid"];
				var files = DB.ExecuteDataset("SELECT * FROM [dbo].[ExcludedFiles] where Id=@id",
					DB.NewDBParameter("@id", intFileId));

				var savefilepath = context.Server.MapPath("~/Uploads") + @"\License_Uploads\";

				var fullfilepath = savefilepath + files.Rows[0]["RealFileName"].ToString() + "." +
								   files.Rows[0]["FileName"].ToString();
				// As in downloadfile, the browser is offered the stored FileName and not the
				// GUID-prefixed name on disk.
				context.Response.AddHeader("Content-Disposition", "attachment; filename=" + files.Rows[0]["FileName"].ToString());
				context.Response.ContentType = "application/octet-stream";

				// WriteFile streams the excluded file from disk into the response.
				context.Response.WriteFile(fullfilepath);
			}
			catch (Exception)
			{
				// Any failure gives the same generic message as in downloadfile.
				context.Response.StatusCode = 500;
				context.Response.Write("The file could not be downloaded");
			}
		}
		/// <summary>
		/// Sets the name of a license file
		/// </summary>
		private static void renamefile()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			// The JSON shape matches the other ajax handlers: on success AddedRows carries the new
			// value, and on failure it carries Error, Emsg and the client's "selectedrow".
			var returnobject = new JsReturnObject();

			try
			{
				var intFileId = context.Request["fid"];
				var selected = context.Request["selected"];
				// Only Pref changes, which is the display name taken from txt_filename at upload.
				// The stored FileName and the file on disk keep their names.
				DB.ExecuteNonQuery("update [dbo].[SoftwareLicenceFiles] set [Pref]=@n, [DateModified]=getdate() where Id=@id",
					DB.NewDBParameter("@n", selected),
					DB.NewDBParameter("@id", intFileId));
				returnobject.AddedRows.Add(new[] { selected });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				// Echoing "selectedrow" back lets the client find which of its rows failed.
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// Sets the name of an excluded file
		/// </summary>
		private static void renameexcludedfile()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				var intFileId = context.Request["fid"];
				var selected = context.Request["selected"];
				// This is the ExcludedFiles counterpart of renamefile. It also changes only Pref
				// and DateModified.
				DB.ExecuteNonQuery("update [dbo].[ExcludedFiles] set [Pref]=@name, [DateModified]=getdate() where Id=@id",
					DB.NewDBParameter("@id", intFileId),
					DB.NewDBParameter("@name", selected));
				returnobject.AddedRows.Add(new[] { selected });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				// On failure the client's "selectedrow" is echoed back, as in renamefile.
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		#endregion
		#region edit multiadds
		/// <summary>
		/// Add a single user profile/name to software entry for edit
		/// </summary>
		private static void multiadd()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// A non-numeric "licenseid" is reported through Error and Emsg in the JSON, not
				// through a status code.
				var intLicenseId = int.Parse(context.Request["licenseid"]);
				var strUserName = context.Request["selected"];
				// Adds one LicenseUsers row each time it is called, so posting the same name twice
				// stores it twice.
				DB.ExecuteNonQuery(@"insert into LicenseUsers(licenseid, name) values(@lid, @n)", 
				DB.NewDBParameter("@lid", intLicenseId),
				DB.NewDBParameter("@n", strUserName));
				// Returns the stored name so the client can add it as a row.
				returnobject.AddedRows.Add(new[] { strUserName});
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// Add a software name and version to a license
		/// </summary>
		private static void addsoftwareversion()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// The license id is read from "uid" here.
				var intLicenseId = int.Parse(context.Request["uid"]);
				// Each field falls back to "selected" when its own parameter is absent. A request
				// with only selected=X stores X as both the name and the version.
				var version = context.Request["SoftwareVersion"] ?? context.Request["selected"];
				var name = context.Request["SoftwareName"] ?? context.Request["selected"];
				DB.ExecuteNonQuery(@"insert into LicenseSoftware(licenseid, softwarename, softwareversion) values(@lid, @name, @version)",
					DB.NewDBParameter("@lid", intLicenseId),
					DB.NewDBParameter("@name", name),
					DB.NewDBParameter("@version", version));
				// Returns "selected" even when SoftwareName and SoftwareVersion were supplied, so
				// the row the client receives may differ from what was stored.
				returnobject.AddedRows.Add(new[] { context.Request["selected"] });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// delete a single device for license/edit
		/// </summary>
		private static void deletedevice()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// A non-numeric "did" reaches the catch and produces a 500 with the message.
				var deviceid = int.Parse(context.Request["did"]);
				// This is a hard delete of the LicenseDevices row.
				DB.ExecuteNonQuery("delete from LicenseDevices where id=@id", 
				DB.NewDBParameter("@id", deviceid));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// Add a single configuration profile for license/edit
		/// </summary>
		private static void multiaddconfig()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// The license id is read from "did".
				var intLicenseId = int.Parse(context.Request["did"]);
				// Every field falls back to "selected". For example, a request with only
				// selected="5" stores "5" as the name, device and type, cost 5.0 and quantity 5,
				// with a PO date only if "5" parses in the user's date format.
				var name = context.Request["n"] ?? context.Request["selected"];
				var device = context.Request["d"] ?? context.Request["selected"];
				var type = context.Request["t"] ?? context.Request["selected"];
				// double.Parse and int.Parse use the current culture. A non-numeric value throws
				// before the insert and returns Error=true.
				var cost = double.Parse(context.Request["c"] ?? context.Request["selected"]);
				var quantity = int.Parse(context.Request["q"] ?? context.Request["selected"]);
				var po = context.Request["p"] ?? context.Request["selected"];

				// The PONumber column receives a DateTime or DBNull through ParseDate, not the raw
				// "p" text.
				DB.ExecuteNonQuery(
					@"insert into LicenseDevices(licenseid, name, device, type, quantity, cost, PONumber) values(@lid, @name, @device, @type, @quantity, @cost, @po)",
					DB.NewDBParameter("@lid", intLicenseId),
					DB.NewDBParameter("@name", name),
					DB.NewDBParameter("@device", device),
					DB.NewDBParameter("@type", type),
					DB.NewDBParameter("@cost", cost),
					DB.NewDBParameter("@quantity", quantity),
					DB.NewDBParameter("@po", ParseDate(po)));
				returnobject.AddedRows.Add(new[] { context.Request["selected"] });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// add software profile
		/// </summary>
		private static void multiaddsoftware()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// "selected" is the software id and "sid" is the license id. This is the reverse
				// of deletesoftware, where "sid" names the LicenseSoftware row.
				var selected = context.Request["selected"];
				var intLicenseId = int.Parse(context.Request["sid"]);
				// Each call inserts a new row, with no check for an existing pair.
				DB.ExecuteNonQuery(@"insert into LicenseSoftware(licenseid, softwareid) values(@lid, @pid)",
					DB.NewDBParameter("@lid", intLicenseId),
					DB.NewDBParameter("@pid", selected));
				returnobject.AddedRows.Add(new[] { selected });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// add Contracts and Maintenance program
		/// </summary>
		private static void multiaddcm()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// This is the same insert as multiaddconfig, with the license id taken from "cid".
				// The parameter names differ, but each value goes to the same column as there.
				var licenseid = int.Parse(context.Request["cid"]);
				var name = context.Request["n"] ?? context.Request["selected"];
				var device = context.Request["d"] ?? context.Request["selected"];
				var type = context.Request["t"] ?? context.Request["selected"];
				var cost = double.Parse(context.Request["c"] ?? context.Request["selected"]);
				var quantity = int.Parse(context.Request["q"] ?? context.Request["selected"]);
				var po = context.Request["p"] ?? context.Request["selected"];

				// Cost goes to the cost column via @c and quantity to quantity via @q. The PO date
				// goes to PONumber through @d.
				DB.ExecuteNonQuery(
					@"insert into LicenseDevices(licenseid, name, device, type, quantity, cost, PONumber) values(@lid, @name, @device, @type, @q, @c, @d)",
					DB.NewDBParameter("@lid", licenseid),
					DB.NewDBParameter("@name", name),
					DB.NewDBParameter("@device", device),
					DB.NewDBParameter("@type", type),
					DB.NewDBParameter("@c", cost),
					DB.NewDBParameter("@q", quantity),
					DB.NewDBParameter("@d", ParseDate(po)));
      
				returnobject.AddedRows.Add(new[] { context.Request["selected"] });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		#endregion

		#region software grid
		/// <summary>
		/// Returns a page of the software list as grid json
		/// </summary>
		private static void edit()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			// These parses are outside any try, so a missing or non-numeric lid, page, rp or start
			// throws out of Load instead of returning JSON.
			var licenseId = int.Parse(context.Request["lid"]);
			var pageNumber = int.Parse(context.Request.Params["page"]);
			var rowCount = int.Parse(context.Request.Params["rp"]);
			var startRow = int.Parse(context.Request.Params["start"]);
			// Each search term is wrapped in % wildcards. An absent term becomes "%%", which
			// matches any non-null value.
			var searchName = "%" + context.Request.Params["searchname"] + "%";
			var searchPublisher = "%" + context.Request["searchpublisher"] + "%";
			var searchVersion = "%" + context.Request["searchversion"] + "%";
			// Totals are matched as text. "%1%" matches groups whose count is 1, 10 or 21.
			var searchTotal = "%" + context.Request["searchtotal"] + "%";
			var sortColumn = "SoftwareName";
			var sortOrder = context.Request["sortorder"];

			// sortname maps to a fixed set of column names, so only those names are ever put into
			// the ORDER BY text. Unknown values fall back to SoftwareName.
			switch (context.Request["sortname"])
			{
				case "name":
					sortColumn = "SoftwareName";
					break;
				case "publisher":
					sortColumn = "SoftwarePublisher";
					break;
				case "version":
					sortColumn = "SoftwareVersion";
					break;
				case "total":
					sortColumn = "Total";
					break;
				default:
					sortColumn = "SoftwareName";
					break;
			}

			var sb = new StringBuilder();
			sb.Clear();
			var query = string.Empty;
			query += "SoftwareName like @name and SoftwarePublisher like @publisher and SoftwareVersion like @version ";
			query += "group by SoftwareName, SoftwarePublisher, SoftwareVersion having cast(count(*) as nvarchar(20)) like @total";
			// A licenseId of -1 lists all inventory. Any other id hides software whose name is
			// already stored as a LicenseDevices name for that license.
			if (licenseId == -1)
			{
				query = "select SoftwareName, SoftwarePublisher, SoftwareVersion, count(*) as Total from SoftwareInventory where " + query;
			}
			else
			{
				query = "select SoftwareName, SoftwarePublisher, SoftwareVersion, count(*) as Total from SoftwareInventory where SoftwareName not in (select name from LicenseDevices where LicenseId=@lid and [Deleted]=0) and " + query;
			}
			// Anything other than exactly "desc" sorts ascending.
			query += sortOrder == "desc" ? " order by " + sortColumn + " desc" : " order by " + sortColumn + " asc";

			// @lid is always passed, even though the -1 query does not reference it.
			var software = DB.ExecuteDataset(query,
				DB.NewDBParameter("@lid", licenseId),
				DB.NewDBParameter("@name", searchName),
				DB.NewDBParameter("@publisher", searchPublisher),
				DB.NewDBParameter("@version", searchVersion),
				DB.NewDBParameter("@total", searchTotal));
			// total counts every matching group before paging. It is sent as both "total" and
			// "records".
			var total = software.Rows.Count;

			sb.Clear();
			var json = string.Empty;
			// Paging happens in memory after all groups have loaded. start is 1-based: start=21
			// with rp=20 yields groups 21 to 40, and start 0 skips nothing.
			foreach (DataRow row in software.AsEnumerable().Skip(startRow - 1).Take(rowCount))
			{
				sb.Append('{');
				// The row id is the name and version joined without a separator, so "App1" with
				// "2" and "App" with "12" produce the same id.
				sb.Append(string.Format("\"id\":{0},", JSONHelper.ToJSON(string.Concat(row["SoftwareName"], row["SoftwareVersion"]))));
				sb.Append(string.Format("\"name\":{0},", JSONHelper.ToJSON(row["SoftwareName"].ToString())));
				sb.Append(string.Format("\"publisher\":{0},", JSONHelper.ToJSON(row["SoftwarePublisher"].ToString())));
				sb.Append(string.Format("\"version\":{0},", JSONHelper.ToJSON(row["SoftwareVersion"].ToString())));
				sb.Append(string.Format("\"total\":{0}", JSONHelper.ToJSON(row["Total"].ToString())));
				sb.Append("}");
				sb.Append(",");
			}
			json = sb.ToString();
			// Every row adds a trailing comma, so the last character is dropped. An empty page
			// leaves an empty string.
			if (json.Length > 1)
			{
				json = json.Remove(json.Length - 1);
			}

			sb.Clear();
			sb.Append('{');
			sb.Append("\"page\":");
			sb.Append(pageNumber);
			sb.Append(',');
			sb.Append("\"total\":");
			sb.Append(total);
			sb.Append(',');
			sb.Append("\"records\":");
			sb.Append(total);
			sb.Append(',');
			sb.Append("\"rows\":[");
			sb.Append(json);
			sb.Append(']');
			sb.Append('}');
			json = sb.ToString();

			// Clearing drops any output written earlier in this request, such as a 500 message
			// from a lid loader.
			context.Response.Clear();
			context.Response.Write(json);
			// Response.End stops the request here, so the page never renders its HTML after the
			// JSON.
			context.Response.End();
		}
		#endregion
		
		#endregion

		/// <summary>
		/// Handles the file upload posted from the page. The file and textbox controls are found by
		/// their full unique names, and a missing control throws outside any try.
		/// </summary>
		private static void addfilesave()
		{
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			var error = "";


			var myFile = (FileUpload)page.FindControl("ctl00$cph_MainContent$file_lic");
			if (null != myFile.PostedFile)
			{
				if (myFile.PostedFile.ContentLength > 0)
				{
					// The original client file name. txt_newfilename can replace it below.
					var FileName = System.IO.Path.GetFileName(myFile.PostedFile.FileName);

					// The GUID prefix keeps two uploads with the same name from overwriting each
					// other on disk.
					var newName = Guid.NewGuid();
					var newFileName = newName.ToString();

					var intLicenseId = int.Parse(context.Request["lid"]);

					var txtfilenameobject = (TextBox)page.FindControl("ctl00$cph_MainContent$txt_filename");
					var incommingfilename = txtfilenameobject.Text;
					var fileLocation = "";
					//====Portal restrictions
					var allowedExtensions = new[] {
						".txt",".ini",".xml",".lic",".lpc" ,".pdf",
						".doc",".docx",".xls",".xlsx",".csv",".rtf",
						".odt",".ods",".ppt",".pptx",".jpg",".jpeg",
						".png",".gif",".bmp",".tif",".tiff",".zip",
						".rar",".7z",".msg",".eml"
					};
					// The extension is lowercased before the check, so ".PDF" passes. A file with
					// no extension gives an empty string, which is not in the list.
					var fileExtension = System.IO.Path.GetExtension(myFile.FileName).ToLower();
					//========rename filename if option is partial
					var txtfilenamenew = (TextBox)page.FindControl("ctl00$cph_MainContent$txt_newfilename");
					// A replacement name keeps the uploaded file's extension. For example,
					// "report.PDF" with the new name "q1" becomes "q1.pdf".
					if (txtfilenamenew.Text != string.Empty)
					{
						FileName = txtfilenamenew.Text + fileExtension;
					}
					var allowed = false;
					//=== restrictions check
					foreach (string t in allowedExtensions)
					{
						if (t == fileExtension)
						{
							allowed = true;
						}
					}
									
						
					// The folders are created before the extension check, so they can exist even
					// when the upload is then rejected.
					var uploadsFolder = context.Server.MapPath("~/Uploads") + @"\";
					if (!Directory.Exists(uploadsFolder))
					{
						Directory.CreateDirectory(uploadsFolder);
					}
					var licenseUploadsFolder = uploadsFolder + @"License_Uploads\";
					if (!Directory.Exists(licenseUploadsFolder))
					{
						Directory.CreateDirectory(licenseUploadsFolder);
					}
					// The file lands at "License_Uploads\<guid>.<FileName>", the shape deletefile
					// and downloadfile rebuild from RealFileName and FileName.
					fileLocation = licenseUploadsFolder + newFileName + ".";

					fileLocation = fileLocation + FileName;
					try
					{
						if (!allowed)
						{
							error = error + "The extension " + fileExtension +
									" is not permitted for security reasons(list of allowed extensions listed in upload confirm dialog)";
							throw new Exception(error);
						}
						// GetFullPath resolves ".." and separators. If FileName carries directory
						// parts, the file's folder differs from License_Uploads and the upload is
						// refused before SaveAs.
						var targetFolder = System.IO.Path.GetFullPath(licenseUploadsFolder).TrimEnd(System.IO.Path.DirectorySeparatorChar);
						var targetFolderOfFile = System.IO.Path.GetDirectoryName(System.IO.Path.GetFullPath(fileLocation));
						if (!string.Equals(targetFolder, targetFolderOfFile, StringComparison.OrdinalIgnoreCase))
						{
							error = error + "The file name " + FileName + " is not a valid file name";
							throw new Exception(error);
						}
						myFile.PostedFile.SaveAs(fileLocation);
						// Any "type" other than "exclusion", including none, records the file
						// against the license in SoftwareLicenceFiles.
						if (context.Request["type"] != "exclusion")
						{
							DB.ExecuteInsert(@"INSERT INTO [dbo].[SoftwareLicenceFiles]
													           ([LicenseId]
													           ,[FileName]
													           ,[RealFileName]
													           ,[DateUploaded]
                                                               ,[DateModified]
                                                               ,[Pref])
												     VALUES
													           (@licenseid
													           ,@filename
													           ,@realfilename
													           ,getdate()
                                                               ,getdate()
                                                               ,@pref)",
                                                            out var intnewid,
                                                                DB.NewDBParameter("@licenseid", intLicenseId),
																DB.NewDBParameter("@filename", FileName),
																DB.NewDBParameter("@realfilename", newFileName),
                                                                DB.NewDBParameter("@pref", incommingfilename)
                                                                );


							// The row holds display HTML with the GUID in its title, the GUID
							// itself and the Pref name from txt_filename.
							var fileinfo = new[] { "<span class=\"licensefile\" title=\"" + newFileName + "\">" + FileName + "</span>", newFileName, incommingfilename };
							returnobject.AddedRows.Add(fileinfo);
						}
						else //.exc upload
						{

                            DB.ExecuteInsert(@"INSERT INTO [dbo].[ExcludedFiles]
													           ([LicenseId]
													           ,[FileName]
													           ,[RealFileName]
													           ,[DateUploaded]
                                                                ,[DateModified]
                                                                ,[Pref])
												     VALUES
													           (@licenseid
													           ,@filename
													           ,@realfilename
													           ,getdate()
                                                               ,getdate()
                                                               ,@pref)",
																out var intexcludenewid,
                                             DB.NewDBParameter("@licenseid", intLicenseId),
                                             DB.NewDBParameter("@filename", FileName),
                                             DB.NewDBParameter("@realfilename", newFileName),
                                                                DB.NewDBParameter("@pref", incommingfilename)
											);

							var fileinfo = new[] { "<span class=\"excludedfile\" title=\"" + newFileName + "\">" + FileName + "</span>", newFileName, incommingfilename };
							returnobject.AddedRows.Add(fileinfo);
						}

						//file is uploaded
						context.Response.Clear();
						// The response is a script that calls responseresults3 on its parent
						// window, so it only works when the response loads inside a frame of the
						// page that defines that function.
						context.Response.Write(
							"<script language=javascript>parent.responseresults3(" + returnobject.GetJson() + ");</script>");


					}
					catch (Exception ex)
					{

						context.Response.Write(ex.Message);
						// The redirect sends the exception text and lid back to my_licenses.aspx
						// in the query string.
						context.Response.Redirect("my_licenses.aspx?error=" + ex.Message + "&lid=" + context.Request["lid"]);
					}
				}
				else
				{
					// A PostedFile with zero length is reported the same way as a missing one.
					error += "<br>Empty file received";

					context.Response.Redirect("my_licenses.aspx?error=" + error + "&lid=" + context.Request["lid"]);
				}
			}
			else
			{
				error += "<br>Empty file received";
				context.Response.Redirect("my_licenses.aspx?error=" + error + "&lid=" + context.Request["lid"]);

			}


		}
		#region exc saving
		/// <summary>
		/// Save an exclusion
		/// </summary>
		private static void excludesave()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				// "selected" is the excluded name, and the license comes from "licenseid".
				var selected = context.Request["selected"];
				var intLicenseId = int.Parse(context.Request["licenseid"]);

				// Writes an exclusion row with only licenseid, name and exclude=1, so
				// excludeconfigs lists it with no device, type or cost.
				DB.ExecuteNonQuery(@"insert into LicenseDevices(licenseid, name, exclude) values(@lid, @n, 1)",
					DB.NewDBParameter("@lid", intLicenseId),
					DB.NewDBParameter("@n", selected));

				returnobject.AddedRows.Add(new[] { selected });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		#endregion
		#region exc grid save
		/// <summary>
		/// bulk exclusion save
		/// </summary>
		private static void exj()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				var intLicenseId = int.Parse(context.Request["lid"]);
				var s = new System.Web.Script.Serialization.JavaScriptSerializer();
				// "pstr2" must be a JSON array of strings. Anything else throws and comes back
				// with Error=true.
				var output = (Array)s.Deserialize(context.Request["pstr2"], typeof(string[]));

				foreach (string t in output)
				{
					// Only trailing whitespace is trimmed: "Foo  " becomes "Foo", while leading
					// spaces are kept.
					var name = t.TrimEnd();
					// With lid -1, each name gets its own new license plus one exclusion row. Two
					// names create two licenses.
					if (intLicenseId == -1)
					{
						DB.ExecuteInsert(@"insert into SoftwareLicenses(ColumnSoftwareName) values(@n)", out var newLicenseId, DB.NewDBParameter("@n", name));
						DB.ExecuteNonQuery(@"insert into LicenseDevices(licenseid, name, exclude) values(@lid, @n, 1)", DB.NewDBParameter("@lid", newLicenseId), DB.NewDBParameter("@n", name));
						// In this branch the returned pair is the name and the new license id. In
						// the other branch it is the name and the new LicenseDevices id.
						returnobject.AddedRows.Add(new[] { name, newLicenseId.ToString() });
					}
					else
					{
						DB.ExecuteInsert(@"insert into LicenseDevices(licenseid, name, exclude) values(@lid, @n, 1)", out var newid, DB.NewDBParameter("@lid", intLicenseId), DB.NewDBParameter("@n", name));
						returnobject.AddedRows.Add(new[] { name, newid.ToString() });
					}
				}
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				// Rows inserted before a failure stay in the database. Their entries remain in
				// AddedRows, ahead of the echoed "selectedrow".
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// bulk exclusion save (name and device pairs)
		/// </summary>
		private static void excj()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				var intLicenseId = int.Parse(context.Request["lid"]);
				var s = new System.Web.Script.Serialization.JavaScriptSerializer();
				// "pstr2" must be an array of string arrays. Index 0 is the name and index 1 the
				// device, and a pair with fewer than two items throws partway through.
				var output = (Array)s.Deserialize(context.Request["pstr2"], typeof(string[][]));

				foreach (object item in output)
				{
					var name = ((Array)item).GetValue(0).ToString();
					var device = ((Array)item).GetValue(1).ToString();
					// Unlike exj, a new license is chosen by type="new", not by lid -1. lid is
					// still parsed, so it must be numeric even then.
					if (context.Request["type"] == "new")
					{
						DB.ExecuteInsert(@"insert into SoftwareLicenses(ColumnSoftwareName) values(@name)", out var newLicenseId, DB.NewDBParameter("@name", name));
						DB.ExecuteInsert(@"insert into LicenseDevices(licenseid, name, device, exclude) values(@lid, @name, @device, 1)", out _,
							DB.NewDBParameter("@lid", newLicenseId),
							DB.NewDBParameter("@name", name),
							DB.NewDBParameter("@device", device));
						// New-license rows return the name and the license id, while
						// existing-license rows also carry the device as a third item.
						returnobject.AddedRows.Add(new[] { name, newLicenseId.ToString() });
					}
					else
					{
						DB.ExecuteInsert(@"insert into LicenseDevices(licenseid, name, device, exclude) values(@lid, @name, @device, 1)", out var newid,
							DB.NewDBParameter("@lid", intLicenseId),
							DB.NewDBParameter("@name", name),
							DB.NewDBParameter("@device", device));
						returnobject.AddedRows.Add(new[] { name, newid.ToString(), device });
					}
				}
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		#endregion

		#region save

		/// <summary>
		/// Adds a device (or an excluded device) to a license
		/// </summary>
		private static void adddevice()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			var returnobject = new JsReturnObject();

			try
			{
				var intLicenseId = int.Parse(context.Request["lid"]);
				var name = context.Request["n"];
				var device = context.Request["d"];
				var po = context.Request["p"];
				var type = context.Request["t"];
				int quantity = 0;
				// TryParse writes 0 on failure, so a missing or non-numeric q is stored as 0
				// instead of failing the request.
				int.TryParse(context.Request["q"], out quantity);
				double cost = 500d;
				// Likewise, a missing or non-numeric c is stored as a cost of 0.
				double.TryParse(context.Request["c"], out cost);
				int newid;
				// The two inserts differ only in exclude=1, which decides whether excludeconfigs
				// or excludedevices lists the row.
				if (context.Request["type"] != "exclusion")
				{
					DB.ExecuteInsert(@"insert into LicenseDevices(licenseid, name, device, type, cost, quantity, PONumber) values(@lid, @name, @device, @type, @cost, @quantity, @po)",
						out newid,
						DB.NewDBParameter("@lid", intLicenseId),
						DB.NewDBParameter("@name", name),
						DB.NewDBParameter("@device", device),
						DB.NewDBParameter("@type", type),
						DB.NewDBParameter("@cost", cost),
						DB.NewDBParameter("@quantity", quantity),
						DB.NewDBParameter("@po", ParseDate(po)));
				}
				else
				{
					DB.ExecuteInsert(@"insert into LicenseDevices(licenseid, name, device, type, cost, quantity, PONumber, exclude) values(@lid, @name, @device, @type, @cost, @quantity, @po, 1)",
						out newid,
						DB.NewDBParameter("@lid", intLicenseId),
						DB.NewDBParameter("@name", name),
						DB.NewDBParameter("@device", device),
						DB.NewDBParameter("@type", type),
						DB.NewDBParameter("@cost", cost),
						DB.NewDBParameter("@quantity", quantity),
						DB.NewDBParameter("@po", ParseDate(po)));
				}
				// The returned row order is po, quantity, cost, type, name, device, new id. po is
				// the raw text, not the parsed date, and cost is formatted in the current culture.
				returnobject.AddedRows.Add(new[] { po, quantity.ToString(), cost.ToString(), type, name, device, newid.ToString() });
			}
			catch (Exception ex)
			{
				returnobject.Error = true;
				returnobject.Emsg = ex.Message;
				returnobject.AddedRows.Add(new[] { context.Request["selectedrow"] });
			}

			context.Response.Write(returnobject.GetJson());
		}
		/// <summary>
		/// Saves name, vendor, type and price of a license
		/// </summary>
		private static void savesoftware()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				// All four values are required. A non-numeric lid or c throws before the update
				// and produces a 500.
				int intLicenseId = int.Parse(context.Request["lid"]);
				string strName = context.Request["n"];
				string strVendor = context.Request["vendor"];
				var strType = context.Request["licensetype"];
				double dcPrice = double.Parse(context.Request["c"]);
				// This updates the header columns only and leaves DeviceLicense, PO, quantity and
				// version as they were, unlike addsoftware.
				DB.ExecuteNonQuery(
					@"update [dbo].[SoftwareLicenses] set ColumnSoftwareName=@name, ColumnVendor=@vendor, ColumnLicense_Type=@type, ColumnPrice=@price where id=@id",
					DB.NewDBParameter("@id", intLicenseId),
					DB.NewDBParameter("@name", strName),
					DB.NewDBParameter("@vendor", strVendor),
					DB.NewDBParameter("@type", strType),
					DB.NewDBParameter("@price", dcPrice));
			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		/// <summary>
		/// Saves from the edit dialog
		/// </summary>
		private static void addsoftware()
		{
			// The Page reference is not used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			try
			{
				int intProfileId = int.Parse(context.Request["lid"]);
				string strName = context.Request["n"];
				string strVendor = context.Request["vendor"];
				// Only the exact text "true" sets DeviceLicense to 1. That flag removes the
				// license from the licensetypes list built in loaddevices.
				var strExcl = context.Request["exl"] == "true" ? 1 : 0;
				// A date that does not match the user's format is stored as NULL in ColumnPO
				// instead of failing the save.
				var dtdate = ParseDate(context.Request["dt"]);
				var strType = context.Request["licensetype"];
				// Quantity and price must parse. Either failure skips the update and returns 500.
				var intQuantity = int.Parse(context.Request["quantity"]);
				var strVersion = context.Request["version"];
				decimal dcPrice = decimal.Parse(context.Request["c"]);
				DB.ExecuteNonQuery(
					@"update [dbo].[SoftwareLicenses] set ColumnSoftwareName=@name, ColumnVendor=@vendor, DeviceLicense=@exl, ColumnPO=@dt, ColumnLicense_Type=@type, ColumnQuantity=@q, ColumnAppVersion=@version, ColumnPrice=@price where id=@id",
					DB.NewDBParameter("@id", intProfileId),
					DB.NewDBParameter("@name", strName),
					DB.NewDBParameter("@vendor", strVendor),
					DB.NewDBParameter("@exl", strExcl),
					DB.NewDBParameter("@dt", dtdate),
					DB.NewDBParameter("@type", strType),
					DB.NewDBParameter("@q", intQuantity),
					DB.NewDBParameter("@version", strVersion),
					DB.NewDBParameter("@price", dcPrice));



			}
			catch (Exception ex)
			{
				context.Response.StatusCode = 500;
				context.Response.Write(ex.Message);
			}
		}
		#endregion

		#region utilities
		/// <summary>
		/// formats a date time object (string)
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>System.String.</returns>
		public static string FormatDateTime(string date)
		{
			// Neither local is used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;

			// The input is parsed with the current culture's rules. An unparseable or null string
			// returns an empty string.
			if (DateTime.TryParse(date, out DateTime dt))
			{
				// The value is formatted with the user's DateFormatTime plus " HH:mm" and cut to
				// 10 characters, so only a 10-character leading date part survives. A shorter
				// formatted result makes Substring throw.
				return string.Format("{0:" + User.Current().DateFormatTime + " HH:mm}", dt).Substring(0, 10);
			}
			return string.Empty;
		}

		
		/// <summary>
		/// Try to get the date and time if valid string 
		/// </summary>
		/// <param name="date">The date.</param>
		/// <returns>System.Object.</returns>
		private static object ParseDate(string date)
		{
			// Neither local is used further in this method.
			var page = (Page)HttpContext.Current.Handler;
			var context = HttpContext.Current;
			// Only the first 10 characters of DateFormatTime are used as the exact pattern, for
			// example "yyyy-MM-dd", so input that includes a time is rejected. Parsing uses the
			// invariant culture, and a null input fails, which returns DBNull.
			if (DateTime.TryParseExact(date, User.Current().DateFormatTime.Substring(0, 10),
				System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out var dt))
			{

				// The boxed DateTime goes straight into a DB parameter. Callers pass the result
				// through unchanged, so DBNull becomes a NULL column.
				return dt;
			}
			// otherwise give a default one to nullify the error

			return DBNull.Value;
		}
		#endregion
	}
}
