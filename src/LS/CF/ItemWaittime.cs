/*
 * Fills a caller-supplied dictionary that maps fixed keys to arrays of wait-time names, then makes
 * sure tlkpWaittime has its newer columns and returns all of its rows. The dictionary is built
 * entirely in code and the table entirely from the database, and nothing here links the two,
 * though three of the names match the columns the SQL adds. Both results come back through the ref
 * parameters for the caller to read after Load returns. Every key goes in through Add, so each
 * dictionary can be passed only once.
 */
using System.Data;
using System.Linq;
using System.Web;
using System.Collections.Generic;

namespace LS.CF
{
    public static class ItemWaittime
    {
        /// <summary>
        /// waitinfo must already exist and must not hold any of the keys below, since
        /// Dictionary.Add throws ArgumentException on a duplicate key. Only waittime is reassigned;
        /// the caller's dictionary is filled in place.
        /// </summary>
        public static void Load(ref DataTable waittime, ref Dictionary<string, string[]> waitinfo)
        {
            // Each array ends with an empty string, so a four-element array here holds three names
            // plus that trailing blank.
            waitinfo.Add("Scan_OakleyAssetTagServer",
                new string[] { "waittime","filecheckup", "file_url", "" });
            // This entry and the next have five elements, four names plus the blank. They are the
            // only arrays longer than four, and both end with the three column names the SQL below
            // creates when missing.
            waitinfo.Add("Scan_Filewarranty",
                new string[] { "waittime", "filecheckupAssetsTechUrl", "Assets_warrantybyAssetTechUrl", "Assets_warrantyUpdatedbyAssetTechUrl", "" });
            // Differs from the entry above only in its first name.
            waitinfo.Add("Scan_WarrantyUpdatedByAssetTech",
                new string[] { "waitwarranty", "filecheckupAssetsTechUrl", "Assets_warrantybyAssetTechUrl", "Assets_warrantyUpdatedbyAssetTechUrl", "" });
            waitinfo.Add("Scan_OakleyAssetTagServerONLY",
                new string[] { "powerfullbiosTime", "savebiosTime", "fileTime", "" });
            waitinfo.Add("Scan_OakleyAssetTagnagentServer",
                new string[] { "pcbackupAssetTag_usingNagent", "pcbackupAssetTag_usingNagent2", "pcbackupAssetTag_usingNagent4", "" });
            waitinfo.Add("Scan_OakleyAssetTagnagentServerONLY",
                new string[] { "nAgentOAksleyupdateServer","nAgentOAksleyTag_ONLY2","nAgentOAksleyTag_ONLY3","" });
            waitinfo.Add("Scan_RemoteWMI",
                new string[] { "WMItime1", "WMItime2", "WMIWarrantyServerFiletime", "" });
            waitinfo.Add("Scan_RemoteWMIscript",
                new string[] { "remoteWMIScriptTime1", "remoteWMIScriptTime3", "remoteWMIscriptShellTime4", "" });
            waitinfo.Add("Scan_unwarrantyVersion",
                new string[] { "unwarrantyTime", "unwarrantyPCversionTime", "unwarrantyversionRemoveTime", "" });
            waitinfo.Add("Scan_PC_LastLogonUsernamenagent",
                new string[] { "lastLogonUsersusingNagenttime1", "lastLogonUsersusingNagenttime2", "lastLogonUsersusingNagenttime3", "" });
            waitinfo.Add("Scan_AssetTagexstendeDescription",
                new string[] { "AssettagexstendeDescription_Time1", "AssettagexstendeDescription_Time2", "AssettagexstendeDescription_PCMSTime", "" });
            waitinfo.Add("Scan_AssetTagexstendeDescriptionpcmsoly",
                new string[] { "NagenTagexstendeDescriptionpcmsoly", "NagenTagexstendeDescriptionpcmsoly2", "NagenTagexstendeDescriptionpcmsoly3", "" });

            waitinfo.Add("Scan_hddserialnagent",
                new string[] { "nagentsererialNumbertime1", "nagentsererialNumbertime2", "nagentsererialNumbertime3", "" });
            // From here the keys no longer carry the Scan_ prefix. The default comparer is
            // case-sensitive, so a lookup must match a key's spelling and case exactly.
            waitinfo.Add("Network",
                new string[] { "robocopyLogTime", "robocopyTime", "networkTime", "" });
            waitinfo.Add("I",
                new string[] { "pingTime", "NetTime", "webPingTime", "" });
            // ipsettingApplytime appears twice in this array, at positions 1 and 2.
            waitinfo.Add("UploadedIPRange",
                new string[] { "LanplanTime", "ipsettingApplytime", "ipsettingApplytime", "" });
            waitinfo.Add("SubDisplay-ips",
                new string[] { "lanplanConvertToDbTime", "lanplanapplyTime", "NetworkConvertToDbTime", "" });
            // This array and the next are identical in content but are separate instances, so
            // changing one leaves the other as it is.
            waitinfo.Add("DisplayIPscans2",
                new string[] { "wmiPingtime", "ipsc2_filewarranty", "ipsc2_wmiwarranty", "" });
            waitinfo.Add("DisplayIPscanscustom",
                new string[] { "wmiPingtime", "ipsc2_filewarranty", "ipsc2_wmiwarranty", "" });
            // Shares its first two names with the two entries above; only the third differs.
            waitinfo.Add("DisplayIPscanscustomScan",
                new string[] { "wmiPingtime", "ipsc2_filewarranty", "wmiWarrantyGetSerialTime", "" });
            // Its names carry a _main suffix and are not shared with the entries above.
            waitinfo.Add("DisplayMainscan",
                new string[] { "ipsc2_filewarranty_main", "ipsc2_wmiwarranty_main", "wmiwarrantyGetSerialTime_main", "" });
            waitinfo.Add("DisplayIPscans2agent",
                new string[] { "wmiPingtime_ipsc2Agent", "ipsc2Agent_filewarranty", "ipsc2Agent_wmi", "" });
            // wmiPingtime now heads a fourth array; a name may appear under several keys.
            waitinfo.Add("DisplayIPscanswinmgmts",
                new string[] { "wmiPingtime", "wmiwarrantyGetSerialTime", "wipsc1process_wmiwarrantyGetSerialTime", "" });
            // DisplayIPscans and DisplayIPscan further down differ by one letter and are separate
            // keys.
            waitinfo.Add("DisplayIPscans",
                new string[] { "pingTime", "Ipscanfileprocess", "ipscanpsexectime", "" });
            waitinfo.Add("logonuseripscan",
                new string[] { "logonusingIpscantime1", "logonusingIpscantime2", "logonusingIpscantime3", "" });
            waitinfo.Add("DisplayIPscanscustomNagentlogon",
                new string[] { "lastlogondCollectTime", "lastLogonUsersUsingNagentCollectTime", "lastLogongeterateUpdateTime", "" });
            waitinfo.Add("DisplayIPscanscustomNagentLastlogonDate",
                new string[] { "lastlogondCollectTimenagent", "lastLogonDateUsernagent_Nagent2", "lastLogonDateUsernagentupdateTime", "" });
            waitinfo.Add("DisplayIPscanscustomNagent",
                new string[] { "collectinfofromnagent2", "nagentRprocesTime", "nagentcleantime", "" });
            waitinfo.Add("AssetMeasurement",
                new string[] { "clearTime", "insertTime", "lastSeenTime", "" });

            waitinfo.Add("userdataDownload",
                new string[] { "userdomainfileTime", "userDomainQuertyTime", "userDomainInserttime", "" });
            // DisplayIPscanswinmgmts uses the same wmiwarrantyGetSerialTime, while
            // DisplayIPscanscustomScan spells it wmiWarrantyGetSerialTime. As strings, the two
            // differ in case.
            waitinfo.Add("DisplayIPscan",
                new string[] { "pollTime", "ipsc1_wmiwarranty", "wmiwarrantyGetSerialTime", "" });
            waitinfo.Add("waitsccmFile",
                new string[] { "SCCMpollTime", "SCCMpolltimeMakefile", "SCCMpolltimeupdate1", "" });
            waitinfo.Add("fileupdate",
                new string[] { "SCCMfileInserttime", "SCCMfilebackuptime", "SCCMfileupdateQuerytime1", "" });
            waitinfo.Add("customreport",
                new string[] { "customreportMYSQLTime", "customreportQSLTime", "customreportsqlsvverfiletime", "" });
            waitinfo.Add("sccmremoteScriptFile",
                new string[] { "SCCMremoteScriptpolltime1", "SCCMremoteScriptpolltimeFileCheck", "SCCMremoteScriptpolltimescideExecute", "" });
            waitinfo.Add("sccmremoteScript",
                new string[] { "SCCMScripttime1", "SCCMScripttime2", "SCCMScripttime3", "" });
            waitinfo.Add("sccmOwnersSync",
                new string[] { "SCCMownerSynctime1", "SCCMownerSynctime2", "SCCMownerSynctime3", "" });
            // Its names continue the numbering of sccmOwnersSync, with suffixes 4 to 6.
            waitinfo.Add("sccmOwnersSync2",
                new string[] { "SCCMownerInserttime4", "SCCMownerSynctime5", "SCCMownerSynctime6", "" });
            waitinfo.Add("LANSSLdbserver",
                new string[] { "sslTime1", "sslTime2", "sslTime3", "" });
            waitinfo.Add("LANSSLnodbserver",
                new string[] { "sslnoTime1", "sslnoTime2", "sslnoTime3", "" });
            waitinfo.Add("AssetTagexstendeDescriptionDB",
                new string[] { "NotagenRAMSerialtime1", "NagenRAMSerialtime2", "NagenRAMSerialtime3", "" });
            // Its names match those of the entry above with the time part removed.
            waitinfo.Add("AssetTagexstendeDescriptionFreeAssets",
                new string[] { "NotagenRAMSerial", "NagenRAMSerial2", "NagenRAMSerial3", "" });
            // fieldupdate and fileupdate above are distinct keys that differ by one letter.
            waitinfo.Add("fieldupdate",
                new string[] { "SCCMfieldInserttime", "SCCMfieldupdateqery1", "SCCMfieldupdateqery2", "" });
            waitinfo.Add("SCCMCollections",
                new string[] { "SCCMCollectionsQuerytime1", "SCCMCollectionsQuerytime2", "SCCMCollectionsQuerytime3", "" });
            waitinfo.Add("SCCMCollectionsmachine",
                new string[] { "SCCMCollectionstime2", "SCCMCollectionstime3", "SCCMCollectionsUpdateTime4", "" });
            waitinfo.Add("WindowsdomainUpdate",
                new string[] { "updatewindowsdomain", "updatewindowsdomainOU", "updatewindowsdomainXML", "" });
            waitinfo.Add("updateAssettag",
                new string[] { "updateAssettagADtime", "updateAssettagADVerificationtime1", "updateAssettagADVerificationtime2", "" });
            // These names are numbered in descending order, 4 then 3 then 2.
            waitinfo.Add("LocalAgent_DownloadWindowsDomain",
                new string[] { "AgentDownloadWindowsDomain4", "AgentDownloadWindowsDomain3", "AgentDownloadWindowsDomain2", "" });
            waitinfo.Add("adReportOUglobalcatSelection",
                new string[] { "ADOUselectionTime1", "ADOUselectionTime2", "ADOUselectionTime3", "" });
            waitinfo.Add("conncetoAD",
                new string[] { "ADDomainsconnectIntroductionTime", "ADDomainsconnecttime1", "ADDomainsconnecttime2", "" });
            waitinfo.Add("ADswindowsDomain",
                new string[] { "winADconnectTime1", "winADconnectTime2", "winADconnectTime3", "" });
            waitinfo.Add("customADReport",
                new string[] { "getdataTime", "getdataTime2", "getreportTime3", "" });
            waitinfo.Add("pcinfonegativesettingYes",
                new string[] { "negativesettingYesupdateTme", "negativesettingYesupdateTme2", "negativesettingYesupdateTme3", "" });
            waitinfo.Add("pcinfonegativesettingNo",
                new string[] { "negativesettingNoupdateTme", "negativesettingNoupdateTme2", "negativesettingNoupdateTme3", "" });
            waitinfo.Add("pcstatusmark",
                new string[] { "pcstatusmarkresultTime", "pcstatusmarkresultTime2", "pcstatusmarkResultTime3", "" });
            waitinfo.Add("schedulemail",
                new string[] { "sendmailfilequertime", "sendmailmysqlreptime", "sendmailsqlsevertime", "" });
            // From here each array holds one name, then two string.Empty slots and the trailing
            // blank. string.Empty equals the empty literal, so these are still four elements,
            // three of them empty.
            waitinfo.Add("RalvoRixadd",
                new string[] { "deletePreviousRalvorix", string.Empty, string.Empty, "" });
            waitinfo.Add("LSNetworkProcessAll",
                new string[] { "detectSiteNodeTime1", string.Empty, string.Empty, "" });
            waitinfo.Add("LSNetworkProcessCompiledNow",
                new string[] { "detectNow_LSnetwork1time", string.Empty, string.Empty, "" });
            // Each cleanup entry pairs its key with a single name formed by appending Time to that
            // key, for example cleanupHistory to cleanupHistoryTime.
            waitinfo.Add("cleanupHistory",
                new string[] { "cleanupHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupEventlog",
                new string[] { "cleanupEventlogTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupScanErrors",
                new string[] { "cleanupScanErrorsTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupLogonHistory",
                new string[] { "cleanupLogonHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupSoftwareHistory",
                new string[] { "cleanupSoftwareHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupDeviceHistory",
                new string[] { "cleanupDeviceHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupPrinterHistory",
                new string[] { "cleanupPrinterHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupUserHistory",
                new string[] { "cleanupUserHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupSiteHistory",
                new string[] { "cleanupSiteHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupAlertHistory",
                new string[] { "cleanupAlertHistoryTime", string.Empty, string.Empty, "" });
            waitinfo.Add("cleanupReportHistory",
                new string[] { "cleanupReportHistoryTime", string.Empty, string.Empty, "" });

            // The batch checks only for filecheckupAssetsTechUrl. When that column is missing, all
            // four columns are added together; when it exists, the whole block is skipped and the
            // others are taken as present. Adding a NOT NULL column with a default fills existing
            // rows with 1, and the IDENTITY column numbers existing rows from 1. SQL Server allows
            // one identity column per table, so the block fails if tlkpWaittime already has one.
            // The final SELECT runs either way, and its rows become waittime.
            waittime = DB.ExecuteDataset(@"
           IF NOT EXISTS(SELECT [name] FROM sys.columns WHERE [name] = N'filecheckupAssetsTechUrl' AND [object_id] = OBJECT_ID(N'tlkpWaittime'))
		    BEGIN
                ALTER TABLE tlkpWaittime ADD waittimeUUID INT IDENTITY(1,1);
                ALTER TABLE tlkpWaittime ADD filecheckupAssetsTechUrl bigint NOT NULL DEFAULT '1';
                ALTER TABLE tlkpWaittime ADD Assets_warrantybyAssetTechUrl bigint NOT NULL DEFAULT '1';
                ALTER TABLE tlkpWaittime ADD Assets_warrantyUpdatedbyAssetTechUrl bigint NOT NULL DEFAULT '1';
		    END;
            SELECT * from tlkpWaittime");
        }
    }
}
