/*
 * Serves the asset edit form: Load checks the EditData role, then on postback either saves an
 * existing asset or creates a new one and redirects; otherwise it fills the lookup tables the form
 * shows and picks a date-picker pattern. The create path inserts a tblAssets row, takes its new
 * id, then adds group links and an AssetCustom row under that id. The edit path appends group and
 * parent links, then updates AssetCustom and tblAssets keyed by the posted ASSETID. Values come
 * from the current request, with yes/no fields stored as 1/0 and date fields parsed by
 * DateFromString in the user's own date format.
 */
using System;
using System.Web;
using System.Data;
using System.Web.UI;

namespace LS.WS
{
    /// <summary>
    /// Holds no fields; results reach the page only through Load's ref parameters and through the
    /// database writes.
    /// </summary>
    public static class EditAsset
    {

        #region "Handlers"
        /// <summary>
        /// The page passes its own fields by ref, so each assignment here lands directly in them;
        /// on a postback the method never gets past the save branches.
        /// </summary>
        public static void Load(object sender, EventArgs e, ref  DataTable dsGroups, ref DataTable dsStatelist, ref DataTable dsAllGroups, ref DataTable dsAssetTypes, ref DataTable dsScanservers, ref string dateformat4Jquery, ref int asid)
        {
            // The cast throws InvalidCastException when the current handler is not a Page; only
            // IsPostBack is read from it.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext current = HttpContext.Current;
            // The role check comes first so that it precedes every database read and write below.
            User.Current().CheckRoleRedirect(WebRole.EditData);
            
            // Normal POST
            if (page.IsPostBack && current.Request["ACTION"] != "NEW")
            {
                // Edit path: any postback whose ACTION is not NEW, including one with no ACTION
                // field at all, saves the asset named by the posted ASSETID.
                Update(current);
                // Redirecting to the same URL turns the POST into a GET, so a browser refresh asks
                // for the page again instead of reposting the form; Response.Redirect(string) also
                // ends the response, so the lookup queries below do not run on a postback.
                current.Response.Redirect(current.Request.RawUrl);
            }

            // Create path: Update writes the new AssetID into asid through its ref argument.
            if (page.IsPostBack && current.Request["ACTION"] == "NEW")
            {
                bool isUpdated = Update(current, ref asid);
                // False means an existing row matched the duplicate check at the top of the create
                // Update; the user then gets an exception instead of a redirect to the new asset's
                // page.
                if (isUpdated == true)
                    current.Response.Redirect("EditAsset.aspx?ASSETID=" + asid);
                else
                throw new Exception("An error occured.");
            }

            // Only asset types with a non-null PresetScanning are offered, sorted by type name.
            dsAssetTypes = DB.ExecuteDataset("SELECT TypeID, Type, Icon FROM AssetTypes WHERE PresetScanning is NOT NULL ORDER BY Type");
            dsStatelist = DB.ExecuteDataset("SELECT * FROM states order by state");
            dsScanservers = DB.ExecuteDataset("SELECT sessionid FROM scanservicesstats order by sessionid");

            // An existing asset also needs its current groups; a new one has none, so dsGroups
            // keeps whatever the caller passed.
            if (current.Request["ACTION"] != "NEW")
            {
                // Names of the groups the asset is linked to, through tblAssetgroups joined to
                // tblADGroups, limited to isgroup = 1 rows with a non-empty PATH and leaving out
                // one named group.
                dsGroups = DB.ExecuteDataset("SELECT p.name FROM tblAssetgroups a, tblADGroups p WHERE p.id = a.groupid AND p.isgroup = 1 AND AssetID = @assetid AND PATH <> '' AND p.Name <> 'Ralvorix Servers' ORDER BY p.name",
                    DB.NewDBParameter("@assetid", current.Request["ASSETID"]));
                // A group with a non-empty displayname gets 1000 added to isgroup. This makes it
                // sort ahead of plain groups under "isgroup desc", for example 1 becomes 1001. act
                // is 1 for the groups the asset is in.
                dsAllGroups = DB.ExecuteDataset("SELECT id, name, spath, description, case when displayname is null or displayname = '' then isgroup else isgroup + 1000 end as isgroup, case when exists (SELECT 1 FROM tblAssetgroups a WHERE a.groupid = p.id AND a.assetid = @assetid) then 1 else 0 end as act FROM tblAdGroups p where name <> '' AND IsGroup = 1 ORDER BY isgroup desc, spath",
                    DB.NewDBParameter("@assetid", current.Request["ASSETID"]));
            }
            else
            {
                // For a new asset every named tblAdGroups row is listed, with no IsGroup filter
                // and no displayname boost, and act is fixed at 0 because nothing is linked yet.
                dsAllGroups = DB.ExecuteDataset("SELECT id, name, spath, description, isgroup, 0 as act FROM tblAdGroups p where name <> '' ORDER BY isgroup desc, spath");
            }

            // Maps the user's .NET date pattern to the picker's pattern; a format outside these
            // four cases leaves dateformat4Jquery with the caller's value.
            switch (User.Current().DateFormat)
            {
                // For example dd/MM/yyyy becomes dd/mm/yy: .NET MM (month) is the picker's mm, and
                // .NET yyyy is the picker's yy.
                case "dd/MM/yyyy": dateformat4Jquery = "dd/mm/yy"; break;
                case "MM/dd/yyyy": dateformat4Jquery = "mm/dd/yy"; break;
                // The picker's "yy" is a four-digit year and its "y" a two-digit one.
                case "dd/MM/yy": dateformat4Jquery = "dd/mm/y"; break;
                // The same year rule applies at the front: yyyy/MM/dd becomes yy/mm/dd.
                case "yyyy/MM/dd": dateformat4Jquery = "yy/mm/dd"; break;
            }


        }
        #endregion

