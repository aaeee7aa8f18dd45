/*
 * Loads everything an asset edit or details page needs into the caller's tables and flags, driven
 * by the current request's assetid and action values. Settings that do not change per asset (the
 * actions path and the basic, advanced, Wol and custom-name tables) are read from the database
 * once per session and then taken from session state. Per-asset tables are read only when the
 * asset row exists. Which of them are read depends on the page's code-behind type, the asset's
 * TypeName and the license edition. Ref arguments that a branch does not assign keep whatever
 * value the caller passed in.
 */
using System;
using System.Data;
using System.Globalization;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace LS.WS
{
    public static class AssetMaster
    {
        /// <summary>
        /// Needs an HttpContext whose handler is a Page; assethead is used only to find the page's
        /// code-behind type. dsCustomNames, newasset, currentpage and assetimage are assigned on
        /// every path, the other outputs only in the branches that load them.
        /// </summary>
        public static void Init(object sender, EventArgs e, ref string actionpath, ref DataTable dsActiveDirectory, ref DataTable dsAdvanced, ref DataTable dsAsset, ref DataTable dsAssetVendor, ref DataTable dsBasic, out DataTable dsCustomNames, ref DataTable dsDiskspace, ref DataTable dsErrors, ref DataTable dsToners, ref DataTable dsWindowsNetwork, ref DataTable dsOnlyIpAndMac, ref DataTable dsWolconfig, ref DataTable dsSNMPInterfaces, ref DataTable dsVmwareInfo, ref DataTable dsVmwareDisk, ref DataTable dsVmwareNetwork, ref DataTable dsVmwareGuest, ref DataTable dsDoNotScan, ref bool hasErrors, ref bool editing, out bool newasset, out string currentpage, ref ContentPlaceHolder assethead, out string assetimage)
        {
            var page = (Page) HttpContext.Current.Handler;
            var context = HttpContext.Current;
            assetimage = string.Empty;
            // The code-behind class of the compiled page (its base type) is lowercased so it can be
            // compared with the "ls.pages.assetedit" and "ls.pages.assetdetails" strings below.
            currentpage = assethead.Page.GetType().BaseType.FullName.ToLowerInvariant();
            if (currentpage == "ls.pages.assetedit")
            {
                // editing is only ever set to true here, so on any other page it keeps the
                // caller's value.
                editing = true;
            }
            // newasset depends only on action=new, independently of whether an assetid is present.
            newasset = context.Request["action"] == "new";
            if (context.Request["assetid"] != null)
            {
                // The assetid query value is passed through unchanged as the parameter; the result
                // may have no rows, which the Rows.Count check below handles.
                dsAsset = DB.ExecuteDataset("[p_AssetGet]", DB.NewDBParameter("@assetID", context.Request["assetid"]));
                if (context.Session["AssetActionsPath"] == null)
                {
                    var dbActionPath = DB.ExecuteObject("[p_ActionsPath]");
                    actionpath = dbActionPath.Rows[0]["ActionsPath"].ToString();
                    // The path is cached in session only when non-empty, so an empty value is
                    // queried again on every request with an assetid. A trailing slash is ensured,
                    // e.g. "actions" becomes "actions/" while "actions/" stays as is.
                    if (actionpath != string.Empty)
                    {
                        if (Strings.Right(actionpath, 1) != "/")
                        {
                            actionpath = actionpath + "/";
                        }
                        context.Session["AssetActionsPath"] = actionpath;
                    }
                }
                else
                {
                    actionpath = context.Session["AssetActionsPath"].ToString();
                }

                // The same read-once-then-session pattern is used for the basic, advanced, Wol and
                // custom-name tables.
                if (context.Session["AssetBasicConfig"] == null)
                {
                    dsBasic = DB.ExecuteObject("p_AssetGetBasic");
                    context.Session["AssetBasicConfig"] = dsBasic;
                }
                else
                {
                    dsBasic = (DataTable) context.Session["AssetBasicConfig"];
                }

                if (context.Session["AssetAdvancedConfig"] == null)
                {
                    dsAdvanced = DB.ExecuteObject("p_AssetGetAdvanced");
                    context.Session["AssetAdvancedConfig"] = dsAdvanced;
                }
                else
                {
                    dsAdvanced = (DataTable) context.Session["AssetAdvancedConfig"];
                }

                if (context.Session["AssetWolConfig"] == null)
                {
                    dsWolconfig = DB.ExecuteObject("p_AssetWolGet");
                    context.Session["AssetWolConfig"] = dsWolconfig;
                }
                else
                {
                    dsWolconfig = (DataTable) context.Session["AssetWolConfig"];
                }

                if (context.Session["AssetCustomNames"] == null)
                {
                    dsCustomNames = DB.ExecuteDataset("p_AssetGetCustomized");
                    context.Session["AssetCustomNames"] = dsCustomNames;
                }
                else
                {
                    dsCustomNames = (DataTable) context.Session["AssetCustomNames"];
                }

                // With no asset row, the title, image, errors and all per-type tables are left as
                // the caller passed them.
                if (dsAsset.Rows.Count > 0)
                {
                    page.Header.Title = dsAsset.Rows[0]["AssetName"].ToString();

                    assetimage = dsAsset.Rows[0]["AssetImage"].ToString();

                    if (currentpage == "ls.pages.assetdetails")
                    {
                        // The vendor is looked up by the asset's MacAddress, and only for the
                        // details page.
                        dsAssetVendor = DB.ExecuteObject("p_AssetVendorGet", DB.NewDBParameter("@MacAddress", dsAsset.Rows[0]["MacAddress"].ToString()));
                    }

                    dsErrors = DB.ExecuteObject("p_AssetErrorsRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));

                    // hasErrors is set only when the asset row exists; otherwise the caller's
                    // value stays.
                    hasErrors = dsErrors.Rows.Count > 0;

                    // TypeName is compared with the AssetType enum name rendered with the
                    // invariant culture, so the column must hold exactly that name.
                    if (dsAsset.Rows[0]["TypeName"].ToString() == AssetType.Windows.ToString(CultureInfo.InvariantCulture))
                    {
                        // The do-not-scan config is looked up by asset name rather than id, and is
                        // loaded for both the edit and details pages.
                        dsDoNotScan = DB.ExecuteDataset("p_DoNotScanConfigRead", DB.NewDBParameter("@AssetName", dsAsset.Rows[0]["AssetName"].ToString()));
                        if (currentpage == "ls.pages.assetdetails")
                        {
                            dsWindowsNetwork = DB.ExecuteObject("p_NetworkGetWindows", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            dsActiveDirectory = DB.ExecuteObject("p_ADGet", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            dsDiskspace = DB.ExecuteObject("p_DiskspaceGet", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            // IP and MAC are read separately only as a fallback when the asset has
                            // no Windows network rows.
                            if (dsWindowsNetwork.Rows.Count == 0)
                            {
                                dsOnlyIpAndMac = DB.ExecuteObject("p_AssetIpMacGet", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            }
                        }
                    }
                    else
                    {
                        if (currentpage == "ls.pages.assetdetails")
                        {
                            // SNMP interfaces go through DB.GetDataFromCache under a key made of
                            // the procedure name plus the asset id, e.g. asset 42 gives
                            // "p_SNMPInterfaces_read_cache42", so each asset has its own cache
                            // entry.
                            dsSNMPInterfaces = DB.GetDataFromCache(true, 30, "p_SNMPInterfaces_read_cache" + context.Request["assetid"], "p_SNMPInterfaces_read_cache", DB.NewDBParameter("@AssetId", context.Request["assetid"]));

                            if (dsAsset.Rows[0]["TypeName"].ToString() == AssetType.Printer.ToString(CultureInfo.InvariantCulture))
                            {
                                dsToners = DB.ExecuteDataset("p_TonerRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            }

                            // The VMware tables load only for editions other than the three listed
                            // and only for VMware server assets.
                            if (User.Current().License.Edition != LicenseType.Freeware && User.Current().License.Edition != LicenseType.Standard750 && User.Current().License.Edition != LicenseType.Standard250)
                            {
                                if (dsAsset.Rows[0]["TypeName"].ToString() == AssetType.Vmwareserver.ToString(CultureInfo.InvariantCulture))
                                {
                                    dsVmwareInfo = DB.ExecuteDataset("p_VMWareInfoRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                                    dsVmwareDisk = DB.ExecuteDataset("p_VMwareDiskRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                                    dsVmwareNetwork = DB.ExecuteObject("p_VMwareNetworkRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                                    dsVmwareGuest = DB.ExecuteDataset("p_VMwareGuestRead", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                                }
                            }

                            // dsVmwareNetwork is read here even when the block above did not load
                            // it, so the caller must pass a non-null table. The IP/MAC fallback
                            // runs only when both interface sources are empty.
                            if (dsSNMPInterfaces.Rows.Count == 0 && dsVmwareNetwork.Rows.Count == 0)
                            {
                                dsOnlyIpAndMac = DB.ExecuteObject("p_AssetIpMacGet", DB.NewDBParameter("@assetid", context.Request["assetid"]));
                            }
                        }
                    }
                }
            }
            else
            {
                // Without an assetid, only the title and the custom names are set; every per-asset
                // table keeps the caller's value.
                page.Header.Title = "New asset";
                if (context.Session["AssetCustomNames"] == null)
                {
                    dsCustomNames = DB.ExecuteDataset("p_AssetGetCustomized");
                    context.Session["AssetCustomNames"] = dsCustomNames;
                }
                else
                dsCustomNames = (DataTable) context.Session["AssetCustomNames"];
            }
        }
    }
}
