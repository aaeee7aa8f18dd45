using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI; 
using System.Web.UI.WebControls; 
using System.Web.UI.WebControls.WebParts; 
using System.Web.UI.HtmlControls;
using System.Data;
using System.IO;
using System.Web.Script.Serialization;
using System.Globalization;


namespace LS.WS
{
    /// <summary>
    /// Loads the detail data for one asset; the caller supplies dsAsset and receives the other
    /// tables through its ref and out parameters.
    /// </summary>
    public static class Asset
    {
        /// <summary>
        /// dsAsset must hold at least one row, because Rows[0] is read throughout. Tables whose
        /// condition is not met keep the value the caller passed in. sender and e are not used.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref DataTable dsEvents, ref DataTable dsEvents1Comp, ref DataTable dsGroups, out bool assetDashboard, ref DataTable dsWhichVmwareHost, ref DataTable dsWhichHyperVHost, ref DataTable DsSSHvolumes, ref DataTable dsMacPartition, ref DataTable dsHyperVGuest, ref DataTable dsWarranty, ref DataTable dsSqlServer, ref DataTable dsAsset)
        {
            // dsGroups must be non-null on entry even though it is always replaced further down; a
            // null argument stops the load before any query runs.
            if (dsGroups == null) { throw new ArgumentNullException("dsGroups"); }

            //Make a local variable pointing to the active context
            HttpContext context = HttpContext.Current;

            //Default
            assetDashboard = false;

            // The Windows-only block compares the row's AssetType text with the enum name, so the
            // stored value must match AssetType.Windows exactly, including case.
            if (dsAsset.Rows[0]["AssetType"].ToString() == AssetType.Windows.ToString(CultureInfo.InvariantCulture))
            {
                // These queries key on the AssetID request parameter, not on the AssetID column of
                // dsAsset, so the two are assumed to name the same asset.
                dsEvents = DB.ExecuteObject("nAssetGetEvents", DB.NewDBParameter("@AssetID", context.Request["AssetID"]));
                dsEvents1Comp = DB.ExecuteObject("nAssetGetEvents1Comp", DB.NewDBParameter("@AssetID", context.Request["AssetID"]));
                // The cast requires nWebGetOptions to return a bit or boolean; a null or a value
                // of another type throws InvalidCastException.
                assetDashboard = (bool)DB.ExecuteScalar("nWebGetOptions", new object[] { });
                // Hyper-V data is fetched only for editions other than Freeware, Standard750 and
                // Standard250.
                if (User.Current().License.Edition != LicenseType.Freeware && User.Current().License.Edition != LicenseType.Standard750 && User.Current().License.Edition != LicenseType.Standard250)
                {
                    // The asset counts as a Hyper-V host when either field matches, compared in
                    // lower case; for example a vmFriendlyName of "Hyper-V" qualifies.
                    if (dsAsset.Rows[0]["vmFriendlyName"].ToString().ToLowerInvariant() == "hyper-v" || dsAsset.Rows[0]["assetProduct"].ToString().ToLowerInvariant() == "hyper-v hypervisor")
                    {
                        // The host lookup uses the AssetID column from dsAsset, while the guest
                        // lookup below uses the request parameter.
                        dsWhichHyperVHost = DB.ExecuteDataset("nAssetWhichHyperVHost", DB.NewDBParameter("@assetID", dsAsset.Rows[0]["AssetID"].ToString()));
                    }
                    // The guest list is loaded for every Windows asset in an eligible edition,
                    // whether or not the host check above matched.
                    dsHyperVGuest = DB.ExecuteObject("nAssetGetHyperVGuest", DB.NewDBParameter("@assetID", context.Request["AssetID"]));
                }

                // SQL Server data is withheld only from Freeware, so Standard editions still get
                // it.
                if (User.Current().License.Edition != LicenseType.Freeware)
                {
                    dsSqlServer = DB.ExecuteDataset("nAssetGetSQLServers", DB.NewDBParameter("@assetID", context.Request["AssetID"]));
                }
            }
            //Get VMware host
            if (User.Current().License.Edition != LicenseType.Freeware && User.Current().License.Edition != LicenseType.Standard750 && User.Current().License.Edition != LicenseType.Standard250 && dsAsset.Rows[0]["assetOS"].ToString().ToLowerInvariant().Contains("esx"))
            {
                // Runs for any asset type whose OS text contains "esx" in any case, for example
                // "VMware ESXi 6", under the same edition limits as Hyper-V.
                dsWhichVmwareHost = DB.ExecuteDataset("nAssetWhichVMwareHost", DB.NewDBParameter("@assetID", dsAsset.Rows[0]["AssetID"].ToString()));
            }
            //Get HardDisk info - not Mac
            if (dsAsset.Rows[0]["ComputerSSHfingerprint"].ToString() != string.Empty && dsAsset.Rows[0]["AssetType"].ToString() != "Mac")
            {
                // A non-empty SSH fingerprint marks an asset scanned over SSH; non-Mac assets get
                // volume data from nAssetGetHardDisks.
                DsSSHvolumes = DB.ExecuteObject("nAssetGetHardDisks", DB.NewDBParameter("@AssetID", context.Request["AssetID"]));
            }
            //Get HardDisk info - only Mac
            if (dsAsset.Rows[0]["ComputerSSHfingerprint"].ToString() != string.Empty && dsAsset.Rows[0]["AssetType"].ToString() == "Mac")
            {
                // Mac assets with a fingerprint get partition data instead, so at most one of the
                // two disk tables is filled.
                dsMacPartition = DB.ExecuteDataset("nAssetGetPartitions", DB.NewDBParameter("@assetID", context.Request["AssetID"]));
            }
            //Groups
            dsGroups = DB.ExecuteDataset("nAssetGetAssetGroups", DB.NewDBParameter("@assetID", context.Request["AssetID"]));
            //Warranty
            dsWarranty = DB.ExecuteDataset("nAssetGetWarranty", DB.NewDBParameter("@assetID", context.Request["AssetID"]));
        }
    }
    /// <summary>
    /// Handles the actions posted from the asset list and asset detail pages, using
    /// HttpContext.Current for input and output.
    /// </summary>
    public static class AssetActions
    {
        /// <summary>
        /// Tests run in order: GetAssets, Rescan, Suppress and ahaid each return early, then a
        /// single else-if chain picks at most one action. fileup and txtdocname are used only by
        /// the upload branch; sender and e are not used.
        /// </summary>
        public static void Load(object sender, EventArgs e, FileUpload fileup, TextBox txtdocname)
        {
            // The cast assumes the request is served by a Page; any other handler throws
            // InvalidCastException.
            Page currentpage = (Page)HttpContext.Current.Handler;
            //Make a local variable pointing to the active context
            HttpContext context = HttpContext.Current;
            //FIltering for AJAX
            if (context.Request["action"] == "GetAssets")
            {
                // Writes the paged JSON for the asset grid and skips all the postback handling
                // below.
                GetAssetJsonData(context, currentpage);
                return;
            }
            //Rescan selected assets
            if (context.Request["action"] == "Rescan")
            {
                // selectedassets carries a JSON object mapping asset IDs to values; see
                // ScanAssets.
                ScanAssets(context.Request["selectedassets"]);
                return;
            }
            //Suppress selected assets
            if (context.Request["action"] == "Suppress")
            {
                // Uses the same JSON object format as Rescan; only its keys are read.
                SuppressAssets(context.Request["selectedassets"]);
                return;
            }
            // Any ahaid parameter, whatever its value, hides the bar for the current user and
            // sends them back to the Inventory module.
            if (context.Request["ahaid"] != null)
            {
                User.Current().DisableBar();
                currentpage.Response.Redirect("Default.aspx?module=Inventory");
                return;
            }

            //Add Comment
            if (currentpage.IsPostBack && context.Request["action"] == "AddComment")
            {
                // CheckRoleRedirect runs before the try block, so a failed role check is not
                // turned into a 500 response.
                User.Current().CheckRoleRedirect(WebRole.AddComments);
                try
                {
                    WebUser user = User.Current();
                    string comment = context.Request["txtComment"];
                    int AssetID = int.Parse(context.Request["id"]);
                    string userName;
                    if (user.IsAuthenticated)
                    {
                        userName = user.UserDomain + "\\" + user.UserName;
                    }
                    else
                    {
                        userName = user.Displayname;
                    }
                    // The time echoed to the client is taken on the web server before the insert,
                    // so it may differ slightly from any time the database records.
                    DateTime dt = DateTime.Now;
                    //Insert into db and get autonumber
                    int autonumber;
                    // autonumber receives the new comment's ID, which the client needs so it can
                    // delete the comment later.
                    DB.ExecuteInsert("nDetailInsertComment", out autonumber, DB.NewDBParameter("@idAsset", AssetID), DB.NewDBParameter("@comment", comment), DB.NewDBParameter("@inserter", userName));
                    // Response order is date, comment text, author, ID; the client reads these by
                    // position, so adding or reordering entries breaks it.
                    List<string> jsonarray = new List<string>();
                    jsonarray.Add(dt.ToString(User.Current().DateFormatTime));
                    jsonarray.Add(comment);
                    jsonarray.Add(userName);
                    jsonarray.Add(autonumber.ToString());
                    context.Response.Clear();
                    context.Response.Write(JSONHelper.ToJSON(jsonarray));
                }
                catch (Exception ex)
                {
                    // A parse or database failure comes back as a 500 carrying only the exception
                    // message.
                    context.Response.StatusCode = 500;
                    context.Response.Write(ex.Message);
                }
            }
            else if (context.Request["action"] == "DeleteComment")
            {
                User.Current().CheckRoleRedirect(WebRole.AddComments);
                try
                {
                    // CommentID must parse as an int; text such as "abc" throws FormatException
                    // and becomes a 500 response.
                    int CommentID = int.Parse(context.Request["CommentID"]);
                    DB.ExecuteNonQuery("nDetailDeleteComment", DB.NewDBParameter("@idAsset", CommentID));
                }
                catch (Exception e1)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(e1.Message);
                }

            }
            else if (currentpage.IsPostBack && context.Request["action"] == "")
            {
                User.Current().CheckRoleRedirect(WebRole.AddDocs);
                //Upload file
                string confirmValue = "";

                // An upload needs a file with a positive length; anything else redirects back with
                // the error text in the query string.
                if (fileup.PostedFile != null && fileup.PostedFile.ContentLength > 0)
                {
                    // GetFileName drops any client-side directory from the posted name, so
                    // "C:\docs\a.pdf" becomes "a.pdf".
                    string fn = System.IO.Path.GetFileName(fileup.PostedFile.FileName);
                    // Each upload gets its own GUID folder, so two files with the same name never
                    // overwrite each other.
                    string guidName = Guid.NewGuid().ToString();
                    int AssetID = int.Parse(context.Request["id"]);
                    DateTime dt = DateTime.Now;
                    string dateStr = dt.ToString(User.Current().DateFormatTime);
                    WebUser user = User.Current();
                    string userName;

                    if (user.IsAuthenticated)
                    {
                        userName = user.UserDomain + "\\" + user.UserName;
                    }
                    else
                    {
                        userName = user.Displayname;
                    }

                    // Allowed extensions are lower-case with a leading dot, matching the
                    // lower-cased result of GetExtension.
                    string[] allowedextensions = { ".avi", ".bmp", ".doc", ".docx", ".gif", ".gz",
						 ".htm", ".html", ".jpeg", ".jpg", ".mov", ".mpg",
						 ".msi", ".nfo", ".odp", ".ods", ".odt", ".pdf",
						 ".png", ".ppt", ".pptx", ".rdp", ".rtf", ".txt",
						 ".wmv", ".xls", ".xlsx", ".zip" };
                    // The extension comes from the original file name, so a custom document name
                    // keeps the real type; for example "Report.PDF" with a document name of "Q1"
                    // is saved as "Q1.pdf".
                    string ext = System.IO.Path.GetExtension(fileup.FileName).ToLower();
                    if (txtdocname.Text != string.Empty)
                    {
                        fn = txtdocname.Text + ext;
                    }

                    // A linear scan sets allowed when any entry matches; a file with no extension
                    // yields "", which matches nothing.
                    bool allowed = false;
                    foreach (string allowedextension in allowedextensions)
                    {
                        if (allowedextension == ext)
                        {
                            allowed = true;
                        }
                    }

                    // Server.MapPath("~") gives the site's physical root, and attachments go in a
                    // folder under it.
                    string fileDirectory = System.Web.HttpContext.Current.Server.MapPath("~") + "\\attachements\\";
                    // The path is built before validation, but nothing is written until the checks
                    // in the try block pass.
                    string filepath = fileDirectory + guidName + "\\" + fn;

                    //Create directory if not exists
                    if (!Directory.Exists(fileDirectory))
                    {
                        Directory.CreateDirectory(fileDirectory);
                    }

                    try
                    {
                        // A failed check throws, and the catch below turns the message into a
                        // redirect.
                        if (!allowed)
                        {
                            confirmValue = confirmValue + "You cannot upload this type of file: " + ext + ". Contact with your system administrator for more details.";
                            throw new Exception(confirmValue);
                        }

                        // GetFullPath resolves ".." segments. The saved file's parent folder must
                        // be exactly the new GUID folder, so a document name such as "..\x"
                        // resolves outside it and is refused.
                        string targetDirectory = Path.GetFullPath(fileDirectory + guidName);
                        if (!string.Equals(Path.GetDirectoryName(Path.GetFullPath(filepath)), targetDirectory, StringComparison.OrdinalIgnoreCase))
                        {
                            confirmValue = confirmValue + "File cannot be uploaded.";
                            throw new Exception(confirmValue);
                        }

                        // The GUID folder is created only after both checks pass, so refused
                        // uploads leave no empty folders.
                        Directory.CreateDirectory(fileDirectory + guidName);

                        //Save the file on the disk
                        fileup.PostedFile.SaveAs(filepath);

                        // The parameter names do not follow the values: @comment receives the file
                        // name, @inserter the GUID and @docupl the user name. Reordering them
                        // would store the wrong columns.
                        DB.ExecuteNonQuery("nAssetDocumentInsert", DB.NewDBParameter("@idAsset", AssetID), DB.NewDBParameter("@comment", fn), DB.NewDBParameter("@inserter", guidName), DB.NewDBParameter("@docupl", userName));

                        List<string> jsonarray = new List<string>();

                        jsonarray.Add(AssetID.ToString());
                        jsonarray.Add(fn);
                        jsonarray.Add(guidName);
                        jsonarray.Add(userName);
                        jsonarray.Add(dateStr);
                        context.Response.Clear();
                        // The JSON array is wrapped in a root element for the client; its order is
                        // asset ID, file name, GUID, user, date.
                        context.Response.Write("<root>" + JSONHelper.ToJSON(jsonarray) + "</root>");

                    }

                    catch (Exception exc)
                    {
                        // The message is written and the client is then redirected, with the
                        // unencoded message placed in the error parameter.
                        context.Response.Write(exc.Message);
                        context.Response.Redirect("Default.aspx?module=Inventory&page=Assets&error=" + exc.Message + "&id=" + context.Request["id"]);
                    }

                }
                else
                {
                    // This branch runs when no file was posted or the file is empty.
                    confirmValue = confirmValue + "File cannot be uploaded.";
                    context.Response.Redirect("Default.aspx?module=Inventory&page=Assets&error=" + confirmValue + "&id=" + context.Request["id"]);
                    return;
                }
            }
            else if (context.Request["action"] == "downloadDocument")
            {
                // error is set only when the database has a row but the file is missing on disk;
                // exceptions take the 500 path instead.
                bool error = false;
                try
                {
                    string guidName = context.Request["guidname"];
                    int AssetID = int.Parse(context.Request["id"]);
                    // The parameter names are swapped against the values: @idAsset carries the
                    // GUID and @comment the asset ID. The same pairing is used for the delete
                    // below.
                    DataTable dt = DB.ExecuteDataset("nAssetGetFileInfo", DB.NewDBParameter("@idAsset", guidName), DB.NewDBParameter("@comment", AssetID));

                    string fileDirectory = System.Web.HttpContext.Current.Server.MapPath("~") + "\\attachements\\";
                    // The database row must exist; an empty result makes Rows[0] throw, and that
                    // is reported as a download issue.
                    string filepath = guidName + "\\" + dt.Rows[0]["filename"];

                    if (System.IO.File.Exists(fileDirectory + filepath))
                    {
                        // The stored file name is sent as the download name, and the octet-stream
                        // type makes the browser save the file rather than display it.
                        context.Response.AddHeader("Content-Disposition", "attachment; filename=" + dt.Rows[0]["filename"]);
                        context.Response.ContentType = "Application/octet-stream";
                        context.Response.WriteFile(fileDirectory + filepath);
                    }
                    else
                    {
                        error = true;
                    }


                }
                catch (Exception)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write("Asset Document Download issue");
                }