        #region "Functions"
        /// <summary>
        /// Create path: returns false without writing anything when the duplicate check matches.
        /// Otherwise it inserts the tblAssets row, passes the new id back through newassetid,
        /// writes group links and the AssetCustom row under that id, and returns true.
        /// </summary>
        private static bool Update(HttpContext current, ref int newassetid)
        {

            // Duplicate check: looks for a tblAssets row whose ASSETNAME equals the name
            // getASSETID derives, whose assettype matches the fixed pattern and whose flag column
            // is NULL. For an "other" asset with serial S1 and tag T9 that name is S1_T9_other.
            if (DB.ExecuteDataset("SELECT assetid FROM tblassets WHERE ASSETNAME = @asn and assettype like 'no ip address' AND RALVORIX IS NULL",
                DB.NewDBParameter("@asn", getASSETID(current))).Rows.Count != 0) return false;

            // The new AssetID comes back through out newassetid, and the later inserts key on it.
            // assettype is 1 when isComputer is "yes" and 0 otherwise, iscomputer is fixed at 0,
            // and username gets a name from getASSETID. Text fields are HTML-decoded, so a posted
            // &amp; is stored as &, while IPADDRESS is stored raw next to its numeric form from
            // General.IPtoIPnumeric.
            DB.ExecuteInsert("INSERT INTO tblAssets (assetname, assettype, LOCKED, IPADDRESS, IPADDRESSN, CUSTOMTYPEID, lanswindows, iscomputer, username, lanswindowsdomain, KEY_, ASSETTAG, NOTES, lastchanged) VALUES " +
                                                               "(@ASSETNAME, @ASSETTYPE, @LOCKED, @IPADDRESS, @IPADDRESSN, @CUSTOMTYPEID, @win, 0, @username, '', @key_, @assettag, @notes, getutcdate())",
                out newassetid,
            DB.NewDBParameter("@ASSETNAME", current.Server.HtmlDecode(current.Request["ASSETNAME"])),
            DB.NewDBParameter("@ASSETTYPE", current.Request["isComputer"] == "yes" ? 1 : 0),
            DB.NewDBParameter("@IPADDRESS", current.Request["IPADDRESS"]),
            DB.NewDBParameter("@IPADDRESSN", General.IPtoIPnumeric(current.Request["IPADDRESS"])),
            DB.NewDBParameter("@CUSTOMTYPEID", current.Request["assettype"]),
            DB.NewDBParameter("@LOCKED", current.Request["isLocked"] == "yes" ? 1 : 0),
            DB.NewDBParameter("@NOTES", current.Server.HtmlDecode(current.Request["NOTES"])),
            DB.NewDBParameter("@win", current.Request["isWindows"] == "yes" ? 1 : 0),
            DB.NewDBParameter("@username", getASSETID(current)),
            DB.NewDBParameter("@key_", current.Server.HtmlDecode(current.Request["Serial number"])),
            DB.NewDBParameter("@assettag", current.Server.HtmlDecode(current.Request["Asset tag"]))
            );

            int i;
            // mappings is a comma-separated list of group ids. Each entry that int.Parse accepts
            // is linked to the new asset; a failed parse or a failed insert is swallowed and the
            // loop goes on, so "5,x,12" links groups 5 and 12. A missing mappings field links
            // nothing.
            if (current.Request["mappings"] != null)
                foreach (string j in current.Server.HtmlDecode(current.Request["mappings"]).Split(','))
                    try
                    {
                        i = int.Parse(j);
                        DB.ExecuteNonQuery("INSERT INTO tblAssetgroups (assetid, groupid) VALUES (@assetid, @groupid)",
                            DB.NewDBParameter("@assetid", newassetid),
                            DB.NewDBParameter("@groupid", i));
                    }
                    catch (Exception) { }


            // Creates the AssetCustom row for the new asset. Some form field names differ from
            // their columns: FDQN fills Fqdn, Sites fills Site, Driver company fills
            // AdapterVendor, Resolution fills VideomodeResolution and Scanserverscanid fills
            // Servernumber. Date fields go through DateFromString, so text not in the user's date
            // format is stored as NULL, and the three BIOS flags store 1 only for "yes".
            DB.ExecuteNonQuery("INSERT INTO AssetCustom ("
                                            +"[AssetID]"
                                            +",[ADName]"
                                            +",[Fqdn]"
                                            +",[Manufacturer]"
                                            +",[SystemModel]"
                                            +",[SystemType]"
                                            +",[SystemFamily]"
                                            +",[SystemVersion]"
                                            +",[SystemSKUNumber]"
                                            +",[Processortype]"
                                            +",[Processorspeed]"
                                            +",[Processorcount]"
                                            +",[totalram]"
                                            +",[Macaddresses]"
                                            +",[Domainrole]"
                                            +",[Bootconfiguration]"
                                            +",[Site]"
                                            +",[OS]"
                                            +" ,[LicenseStatus]"
                                            +",[ServicePack]"
                                            +",[InstallDate]"
                                            +",[BIOSManufacturer]"
                                            +" ,[BIOSDescription]"
                                            +",[BIOSReleaseDate]"
                                            +",[BIOSVersion]"
                                            +",[PrimaryUser]"
                                            +",[LocalAdministratorsGroup]"
                                            +",[AdapterVendor]"
                                            +",[VRamAmount]"
                                            +",[VideomodeDescription]"
                                            +",[DriverDate]"
                                            +",[DriverVersion]"
                                            +",[DedicatedGraphicsMemory]"
                                            +",[VideomodeResolution]"
                                            +",[BiosUpdated]"
                                            +",[BiosSign]"
                                            +",[BiosReconfirmed]"
                                            +",[scanserver]"
                                            +",[OSComment]"
                                            +",[Servernumber])"
                                            +" VALUES (@assetid" // 1
                                            +",@ADName" // 2
                                            +",@Fqdn" // 3
                                            +",@Manufacturer" // 4
                                            +",@SystemModel" // 5
                                            +",@SystemType" // 6
                                            +",@SystemFamily" // 7
                                            +",@SystemVersion" // 8
                                            +",@SystemSKUNumber" // 9
                                            +",@Processortype" // 10
                                            +",@Processorspeed" // 11
                                            +",@Processorcount" // 12
                                            +",@totalram" // 13
                                            +",@Macaddresses" // 14
                                            +",@Domainrole" // 15
                                            +",@Bootconfiguration" // 16
                                            +",@Site" // 17
                                            +",@OS" // 18
                                            +",@LicenseStatus" // 19
                                            +",@ServicePack" // 20
                                            +",@InstallDate" // 21
                                            +",@BIOSManufacturer" // 22
                                            +" ,@BIOSDescription" // 23
                                            +",@BIOSReleaseDate" // 24
                                            +",@BIOSVersion" // 25
                                            +",@PrimaryUser" // 26
                                            +",@LocalAdministratorsGroup" // 27
                                            +",@AdapterVendor" // 28
                                            +",@VRamAmount" // 29
                                            +",@VideomodeDescription" // 30
                                            +",@DriverDate" // 31
                                            +",@DriverVersion" // 32
                                            +",@DedicatedGraphicsMemory" // 33
                                            +",@VideomodeResolution" // 34
                                            +",@BiosUpdated" // 35
                                            +",@BiosSign" // 36
                                            +",@BiosReconfirmed" // 37
                                            +",@scanserver" // 38
                                            +",@OSComment" // 39
                                            +",@Servernumber" // 40
                                            +")",
                DB.NewDBParameter("@ASSETID", newassetid),
                DB.NewDBParameter("@ADName", current.Request["ADName"]),
                DB.NewDBParameter("@Fqdn", current.Server.HtmlDecode(current.Request["FDQN"])),
                DB.NewDBParameter("@Manufacturer", current.Server.HtmlDecode(current.Request["Manufacturer"])),
                DB.NewDBParameter("@SystemModel", current.Server.HtmlDecode(current.Request["System model"])),
                DB.NewDBParameter("@SystemType", current.Server.HtmlDecode(current.Request["System type"])),
                DB.NewDBParameter("@SystemFamily", current.Server.HtmlDecode(current.Request["System family"])),
                DB.NewDBParameter("@SystemVersion", current.Server.HtmlDecode(current.Request["System version"])),
                DB.NewDBParameter("@SystemSKUNumber", current.Server.HtmlDecode(current.Request["System SKU number"])),
                DB.NewDBParameter("@Processortype", current.Server.HtmlDecode(current.Request["Processor type"])),
                DB.NewDBParameter("@Processorspeed", current.Server.HtmlDecode(current.Request["Processor speed"])),
                DB.NewDBParameter("@Processorcount", current.Server.HtmlDecode(current.Request["Processor count"])),
                DB.NewDBParameter("@totalram", current.Server.HtmlDecode(current.Request["Total RAM"])),
                DB.NewDBParameter("@Macaddresses", current.Server.HtmlDecode(current.Request["MACAddresses"])),
                DB.NewDBParameter("@Domainrole", current.Server.HtmlDecode(current.Request["Domain role"])),
                DB.NewDBParameter("@Bootconfiguration", current.Server.HtmlDecode(current.Request["Boot configuration"])),
                DB.NewDBParameter("@Site", current.Server.HtmlDecode(current.Request["Sites"])),
                DB.NewDBParameter("@OS", current.Server.HtmlDecode(current.Request["Operating system"])),
                DB.NewDBParameter("@LicenseStatus", current.Server.HtmlDecode(current.Request["License status"])),
                DB.NewDBParameter("@ServicePack", current.Server.HtmlDecode(current.Request["Service pack"])),
                DB.NewDBParameter("@InstallDate", DateFromString(current.Request["Installation date"])),
                DB.NewDBParameter("@BIOSManufacturer", current.Server.HtmlDecode(current.Request["BIOS Manufacturer"])),
                DB.NewDBParameter("@BIOSDescription", current.Server.HtmlDecode(current.Request["BIOS Description"])),
                DB.NewDBParameter("@BIOSReleaseDate", DateFromString(current.Request["BIOS Release date"])),
                DB.NewDBParameter("@BIOSVersion", current.Server.HtmlDecode(current.Request["BIOS Version"])),
                DB.NewDBParameter("@PrimaryUser", current.Server.HtmlDecode(current.Request["Primary user"])),
                DB.NewDBParameter("@LocalAdministratorsGroup", current.Server.HtmlDecode(current.Request["Local Administrators group"])),
                DB.NewDBParameter("@AdapterVendor", current.Server.HtmlDecode(current.Request["Driver company"])),
                DB.NewDBParameter("@VRamAmount", current.Server.HtmlDecode(current.Request["Video memory"])),
                DB.NewDBParameter("@VideomodeDescription", current.Server.HtmlDecode(current.Request["Videomode description"])),
                DB.NewDBParameter("@ASSETNAME", current.Server.HtmlDecode(current.Request["ASSETNAME"])),
                DB.NewDBParameter("@key_", current.Server.HtmlDecode(current.Request["Serial number"])),
                DB.NewDBParameter("@IPADDRESS", current.Request["IPADDRESS"]),
                DB.NewDBParameter("@PurchaseDate", DateFromString(current.Request["Purchase date"])),
                DB.NewDBParameter("@DriverDate", DateFromString(current.Request["Driver date"])),
                DB.NewDBParameter("@DriverVersion", current.Server.HtmlDecode(current.Request["Driver version"])),
                DB.NewDBParameter("@DedicatedGraphicsMemory", current.Server.HtmlDecode(current.Request["Dedicated graphics memory"])),
                DB.NewDBParameter("@VideomodeResolution", current.Server.HtmlDecode(current.Request["Resolution"])),
                DB.NewDBParameter("@WarrantyDate", DateFromString(current.Request["Warranty date"])),
                DB.NewDBParameter("@BiosUpdated", current.Request["BIOS Updated"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@BiosSign", current.Request["BIOS Sign"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@BiosReconfirmed", current.Request["BIOS Reconfirmed"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@Virtual", current.Request["Virtual machine"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@Portable", current.Request["Portable"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@scanserver", current.Server.HtmlDecode(current.Request["Ralvorix server"])),
                DB.NewDBParameter("@OSComment", current.Server.HtmlDecode(current.Request["OSComment"])),
                DB.NewDBParameter("@Servernumber", current.Request["Scanserverscanid"])
                );

            // Reaching this line means every write returned without throwing; Load needs this true
            // before it redirects to the new asset.
            return true;
        }

        /// <summary>
        /// Edit path for the asset whose id is posted as ASSETID. Group and parent links are only
        /// added here, never removed, so links left out of the post stay in the database. An
        /// ASSETID that int.Parse rejects is swallowed in the link loops but throws at the
        /// AssetCustom update and stops the save.
        /// </summary>
        private static void Update(HttpContext current)
        {
            if (current.Request["mappings"] != null)
                foreach (string j in current.Server.HtmlDecode(current.Request["mappings"]).Split(','))
                    try
                    {
                        // ASSETID is parsed again for every entry; if it is missing or not a
                        // number, the FormatException is caught like a bad entry, so no link is
                        // written.
                        int i = int.Parse(current.Request["ASSETID"]);
                        int k = int.Parse(j);
                        // An entry of 0 is skipped without a query, so "0,7" links only group 7.
                        if (k == 0) continue;
                        DB.ExecuteNonQuery("INSERT INTO tblAssetgroups (assetid, groupid) VALUES (@assetid, @groupid)",
                            DB.NewDBParameter("@assetid", i),
                            DB.NewDBParameter("@groupid", k));
                    }
                    catch (Exception) { }

            // PASSETMAP is a comma-separated list of parent AssetIDs, read without HTML decoding.
            // Each parsed id gets a tblAssetRelations row stamped with the current UTC time.
            if (current.Request["PASSETMAP"] != null)
                foreach (string j in current.Request["PASSETMAP"].Split(','))
                    try
                    {
                        int i = int.Parse(current.Request["ASSETID"]);
                        int k = int.Parse(j);
                        // The @groupid parameter carries the parent asset id into parentassetid; a
                        // parse or insert failure is swallowed for that entry only.
                        DB.ExecuteNonQuery("	INSERT INTO tblAssetRelations (assetid, parentassetid, last_seen)" +
                                           "	VALUES (@assetid, @groupid, getutcdate())",
                        DB.NewDBParameter("@assetid", i),
                        DB.NewDBParameter("@groupid", k));
                    }
                    catch (Exception) { }

            // Rewrites the AssetCustom row from the form with the same field-to-column mapping as
            // the create path. It also sets scanservice, WLANSSID, WLANRadioType, ChannelSet,
            // PhysicalLocation, AgentVersion, AssetScriptVersion and ScanExecutable to empty and
            // LastBootUpTime to a fixed literal, so saving clears those values. When no row has
            // this AssetID, the UPDATE changes nothing and no row is created.
            DB.ExecuteNonQuery("UPDATE AssetCustom SET ADName = @ADName, Fqdn = @Fqdn, SystemModel = @SystemModel, Processortype = @Processortype, Processorspeed = @Processorspeed, Processorcount = @Processorcount, Domainrole = @Domainrole, Bootconfiguration = @Bootconfiguration, SystemType = @SystemType, scanservice = '', WLANSSID = '', WLANRadioType = '', ChannelSet = '', PhysicalLocation = '', Site = @Site, OS = @OS, SystemFamily = @SystemFamily, SystemVersion = @SystemVersion, SystemSKUNumber = @SystemSKUNumber, Macaddresses = @Macaddresses, TotalRAM = @totalram, LicenseStatus = @LicenseStatus, ServicePack = @ServicePack, BIOSManufacturer = @BIOSManufacturer, BIOSDescription = @BIOSDescription, BIOSReleaseDate = @BIOSReleaseDate, BIOSVersion = @BIOSVersion, PrimaryUser = @PrimaryUser, LocalAdministratorsGroup = @LocalAdministratorsGroup, AdapterVendor = @AdapterVendor, VRamAmount = @VRamAmount, VideomodeDescription = @VideomodeDescription, DriverDate = @DriverDate, DriverVersion = @DriverVersion, DedicatedGraphicsMemory = @DedicatedGraphicsMemory, VideomodeResolution = @VideomodeResolution, BiosUpdated = @BiosUpdated, BiosSign = @BiosSign, BiosReconfirmed = @BiosReconfirmed, Manufacturer = @Manufacturer, Scanserver = @scanserver, AgentVersion = '', AssetScriptVersion = '', ScanExecutable = '', InstallDate = @InstallDate, LastBootUpTime = '1/1/2000', OSComment = @OSComment, Servernumber = @Servernumber WHERE AssetID = @ASSETID",
                DB.NewDBParameter("@ASSETID", int.Parse(current.Request["ASSETID"])),
                    DB.NewDBParameter("@ADName", current.Request["ADName"]),
                    DB.NewDBParameter("@Fqdn", current.Server.HtmlDecode(current.Request["FDQN"])),
                    DB.NewDBParameter("@Manufacturer", current.Server.HtmlDecode(current.Request["Manufacturer"])),
                    DB.NewDBParameter("@SystemModel", current.Server.HtmlDecode(current.Request["System model"])),
                    DB.NewDBParameter("@SystemType", current.Server.HtmlDecode(current.Request["System type"])),
                    DB.NewDBParameter("@SystemFamily", current.Server.HtmlDecode(current.Request["System family"])),
                    DB.NewDBParameter("@SystemVersion", current.Server.HtmlDecode(current.Request["System version"])),
                    DB.NewDBParameter("@SystemSKUNumber", current.Server.HtmlDecode(current.Request["System SKU number"])),
                    DB.NewDBParameter("@Processortype", current.Server.HtmlDecode(current.Request["Processor type"])),
                    DB.NewDBParameter("@Processorspeed", current.Server.HtmlDecode(current.Request["Processor speed"])),
                    DB.NewDBParameter("@Processorcount", current.Server.HtmlDecode(current.Request["Processor count"])),
                    DB.NewDBParameter("@totalram", current.Server.HtmlDecode(current.Request["Total RAM"])),
                    DB.NewDBParameter("@Macaddresses", current.Server.HtmlDecode(current.Request["MACAddresses"])),
                    DB.NewDBParameter("@Domainrole", current.Server.HtmlDecode(current.Request["Domain role"])),
                    DB.NewDBParameter("@Bootconfiguration", current.Server.HtmlDecode(current.Request["Boot configuration"])),
                    DB.NewDBParameter("@Site", current.Server.HtmlDecode(current.Request["Sites"])),
                    DB.NewDBParameter("@OS", current.Server.HtmlDecode(current.Request["Operating system"])),
                    DB.NewDBParameter("@LicenseStatus", current.Server.HtmlDecode(current.Request["License status"])),
                    DB.NewDBParameter("@ServicePack", current.Server.HtmlDecode(current.Request["Service pack"])),
                    DB.NewDBParameter("@BIOSManufacturer", current.Server.HtmlDecode(current.Request["BIOS Manufacturer"])),
                    DB.NewDBParameter("@BIOSDescription", current.Server.HtmlDecode(current.Request["BIOS Description"])),
                    DB.NewDBParameter("@BIOSReleaseDate", DateFromString(current.Request["BIOS Release date"])),
                    DB.NewDBParameter("@BIOSVersion", current.Server.HtmlDecode(current.Request["BIOS Version"])),
                    DB.NewDBParameter("@PrimaryUser", current.Server.HtmlDecode(current.Request["Primary user"])),
                    DB.NewDBParameter("@LocalAdministratorsGroup", current.Server.HtmlDecode(current.Request["Local Administrators group"])),
                    DB.NewDBParameter("@AdapterVendor", current.Server.HtmlDecode(current.Request["Driver company"])),
                    DB.NewDBParameter("@VRamAmount", current.Server.HtmlDecode(current.Request["Video memory"])),
                    DB.NewDBParameter("@VideomodeDescription", current.Server.HtmlDecode(current.Request["Videomode description"])),
                    DB.NewDBParameter("@ASSETNAME", current.Server.HtmlDecode(current.Request["ASSETNAME"])),
                    DB.NewDBParameter("@key_", current.Server.HtmlDecode(current.Request["Serial number"])),
                    DB.NewDBParameter("@IPADDRESS", current.Request["IPADDRESS"]),
                    DB.NewDBParameter("@InstallDate", DateFromString(current.Request["Installation date"])),
                    DB.NewDBParameter("@PurchaseDate", DateFromString(current.Request["Purchase date"])),
                    DB.NewDBParameter("@DriverDate", DateFromString(current.Request["Driver date"])),
                    DB.NewDBParameter("@DriverVersion", current.Server.HtmlDecode(current.Request["Driver version"])),
                    DB.NewDBParameter("@DedicatedGraphicsMemory", current.Server.HtmlDecode(current.Request["Dedicated graphics memory"])),
                    DB.NewDBParameter("@VideomodeResolution", current.Server.HtmlDecode(current.Request["Resolution"])),
                    DB.NewDBParameter("@Servernumber", current.Server.HtmlDecode(current.Request["Scanserverscanid"])),
                    DB.NewDBParameter("@WarrantyDate", DateFromString(current.Request["Warranty date"])),
                    DB.NewDBParameter("@scanserver", current.Server.HtmlDecode(current.Request["Ralvorix server"])),
                    DB.NewDBParameter("@OSComment", current.Server.HtmlDecode(current.Request["OSComment"])),
                    DB.NewDBParameter("@BiosUpdated", current.Request["BIOS Updated"] == "yes" ? 1 : 0),
                    DB.NewDBParameter("@BiosSign", current.Request["BIOS Sign"] == "yes" ? 1 : 0),
                    DB.NewDBParameter("@BiosReconfirmed", current.Request["BIOS Reconfirmed"] == "yes" ? 1 : 0),
                    DB.NewDBParameter("@Virtual", current.Request["Virtual machine"] == "yes" ? 1 : 0),
                    DB.NewDBParameter("@Portable", current.Request["Portable"] == "yes" ? 1 : 0));

            // Rewrites the main tblAssets row with the same field rules as the create insert and
            // stamps lastchanged with the UTC time; username changes only through the step below.
            DB.ExecuteNonQuery("UPDATE TblAssets SET ASSETNAME = @ASSETNAME, assettype = @ASSETTYPE, lanswindows = @win, LOCKED = @LOCKED, IPADDRESS = @IPADDRESS, IPADDRESSN = @IPADDRESSN, CUSTOMTYPEID = @CUSTOMTYPEID, NOTES = @NOTES, key_ = @key_, assettag = @assettag, lastchanged = getutcdate() WHERE ASSETID = @ASSETID",
                DB.NewDBParameter("@ASSETNAME", current.Server.HtmlDecode(current.Request["ASSETNAME"])),
                DB.NewDBParameter("@ASSETTYPE", current.Request["isComputer"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@IPADDRESS", current.Request["IPADDRESS"]),
                DB.NewDBParameter("@IPADDRESSN", General.IPtoIPnumeric(current.Request["IPADDRESS"])),
                DB.NewDBParameter("@CUSTOMTYPEID", current.Request["assettype"]),
                DB.NewDBParameter("@LOCKED", current.Request["isLocked"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@NOTES", current.Server.HtmlDecode(current.Request["NOTES"])),
                DB.NewDBParameter("@win", current.Request["isWindows"] == "yes" ? 1 : 0),
                DB.NewDBParameter("@ASSETID", int.Parse(current.Request["ASSETID"])),
                 DB.NewDBParameter("@key_", current.Server.HtmlDecode(current.Request["Serial number"])),
                  DB.NewDBParameter("@assettag", current.Server.HtmlDecode(current.Request["Asset tag"])));

            // username is recomputed only for an "other" asset, so it follows edits to the serial
            // number or asset tag: serial S1 and tag T9 give S1_T9_other.
            if (current.Request["assettype"] == "other")
            {
                DB.ExecuteNonQuery("UPDATE TblAssets SET username = @asn WHERE AssetID = @assetid",
                     DB.NewDBParameter("@asn", getASSETID(current)),
                     DB.NewDBParameter("@assetid", int.Parse(current.Request["ASSETID"])));
            }
        }

        /// <summary>
        /// Reformats any date text that DateTime.TryParse accepts under the current culture into
        /// the user's DateFormat followed by HH:mm:ss; with DateFormat dd/MM/yyyy the pattern
        /// becomes dd/MM/yyyy HH:mm:ss. Text that does not parse, null included, gives an empty
        /// string.
        /// </summary>
        public static string FormatDateTime(string date)
        {
            DateTime dateval;
            if (DateTime.TryParse(date, out dateval))
            {
                return string.Format("{0:" + User.Current().DateFormat + " HH:mm:ss}", dateval);
            }
            return string.Empty;
        }

        /// <summary>
        /// Turns a posted date into a value for a DB parameter: the text must match
        /// User.Current().DateFormat exactly, read with the invariant culture. Anything else, null
        /// and empty included, becomes DBNull.Value, so the column is stored as NULL. With
        /// DateFormat dd/MM/yyyy, text in year-first order is rejected rather than guessed.
        /// </summary>
        private static object DateFromString(string date)
        {
            DateTime dateTime;
            if (DateTime.TryParseExact(date, User.Current().DateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.AdjustToUniversal, out dateTime))
            {
                return dateTime;
            }
            else
            {
                return DBNull.Value;
            }
        }

        /// <summary>
        /// Derives the name used as ASSETNAME in the duplicate check and as username, in order: an
        /// "other" asset gives serial_tag_other; otherwise a new asset whose IPADDRESS is not the
        /// empty string gives IPADDRESS_other; anything else gets a fresh Guid string, which
        /// differs on every call.
        /// </summary>
        private static string getASSETID(HttpContext current)
        {
            if (current.Request["assettype"] == "other")
            {
                // A missing serial or tag adds nothing to the string, so with only tag T9 the name
                // is _T9_other.
                return current.Request["Serial number"] + "_" + current.Request["Asset tag"] + "_other";
            }
            // A missing IPADDRESS field is null, which passes the != string.Empty test, so the
            // result is just _other.
            if (current.Request["ACTION"] == "NEW" && current.Request["IPADDRESS"] != string.Empty)
            {
                return current.Request["IPADDRESS"] + "_other";
            }
            return Guid.NewGuid().ToString();
        }
        #endregion
    }
}
