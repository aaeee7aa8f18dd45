-- The console's database: the tables the pages read and write, the named statements (objects) and the
-- seed rows a first visit needs. Types are SQL Server's; the SQL Server Compact stand-in maps them.

-- Named statements: what the code calls by name.
CREATE TABLE objects (name nvarchar(255) COLLATE NOCASE PRIMARY KEY, sqlstatement ntext);

-- Settings, licence and database version
CREATE TABLE SETTINGS (LICENSEKEY nvarchar(4000) NOT NULL DEFAULT '', UpdateCheck bit NOT NULL DEFAULT 0);
INSERT INTO SETTINGS (LICENSEKEY, UpdateCheck) VALUES ('', 0);
CREATE TABLE dbstruct (dbversion int, type int);
INSERT INTO dbstruct (dbversion, type) VALUES (50, 3);
CREATE TABLE Sys_ScheduledReports (id INTEGER PRIMARY KEY, Status int);
CREATE TABLE sys_webRoles (Name nvarchar(4000), WebRole int);
CREATE TABLE tblADusers (Username nvarchar(255) COLLATE NOCASE, Userdomain nvarchar(255) COLLATE NOCASE, DisplayName nvarchar(255));
INSERT INTO objects VALUES ('spGetSettings', 'SELECT * FROM SETTINGS');
INSERT INTO objects VALUES ('zpClientsGetDisplayname', 'SELECT DisplayName FROM tblADusers WHERE Username = @UserID AND Userdomain = @userDomain');
INSERT INTO objects VALUES ('prefsGetDateFormat', 'SELECT DateFormat FROM uws_preferences WHERE UserLogin = @UserID');

-- User preferences, made on a user's first visit; PageID is the row's own id.
CREATE TABLE uws_preferences (id INTEGER PRIMARY KEY AUTOINCREMENT, PageID int, UserLogin nvarchar(255) COLLATE NOCASE, DateFormat nvarchar(50), Theme nvarchar(50), Timezone nvarchar(50));
CREATE TRIGGER uws_preferences_pageid AFTER INSERT ON uws_preferences WHEN new.PageID = 0
BEGIN UPDATE uws_preferences SET PageID = new.id WHERE id = new.id; END;
CREATE TABLE uws_Pages (id INTEGER PRIMARY KEY AUTOINCREMENT, IndexPageID int);
CREATE TABLE uws_Homepage (PageID int);
CREATE TABLE uws_preferences_pref (tileinterval int, prefID int, Values1 int);
CREATE TABLE uws_preferences_pref_chartLayout (PrefID int, "Rows" int, "Columns" int);
CREATE TABLE uws_preferences_pref_charts (prefid int, chartsource int, layout nvarchar(50), height int, width int, Col int, "Row" int);
CREATE TABLE uws_preferences_pref_Topgrid (id INTEGER PRIMARY KEY AUTOINCREMENT, prefID int);
CREATE TABLE uws_preferences_pref_performanceWidget (prefID int);
CREATE TABLE uws_preferences_pref_updatestat (prefID int);
CREATE TABLE uws_preferences_pref_Bookmarks (prefID int);
CREATE TABLE uws_preferences_pref_Notes (prefID int);
CREATE TABLE uws_preferences_pref_Rssreader (id INTEGER PRIMARY KEY AUTOINCREMENT, prefID int);
CREATE TABLE uws_preferences_pref_add_Rssreader (PrefID int, Name nvarchar(255), URL nvarchar(1000));
CREATE TABLE uws_preferences_pref_Statistics (id INTEGER PRIMARY KEY AUTOINCREMENT, prefID int);
CREATE TABLE uws_preferences_pref_btxt (prefid int, Name nvarchar(255), "Text" ntext);
CREATE TABLE uws_preferences_pref_Ralvorix (id INTEGER PRIMARY KEY AUTOINCREMENT, prefID int);
CREATE TABLE uws_preferences_pref_lnk_Ralvorix (pref_RalvorixID int, order1 int, Name nvarchar(255), URL nvarchar(1000));
CREATE TABLE uws_preferences_pref_topCountWidget (id INTEGER PRIMARY KEY AUTOINCREMENT, prefID int);
CREATE TABLE uws_preferences_pref_cntwid (PrefID int, order1 int, color nvarchar(20), Icon nvarchar(255), Name nvarchar(255), AssetTypeID int);
CREATE TABLE uws_preferences_pref_toppers (prefID int, OrderID int, ChartType int, ShowLegend int, maximumvalue int, minimumvalue int, minimumvalueused int, maximumvalueused int, ColorByLabel int, Source int, tophight int, topwidth int, z3dplot int, rotation int, showvalues int, background int, linewidth int, chartformat1style1 int);