                // When the file is missing, the user is sent back to the asset's detail page; id
                // is parsed again as an int.
                if (error)
                {
                    context.Response.Redirect("Default.aspx?module=Inventory&page=AssetDetails&id=" + int.Parse(context.Request["id"]));
                    context.Response.Flush();
                    return;
                }

            }
            else if (context.Request["action"] == "DeleteDocument")
            {
                // Needs the same AddDocs role as uploading.
                User.Current().CheckRoleRedirect(WebRole.AddDocs);
                string guidName = context.Request["guidname"];
                int AssetID = int.Parse(context.Request["id"]);
                DataTable dt = DB.ExecuteDataset("nAssetGetFileInfo", DB.NewDBParameter("@idAsset", guidName), DB.NewDBParameter("@comment", AssetID));
                string fileDirectory = System.Web.HttpContext.Current.Server.MapPath("~") + "\\attachements\\";
                string filepath = guidName + "\\" + dt.Rows[0]["filename"];

                // The database row is removed before the file, so an exception from File.Delete
                // leaves a file on disk with no row pointing to it.
                DB.ExecuteNonQuery("nAssetGetFileInfoDelete", DB.NewDBParameter("@idAsset", guidName), DB.NewDBParameter("@comment", AssetID));
                System.IO.File.Delete(fileDirectory + filepath);
                return;
            }
            else if (context.Request["action"] == "SaveContent")
            {
                User.Current().CheckRoleRedirect(WebRole.EditData);
                try
                {
                    // idDetails must parse as an int; only that ID is passed to the procedure.
                    int idDetails = int.Parse(context.Request["idDetails"]);
                    DB.ExecuteNonQuery("nDetailsSaveContent", DB.NewDBParameter("@idAsset", idDetails));
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(ex.Message);
                }
            }
            else if (context.Request["action"] == "DetailGetData")
            {
                // The flag is true when nAssetGetGroupsIfOnGroup returns no rows, and it is sent
                // as the one element of a JSON array, "True" or "False".
                Boolean alreadyExists = false;
                DataTable dt = DB.ExecuteDataset("nAssetGetGroupsIfOnGroup", DB.NewDBParameter("@idAsset", context.Request["idDetail"]));
                if (dt.Rows.Count == 0) alreadyExists = true;
                List<string> jsonarray = new List<string>();
                jsonarray.Add(alreadyExists.ToString(CultureInfo.InvariantCulture));
                context.Response.Clear();
                context.Response.Write(JSONHelper.ToJSON(jsonarray));
            }
            else if (currentpage.IsPostBack && context.Request["action"] == "DetailsSaveData") //Update data in Asset detail page clicked
            {
                User.Current().CheckRoleRedirect(WebRole.EditData);
                try
                {
                    // selectedGroup is a comma-separated list of group IDs, for example "3,8"; an
                    // empty value still yields one empty entry.
                    string[] IDGroup = context.Request["selectedGroup"].Split(',');

                    JavaScriptSerializer serializer = new JavaScriptSerializer();
                    // data is a JSON object whose keys are detail IDs; its values are not used.
                    Dictionary<string, string> dict = serializer.Deserialize<Dictionary<string, string>>(context.Request["data"]);

                    // Every detail and group pair is checked. For keys {5,7} and groups "3,8",
                    // four existence queries run, and nDetailsUpdate runs only for pairs that
                    // returned no rows.
                    foreach (KeyValuePair<string, string> kvp in dict)
                    {
                        foreach (string Str in IDGroup)
                        {
                            if (DB.ExecuteDataset("nDetailsGetIfExists", DB.NewDBParameter("@idDetails", kvp.Key), DB.NewDBParameter("@idGroup", Str)).Rows.Count <= 0)
                                DB.ExecuteNonQuery("nDetailsUpdate", DB.NewDBParameter("@idDetails", kvp.Key), DB.NewDBParameter("@idGroup", Str));
                        }
                    }
                }
                catch (Exception ex)
                {
                    context.Response.StatusCode = 500;
                    context.Response.Write(ex.Message);
                }
            }
        }

        /// <summary>Asks for Json data.</summary>
        /// <param name="context">The context.</param>
        /// <param name="page">The page.</param>
        private static void GetAssetJsonData(HttpContext context, Page page)
        {
            //Fetch the request params

            string selAssets = context.Request["selectedAssets"];
            // selAssets chooses the sort column by index, and assetType gives the sort direction.
            string assetType = context.Request["assetType"];
            // The page size must be numeric; a missing value throws before the try block, so no
            // JSON is written.
            int postDataLength = int.Parse(context.Request["iDisplayLength"]);
            // iDisplayStart is treated as a one-based page number: page 3 with a length of 10
            // gives a start index of 20, and page 1 gives 0.
            int startIndex = (int.Parse(context.Request["iDisplayStart"]) * postDataLength) - postDataLength;
            // Each filter is wrapped in percent signs. A missing parameter concatenates as empty,
            // so it becomes "%%".
            string column0 = "%" + context.Request["column0"] + "%";
            string column1 = "%" + context.Request["column1"] + "%";
            string column2 = "%" + context.Request["column2"] + "%";
            string column3 = "%" + context.Request["column3"] + "%";
            string column4 = "%" + context.Request["column4"] + "%";
            string column5 = "%" + context.Request["column5"] + "%";
            string column6 = "%" + context.Request["column6"] + "%";
            string column7 = "%" + context.Request["column7"] + "%";
            string column8 = "%" + context.Request["column8"] + "%";
            string column9 = "%" + context.Request["column9"] + "%";
            string column10 = "%" + context.Request["column10"] + "%";
            string column11 = "%" + context.Request["column11"] + "%";
            // The procedure name is extended with a column name and direction, for example
            // "nAssetGetAssetsJsonassetName DESC" for column "0" and "desc".
            string query = "nAssetGetAssetsJson";

            //Sort column
            switch (selAssets)
            {
                // Only indexes "0" to "11" add a column; any other value keeps the base name but
                // still gets a direction suffix.
                case "0": query += "assetName"; break;
                case "1": query += "assetDomain"; break;
                case "2": query += "assetUserName"; break;
                case "3": query += "assetTypeName"; break;
                case "4": query += "vmFriendlyName"; break;
                case "5": query += "assetOS"; break;
                case "6": query += "assetManufacturer"; break;
                case "7": query += "assetModel"; break;
                case "8": query += "assetSerial"; break;
                case "9": query += "assetLastTried"; break;
                case "10": query += "assetFirstSeen"; break;
                case "11": query += "assetLastSeen"; break;
                default: break;
            }

            //Sort direction
            if (assetType == "asc")
            {
                // Only the exact strings "asc" and "desc" add a direction; anything else adds
                // nothing.
                query += " ASC";
            }
            else if (assetType == "desc")
            {
                query += " DESC";
            }

            // An empty table is set up first, so if a query fails the loop below adds no rows and
            // the error JSON is still written.
            DataTable dtConfig = new DataTable();

            //Create the answer
            Exclude.JsReturnObject webJson = new Exclude.JsReturnObject();
            // The count and the page query receive the same twelve filter values, so the total
            // matches the rows being paged.
            try
            {
                //Try to receive the data
                int recordCount = (int)DB.ExecuteScalar("nAssetGetAssetsJsonCount"
                    , DB.NewDBParameter("@columns", column0)
                    , DB.NewDBParameter("@asstype", column1)
                    , DB.NewDBParameter("@groupid", column2)
                    , DB.NewDBParameter("@txtsearch", column3)
                    , DB.NewDBParameter("@txtsearch2", column4)
                    , DB.NewDBParameter("@txtsearch3", column5)
                    , DB.NewDBParameter("@chkWindows", column6)
                    , DB.NewDBParameter("@chkMac", column7)
                    , DB.NewDBParameter("@chkCategory1", column8)
                    , DB.NewDBParameter("@chkCategory2", column9)
                    , DB.NewDBParameter("@chkCategory3", column10)
                    , DB.NewDBParameter("@chkCategory4", column11));

                // startIndex and postDataLength go to DB.ExecuteDataset before the named
                // parameters.
                dtConfig = DB.ExecuteDataset(query
                    , startIndex
                    , postDataLength
                    , DB.NewDBParameter("@columns", column0)
                    , DB.NewDBParameter("@asstype", column1)
                    , DB.NewDBParameter("@groupid", column2)
                    , DB.NewDBParameter("@txtsearch", column3)
                    , DB.NewDBParameter("@txtsearch2", column4)
                    , DB.NewDBParameter("@txtsearch3", column5)
                    , DB.NewDBParameter("@chkWindows", column6)
                    , DB.NewDBParameter("@chkMac", column7)
                    , DB.NewDBParameter("@chkCategory1", column8)
                    , DB.NewDBParameter("@chkCategory2", column9)
                    , DB.NewDBParameter("@chkCategory3", column10)
                    , DB.NewDBParameter("@chkCategory4", column11));
                // On success, Emsg carries the total record count rather than a message; the
                // client reads it as the full row total.
                webJson.Emsg = recordCount.ToString();
            }
            catch (Exception ex)
            {
                //If something went wrong, set the error flag and the message
                webJson.Error = true;
                // On failure, Emsg holds the exception text and Error is set, so the client must
                // check Error before reading Emsg as a count.
                webJson.Emsg = ex.Message;
            }

            // Each row becomes a fifteen-element string array whose positions are fixed for the
            // client grid.
            foreach (DataRow row in dtConfig.Rows)
            {
                string firstSeen = string.Empty;
                string lastSeen = string.Empty;
                try
                {
                    // A null or non-date value makes the cast throw; the empty catch leaves the
                    // date as an empty string.
                    firstSeen = ((DateTime)row["assetFirstSeen"]).ToString(User.Current().DateFormatTime, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                try
                {
                    lastSeen = ((DateTime)row["assetLastSeen"]).ToString(User.Current().DateFormatTime, CultureInfo.InvariantCulture);
                }
                catch
                {
                }
                // Every database value is HTML-encoded before being sent. The two dates are
                // formatted strings and are not encoded.
                webJson.AddedRows.Add(new string[]
                {
                    HttpUtility.HtmlEncode(row["AssetID"].ToString()),
                    HttpUtility.HtmlEncode(row["assetUnique"].ToString()),
                    HttpUtility.HtmlEncode(row["assetName"].ToString()),
                    HttpUtility.HtmlEncode(row["assetDomain"].ToString()),
                    HttpUtility.HtmlEncode(row["assetUserName"].ToString()),
                    HttpUtility.HtmlEncode(row["assetTypeIcon"].ToString()),
                    HttpUtility.HtmlEncode(row["vmFriendlyName"].ToString()),
                    HttpUtility.HtmlEncode(row["assetOS"].ToString()),
                    HttpUtility.HtmlEncode(row["assetIPAddress"].ToString()),
                    HttpUtility.HtmlEncode(row["assetModel"].ToString()),
                    HttpUtility.HtmlEncode(row["assetSerial"].ToString()),
                    HttpUtility.HtmlEncode(row["assetState"].ToString()),
                    firstSeen,
                    lastSeen,
                    HttpUtility.HtmlEncode(row["assetDescription"].ToString())
                });
            }

            //Write the result to the client
            page.Response.Write(webJson.GetJson());
        }

        /// <summary>Suppress Assets.</summary>
        /// <param name="datos">The datos.</param>
        private static void SuppressAssets(string datos)
        {
            // The role check runs before parsing, so users without EditData are redirected before
            // anything is suppressed.
            User.Current().CheckRoleRedirect(WebRole.EditData);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            // datos must be a JSON object of string keys and values; a null or malformed value
            // throws here, outside the per-asset handling.
            Dictionary<string, string> dict = serializer.Deserialize<Dictionary<string, string>>(datos);

            // Keys are asset IDs and values are ignored; each asset is suppressed on its own.
            foreach (KeyValuePair<string, string> kvp in dict)
            {
                try
                {
                    // Failures are swallowed per asset, so one bad ID does not stop the rest, and
                    // the client gets no report of it.
                    DB.ExecuteNonQuery("nAssetSuppress", DB.NewDBParameter("@idAsset", kvp.Key));
                }
                catch
                {
                }
            }
        }
        /// <summary>Rescan Assets.</summary>
        /// <param name="datos">The datos.</param>
        private static void ScanAssets(string datos)
        {
            // Needs the Rescan role, not EditData.
            User.Current().CheckRoleRedirect(WebRole.Rescan);
            JavaScriptSerializer serializer = new JavaScriptSerializer();
            Dictionary<string, string> dict = serializer.Deserialize<Dictionary<string, string>>(datos);

            foreach (KeyValuePair<string, string> kvp in dict)
            {
                // Entries with an empty value are skipped, so only assets that carry a value are
                // queued for the rescan.
                if (kvp.Value != string.Empty)
                {
                    try
                    {
                        // The key must parse as an int. Because the parse is inside the try block,
                        // a non-numeric key is skipped silently, like a database failure.
                        DB.ExecuteNonQuery("nAssetSetUserSpace", DB.NewDBParameter("@assetid", int.Parse(kvp.Key)), DB.NewDBParameter("@userspace", kvp.Value));
                    }
                    catch
                    {
                    }
                }
            }
        }
    }
}