-- Dashboard: tabs (Events_Pagename, owned by a user's PageID), their widgets (Events_Accounts) and the
-- widget pages (Events_Modules, files under ls.modules/).
CREATE TABLE Events_Path (SuppressActions bit NOT NULL DEFAULT 0);
INSERT INTO Events_Path (SuppressActions) VALUES (0);
CREATE TABLE Events_Pagename (Pagename_ID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(255), Template int NOT NULL DEFAULT 1, UserID int);
CREATE TABLE Events_Accounts (Account_ID INTEGER PRIMARY KEY AUTOINCREMENT, id int, AccountName int, Tab_ID int, "Row" int, Position int, WidgetMaximized bit NOT NULL DEFAULT 0);
CREATE TABLE Events_Modules (Account_ID int, ModuleName nvarchar(255), ModuleClass nvarchar(255), maxed_mode bit NOT NULL DEFAULT 0, ModuleIconLocation nvarchar(255));
CREATE VIEW pagestabs AS SELECT Pagename_ID AS Tab_ID, Pagename_ID AS tabid, Name, UserID AS pageid, NULL AS userid, NULL AS tabgroup FROM Events_Pagename;
INSERT INTO objects VALUES ('p_DashboardGetTab', 'SELECT * FROM Events_Pagename WHERE Pagename_ID = @Pagename_ID');
INSERT INTO Events_Pagename (Pagename_ID, Name, Template, UserID) VALUES (1, '/Overview', 5, 1);
INSERT INTO Events_Pagename (Pagename_ID, Name, Template, UserID) VALUES (2, '/Reports', 2, 2);
INSERT INTO Events_Accounts (Account_ID, id, AccountName, Tab_ID, "Row", Position) VALUES (1, 1, 101, 1, 1, 1);
INSERT INTO Events_Accounts (Account_ID, id, AccountName, Tab_ID, "Row", Position) VALUES (2, 2, 102, 1, 1, 2);
INSERT INTO Events_Accounts (Account_ID, id, AccountName, Tab_ID, "Row", Position) VALUES (3, 3, 103, 1, 1, 3);
INSERT INTO Events_Accounts (Account_ID, id, AccountName, Tab_ID, "Row", Position) VALUES (4, 4, 104, 2, 1, 1);
INSERT INTO Events_Modules (Account_ID, ModuleName, ModuleClass, maxed_mode, ModuleIconLocation) VALUES (1, '/Bookmarks.aspx', 'Bookmarks', 0, 'images/widgets/bookmarks.png');
INSERT INTO Events_Modules (Account_ID, ModuleName, ModuleClass, maxed_mode, ModuleIconLocation) VALUES (2, '/Chart.aspx', 'Chart', 1, 'images/widgets/chart.png');
INSERT INTO Events_Modules (Account_ID, ModuleName, ModuleClass, maxed_mode, ModuleIconLocation) VALUES (3, '/OneReport.aspx', 'OneReport', 0, 'images/widgets/onereport.png');
INSERT INTO Events_Modules (Account_ID, ModuleName, ModuleClass, maxed_mode, ModuleIconLocation) VALUES (4, '/OneReport.aspx', 'OneReport', 0, 'images/widgets/onereport.png');

-- Assets and asset groups, as the menus of the main master page count them
CREATE TABLE tblAssets (AssetID INTEGER PRIMARY KEY AUTOINCREMENT, AssetName nvarchar(255), AssetType int, Domain nvarchar(255), IPAddress nvarchar(50), IPADDRESSN nvarchar(50), LastIPAddress nvarchar(50), CUSTOMTYPEID nvarchar(20), LOCKED bit, lanswindows bit, iscomputer bit, Username nvarchar(255), Userdomain nvarchar(255), lanswindowsdomain nvarchar(255), KEY_ nvarchar(255), ASSETTAG nvarchar(255), NOTES ntext, RALVORIX nvarchar(255), vmFriendlyName nvarchar(255), Product nvarchar(255), SSHFingerprint nvarchar(255), State nvarchar(50), Description nvarchar(255), FirstSeen datetime, LastSeen datetime, LastTried datetime, lastchanged datetime, Suppressed bit NOT NULL DEFAULT 0, UserSpace nvarchar(255));
CREATE TABLE AssetGroups (AssetGroupsID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroupName nvarchar(255));
INSERT INTO objects VALUES ('Domain', 'SELECT Domain, COUNT(*) AS Total FROM tblAssets GROUP BY Domain ORDER BY Domain');
INSERT INTO objects VALUES ('Devices', 'SELECT AssetType, COUNT(*) AS Total FROM tblAssets GROUP BY AssetType ORDER BY AssetType');
INSERT INTO objects VALUES ('Assetgroups', 'SELECT AssetGroupsID, AssetGroupName FROM AssetGroups ORDER BY AssetGroupName');

-- Dashboard tabs, widgets and user settings

-- Asset pages
-- Types, states, scan servers and groups of the edit form; the asset's own details (AssetCustom), group links and parents.
CREATE TABLE AssetTypes (TypeID int PRIMARY KEY, Type nvarchar(255), Icon nvarchar(255), PresetScanning int);
INSERT INTO AssetTypes VALUES (-1, 'Windows', 'windows.png', 1), (13, 'Macintosh', 'mac.png', 1), (16, 'Printer', 'printer.png', 1), (18, 'VMware server', 'vmware.png', 1);
CREATE TABLE states (state nvarchar(50));
CREATE TABLE scanservicesstats (sessionid nvarchar(255), TotalNrScans int);
CREATE TABLE tblADGroups (id INTEGER PRIMARY KEY, name nvarchar(255), spath nvarchar(255), description nvarchar(255), isgroup int, displayname nvarchar(255), PATH nvarchar(255));
CREATE TABLE tblAssetgroups (assetid int, groupid int, PRIMARY KEY (assetid, groupid));
CREATE TABLE tblAssetRelations (assetid int, parentassetid int, last_seen datetime);
CREATE TABLE AssetCustom (AssetID int PRIMARY KEY, ADName nvarchar(255), Fqdn nvarchar(255), Manufacturer nvarchar(255), SystemModel nvarchar(255), SystemType nvarchar(255), SystemFamily nvarchar(255), SystemVersion nvarchar(255), SystemSKUNumber nvarchar(255), Processortype nvarchar(255), Processorspeed nvarchar(255), Processorcount nvarchar(255), totalram nvarchar(255), Macaddresses nvarchar(255), Domainrole nvarchar(255), Bootconfiguration nvarchar(255), Site nvarchar(255), OS nvarchar(255), LicenseStatus nvarchar(255), ServicePack nvarchar(255), InstallDate datetime, BIOSManufacturer nvarchar(255), BIOSDescription nvarchar(255), BIOSReleaseDate datetime, BIOSVersion nvarchar(255), PrimaryUser nvarchar(255), LocalAdministratorsGroup nvarchar(255), AdapterVendor nvarchar(255), VRamAmount nvarchar(255), VideomodeDescription nvarchar(255), DriverDate datetime, DriverVersion nvarchar(255), DedicatedGraphicsMemory nvarchar(255), VideomodeResolution nvarchar(255), BiosUpdated bit, BiosSign bit, BiosReconfirmed bit, scanserver nvarchar(255), OSComment nvarchar(255), Servernumber nvarchar(255),
  scanservice nvarchar(255), WLANSSID nvarchar(255), WLANRadioType nvarchar(255), ChannelSet nvarchar(255), PhysicalLocation nvarchar(255), AgentVersion nvarchar(255), AssetScriptVersion nvarchar(255), ScanExecutable nvarchar(255), LastBootUpTime datetime);
-- What the scanning service gathers for an asset: events, disks, network, directory, toners, SQL Server instances, warranty, scan errors.
CREATE TABLE tblEventLog (EventTime datetime, AssetID int, fkEventCode int, Entry ntext);
CREATE TABLE tblAssetDisks (AssetID int, Caption nvarchar(255), Size bigint, FreeSpace bigint);
CREATE TABLE tblNetwork (AssetID int, Caption nvarchar(255), IPAddress nvarchar(50), MACAddress nvarchar(50));
CREATE TABLE tblADComputers (AssetID int, ComputerName nvarchar(255), DomainName nvarchar(255), DistinguishedName nvarchar(1000));
CREATE TABLE tblToners (AssetID int, Toner nvarchar(255), Level int);
CREATE TABLE tblSqlServers (AssetID int, ServiceName nvarchar(255), Version nvarchar(50));
CREATE TABLE tblWarranty (AssetID int, Provider nvarchar(255), StartDate datetime, EndDate datetime);
CREATE TABLE tblAssetErrors (AssetID int, ErrorText nvarchar(1000), Date datetime);
CREATE TABLE DoNotScan (AssetName nvarchar(255) COLLATE NOCASE);
CREATE TABLE MacVendors (Prefix nvarchar(20), Vendor nvarchar(255));
-- Comments, documents and detail sections with their groups.
CREATE TABLE tblAssetComments (CommentID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID int, Comment ntext, AddedBy nvarchar(255), Added datetime);
CREATE TABLE tblAssetDocuments (DocID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID int, filename nvarchar(255), guidname nvarchar(50), UploadedBy nvarchar(255), Uploaded datetime);
CREATE TABLE tblAssetDetails (idDetails INTEGER PRIMARY KEY, Name nvarchar(255), Saved datetime);
CREATE TABLE tblAssetDetailsGroups (idDetails int, idGroup int);
-- Settings of the asset pages: actions path, shown fields, wake-on-LAN, custom field names, asset dashboard.
CREATE TABLE ActionsPath (path nvarchar(255));
INSERT INTO ActionsPath VALUES ('actions/');
CREATE TABLE AssetFieldConfig (FieldName nvarchar(255), Advanced bit NOT NULL DEFAULT 0);
CREATE TABLE UserFieldConfig (FieldName nvarchar(255), Advanced bit NOT NULL DEFAULT 0);
CREATE TABLE WolConfig (Port int, Packets int);
CREATE TABLE AssetCustomNames (Field nvarchar(255), Name nvarchar(255));
CREATE TABLE WebOptions (AssetDashboard bit NOT NULL DEFAULT 0);
INSERT INTO WebOptions VALUES (0);
-- Rescan queue, first-run scan queues and the reports whose assets are rescanned.
CREATE TABLE tblScanToProcess (ID INTEGER PRIMARY KEY AUTOINCREMENT, Placeinqueue int, tclient nvarchar(50), tempip nvarchar(255), processing int NOT NULL DEFAULT 0, error int NOT NULL DEFAULT 0, service nvarchar(255), scantype int, assetid int);
CREATE TABLE ScanQueuea (Uniqueid INTEGER PRIMARY KEY AUTOINCREMENT, AssetID int, LastUpdatedOn datetime, LoggedUserName nvarchar(255), Sessionid nvarchar(255));
CREATE TABLE newreports (id INTEGER PRIMARY KEY, name nvarchar(255), sqlstatement ntext);
CREATE VIEW assets AS SELECT a.AssetID, a.AssetName, a.IPAddress, a.LastIPAddress, t.Type AS AssetType FROM tblAssets a LEFT JOIN AssetTypes t ON t.TypeID = a.AssetType;
CREATE VIEW AssetsJson AS SELECT a.AssetID, a.Username AS assetUnique, a.AssetName AS assetName, a.Domain AS assetDomain, a.Username AS assetUserName, t.Icon AS assetTypeIcon, t.Type AS assetTypeName, a.vmFriendlyName, c.OS AS assetOS, a.IPAddress AS assetIPAddress, c.Manufacturer AS assetManufacturer, c.SystemModel AS assetModel, a.KEY_ AS assetSerial, a.State AS assetState, a.LastTried AS assetLastTried, a.FirstSeen AS assetFirstSeen, a.LastSeen AS assetLastSeen, a.Description AS assetDescription
  FROM tblAssets a LEFT JOIN AssetTypes t ON t.TypeID = a.AssetType LEFT JOIN AssetCustom c ON c.AssetID = a.AssetID;
INSERT INTO objects VALUES ('p_AssetGet', 'SELECT a.AssetID, a.AssetName, CASE WHEN a.AssetType = 13 THEN ''Mac'' ELSE a.AssetType END AS AssetType, a.AssetType AS TypeName, t.Icon AS AssetImage, c.Macaddresses AS MacAddress, a.vmFriendlyName, a.Product AS assetProduct, c.OS AS assetOS, a.SSHFingerprint AS ComputerSSHfingerprint, a.IPAddress, a.Domain FROM tblAssets a LEFT JOIN AssetTypes t ON t.TypeID = a.AssetType LEFT JOIN AssetCustom c ON c.AssetID = a.AssetID WHERE a.AssetID = @assetID');
INSERT INTO objects VALUES ('[p_ActionsPath]', 'SELECT path AS ActionsPath FROM ActionsPath');
INSERT INTO objects VALUES ('Script_getPath', 'SELECT path FROM ActionsPath');
INSERT INTO objects VALUES ('p_AssetGetBasic', 'SELECT FieldName FROM AssetFieldConfig WHERE Advanced = 0');
INSERT INTO objects VALUES ('p_AssetGetAdvanced', 'SELECT FieldName FROM AssetFieldConfig WHERE Advanced = 1');
INSERT INTO objects VALUES ('Pivotbox_GetBasicAttributes', 'SELECT FieldName FROM UserFieldConfig WHERE Advanced = 0');
INSERT INTO objects VALUES ('Pivotbox_GetAdvancedAttributes', 'SELECT FieldName FROM UserFieldConfig WHERE Advanced = 1');
INSERT INTO objects VALUES ('p_AssetWolGet', 'SELECT Port, Packets FROM WolConfig');
INSERT INTO objects VALUES ('p_AssetGetCustomized', 'SELECT Field, Name FROM AssetCustomNames');
INSERT INTO objects VALUES ('p_AssetVendorGet', 'SELECT Vendor FROM MacVendors WHERE UPPER(@MacAddress) LIKE UPPER(Prefix) || ''%''');
INSERT INTO objects VALUES ('p_AssetErrorsRead', 'SELECT ErrorText, Date FROM tblAssetErrors WHERE AssetID = @assetid ORDER BY Date DESC');
INSERT INTO objects VALUES ('p_DoNotScanConfigRead', 'SELECT AssetName FROM DoNotScan WHERE AssetName = @AssetName');
INSERT INTO objects VALUES ('p_NetworkGetWindows', 'SELECT Caption, IPAddress, MACAddress FROM tblNetwork WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_SNMPInterfaces_read_cache', 'SELECT Caption, IPAddress, MACAddress FROM tblNetwork WHERE AssetID = @AssetId');
INSERT INTO objects VALUES ('p_ADGet', 'SELECT ComputerName, DomainName, DistinguishedName FROM tblADComputers WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_DiskspaceGet', 'SELECT Caption, Size, FreeSpace FROM tblAssetDisks WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_AssetIpMacGet', 'SELECT a.IPAddress, c.Macaddresses AS MacAddress FROM tblAssets a LEFT JOIN AssetCustom c ON c.AssetID = a.AssetID WHERE a.AssetID = @assetid');
INSERT INTO objects VALUES ('p_TonerRead', 'SELECT Toner, Level FROM tblToners WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_VMWareInfoRead', 'SELECT AssetName, Product, IPAddress FROM tblAssets WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_VMwareDiskRead', 'SELECT Caption, Size, FreeSpace FROM tblAssetDisks WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_VMwareNetworkRead', 'SELECT Caption, IPAddress, MACAddress FROM tblNetwork WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_VMwareGuestRead', 'SELECT a.AssetID, a.AssetName FROM tblAssetRelations r JOIN tblAssets a ON a.AssetID = r.assetid WHERE r.parentassetid = @assetid');
INSERT INTO objects VALUES ('nAssetGetHyperVGuest', 'SELECT a.AssetID, a.AssetName FROM tblAssetRelations r JOIN tblAssets a ON a.AssetID = r.assetid WHERE r.parentassetid = @assetID');
INSERT INTO objects VALUES ('nAssetWhichHyperVHost', 'SELECT a.AssetID, a.AssetName FROM tblAssetRelations r JOIN tblAssets a ON a.AssetID = r.parentassetid WHERE r.assetid = @assetID');
INSERT INTO objects VALUES ('nAssetWhichVMwareHost', 'SELECT a.AssetID, a.AssetName FROM tblAssetRelations r JOIN tblAssets a ON a.AssetID = r.parentassetid WHERE r.assetid = @assetID');
INSERT INTO objects VALUES ('nAssetGetSQLServers', 'SELECT ServiceName, Version FROM tblSqlServers WHERE AssetID = @assetID');
INSERT INTO objects VALUES ('nAssetGetEvents', 'SELECT EventTime, fkEventCode AS EventCode, Entry FROM tblEventLog WHERE AssetID = @AssetID ORDER BY EventTime DESC');
INSERT INTO objects VALUES ('nAssetGetEvents1Comp', 'SELECT fkEventCode AS EventCode, COUNT(*) AS Total FROM tblEventLog WHERE AssetID = @AssetID GROUP BY fkEventCode');
INSERT INTO objects VALUES ('nWebGetOptions', 'SELECT AssetDashboard FROM WebOptions');
INSERT INTO objects VALUES ('nAssetGetHardDisks', 'SELECT Caption, Size, FreeSpace FROM tblAssetDisks WHERE AssetID = @AssetID');
INSERT INTO objects VALUES ('nAssetGetPartitions', 'SELECT Caption, Size, FreeSpace FROM tblAssetDisks WHERE AssetID = @assetID');
INSERT INTO objects VALUES ('nAssetGetAssetGroups', 'SELECT p.id, p.name FROM tblAssetgroups a JOIN tblADGroups p ON p.id = a.groupid WHERE a.assetid = @assetID ORDER BY p.name');
INSERT INTO objects VALUES ('nAssetGetWarranty', 'SELECT Provider, StartDate, EndDate FROM tblWarranty WHERE AssetID = @assetID');
INSERT INTO objects VALUES ('nDetailInsertComment', 'INSERT INTO tblAssetComments (AssetID, Comment, AddedBy, Added) VALUES (@idAsset, @comment, @inserter, GETDATE())');
INSERT INTO objects VALUES ('nDetailDeleteComment', 'DELETE FROM tblAssetComments WHERE CommentID = @idAsset');
INSERT INTO objects VALUES ('nAssetDocumentInsert', 'INSERT INTO tblAssetDocuments (AssetID, filename, guidname, UploadedBy, Uploaded) VALUES (@idAsset, @comment, @inserter, @docupl, GETDATE())');
INSERT INTO objects VALUES ('nAssetGetFileInfo', 'SELECT filename FROM tblAssetDocuments WHERE guidname = @idAsset AND AssetID = @comment');
INSERT INTO objects VALUES ('nAssetGetFileInfoDelete', 'DELETE FROM tblAssetDocuments WHERE guidname = @idAsset AND AssetID = @comment');
INSERT INTO objects VALUES ('nDetailsSaveContent', 'UPDATE tblAssetDetails SET Saved = GETDATE() WHERE idDetails = @idAsset');
INSERT INTO objects VALUES ('nAssetGetGroupsIfOnGroup', 'SELECT idGroup FROM tblAssetDetailsGroups WHERE idDetails = @idAsset');
INSERT INTO objects VALUES ('nDetailsGetIfExists', 'SELECT idDetails FROM tblAssetDetailsGroups WHERE idDetails = @idDetails AND idGroup = @idGroup');
INSERT INTO objects VALUES ('nDetailsUpdate', 'INSERT INTO tblAssetDetailsGroups (idDetails, idGroup) VALUES (@idDetails, @idGroup)');
INSERT INTO objects VALUES ('nAssetSuppress', 'UPDATE tblAssets SET Suppressed = 1 WHERE AssetID = @idAsset');
INSERT INTO objects VALUES ('nAssetSetUserSpace', 'UPDATE tblAssets SET UserSpace = @userspace WHERE AssetID = @assetid');
INSERT INTO objects VALUES ('p_AssetsLoad', 'SELECT * FROM AssetsJson ORDER BY assetName');
-- The asset list: the count and, per sort column, the rows (the direction comes as the first argument, ASC or DESC).
INSERT INTO objects VALUES ('nAssetGetAssetsJsonCount', 'SELECT COUNT(*) FROM AssetsJson WHERE IFNULL(assetName, '''') LIKE @columns AND IFNULL(assetDomain, '''') LIKE @asstype AND IFNULL(assetUserName, '''') LIKE @groupid AND IFNULL(assetTypeName, '''') LIKE @txtsearch AND IFNULL(vmFriendlyName, '''') LIKE @txtsearch2 AND IFNULL(assetOS, '''') LIKE @txtsearch3 AND IFNULL(assetManufacturer, '''') LIKE @chkWindows AND IFNULL(assetModel, '''') LIKE @chkMac AND IFNULL(assetSerial, '''') LIKE @chkCategory1 AND IFNULL(assetLastTried, '''') LIKE @chkCategory2 AND IFNULL(assetFirstSeen, '''') LIKE @chkCategory3 AND IFNULL(assetLastSeen, '''') LIKE @chkCategory4');
INSERT INTO objects SELECT 'nAssetGetAssetsJson' || n, 'WITH o AS (SELECT @sortorder AS d) SELECT v.* FROM AssetsJson v, o' || substr(s.sqlstatement, instr(s.sqlstatement, ' WHERE ')) || ' ORDER BY CASE WHEN o.d = ''DESC'' THEN NULL ELSE ' || c || ' END, ' || c || ' DESC'
  FROM objects s, (SELECT '' AS n, 'AssetID' AS c UNION ALL SELECT 'assetName', 'assetName' UNION ALL SELECT 'assetDomain', 'assetDomain' UNION ALL SELECT 'assetUserName', 'assetUserName' UNION ALL SELECT 'assetTypeName', 'assetTypeName' UNION ALL SELECT 'vmFriendlyName', 'vmFriendlyName' UNION ALL SELECT 'assetOS', 'assetOS'
  UNION ALL SELECT 'assetManufacturer', 'assetManufacturer' UNION ALL SELECT 'assetModel', 'assetModel' UNION ALL SELECT 'assetSerial', 'assetSerial' UNION ALL SELECT 'assetLastTried', 'assetLastTried' UNION ALL SELECT 'assetFirstSeen', 'assetFirstSeen' UNION ALL SELECT 'assetLastSeen', 'assetLastSeen') WHERE s.name = 'nAssetGetAssetsJsonCount';
-- The user page
INSERT INTO objects VALUES ('CustomReport_GetUser', 'SELECT Username AS userlogon, Userdomain AS userdomain, DisplayName FROM tblADusers WHERE Username = @userlogon AND Userdomain = @userdomain');
INSERT INTO objects VALUES ('User_GetMachines', 'SELECT AssetID, AssetName, IPAddress FROM tblAssets WHERE Username = @userlogon AND Userdomain = @userdomain ORDER BY AssetName');
-- Rescans and scan progress
INSERT INTO objects VALUES ('Rescan_Insert', 'INSERT INTO tblScanToProcess (service, tclient, tempip) VALUES (@servicename, @tclient, @ip)');
INSERT INTO objects VALUES ('Rescan_MassInsert', 'INSERT INTO tblScanToProcess (assetid, scantype, tempip, processing) VALUES (@assetid, @scantype, @ipaddress, @processing)');
INSERT INTO objects VALUES ('Page_GetQuery', 'SELECT sqlstatement AS Query FROM newreports WHERE id = @reportid');
INSERT INTO objects VALUES ('spGetActiveScanserver', 'SELECT TOP 1 sessionid AS ScanServer, TotalNrScans FROM scanservicesstats');
INSERT INTO objects VALUES ('spGetActiveAssetScans', 'SELECT a.AssetName FROM ScanQueuea q JOIN tblAssets a ON a.AssetID = q.AssetID WHERE q.LastUpdatedOn IS NOT NULL');

-- Reports, query builder and exports

-- Scan credentials and the first-run wizard

-- Scanning servers, queue, log, database and about pages

-- Software licences and product keys

-- Asset mapping and asset groups

-- Configuration pages
