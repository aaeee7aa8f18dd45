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
CREATE TABLE sys_webRoles (id INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(4000), WebRole int);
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
CREATE VIEW pagestabs AS SELECT Pagename_ID AS Tab_ID, Pagename_ID AS tabid, Name, UserID AS pageid, NULL AS userid, NULL AS tabgroup FROM Events_Pagename UNION ALL SELECT tabid, tabid, Name, pageid, userid, tabgroup FROM pagestabgroups;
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
CREATE TABLE tblAssets (AssetID INTEGER PRIMARY KEY AUTOINCREMENT, AssetName nvarchar(255), AssetType int, Domain nvarchar(255), IPAddress nvarchar(50), IPADDRESSN nvarchar(50), LastIPAddress nvarchar(50), CUSTOMTYPEID nvarchar(20), LOCKED bit, lanswindows bit, iscomputer bit, Username nvarchar(255), Userdomain nvarchar(255), lanswindowsdomain nvarchar(255), KEY_ nvarchar(255), ASSETTAG nvarchar(255), NOTES ntext, RALVORIX nvarchar(255), vmFriendlyName nvarchar(255), Product nvarchar(255), SSHFingerprint nvarchar(255), State nvarchar(50), Description nvarchar(255), FirstSeen datetime, LastSeen datetime, LastTried datetime, lastchanged datetime, Suppressed bit NOT NULL DEFAULT 0, UserSpace nvarchar(255), MacAddress nvarchar(50), Custom nvarchar(255), Last_IPRange nvarchar(255), Last_IPCountry nvarchar(10));
CREATE TABLE AssetGroups (AssetGroupsID INTEGER PRIMARY KEY AUTOINCREMENT, ReportTo nvarchar(255), Sort int, Column3 nvarchar(255), ipFrom bigint, ipTo bigint, Column6 nvarchar(255), UserGroup int NOT NULL DEFAULT 0, Column8 nvarchar(10), Column9 nvarchar(10), AssetGroupName nvarchar(255), ipFromDisplay nvarchar(50), ipToDisplay nvarchar(50));
INSERT INTO objects VALUES ('Domain', 'SELECT Domain, COUNT(*) AS Total FROM tblAssets GROUP BY Domain ORDER BY Domain');
INSERT INTO objects VALUES ('Devices', 'SELECT AssetType, COUNT(*) AS Total FROM tblAssets GROUP BY AssetType ORDER BY AssetType');
INSERT INTO objects VALUES ('Assetgroups', 'SELECT AssetGroupsID, AssetGroupName FROM AssetGroups ORDER BY AssetGroupName');

-- Dashboard tabs, widgets and user settings
-- A user's tab groups (userid set), read and removed through the view pagestabs.
CREATE TABLE pagestabgroups (tabid int, Name nvarchar(255), pageid int, userid int, tabgroup int);
CREATE TRIGGER pagestabs_delete INSTEAD OF DELETE ON pagestabs
BEGIN DELETE FROM pagestabgroups WHERE tabgroup = old.tabgroup AND userid = old.userid; END;
-- Saved tab sets of the tab-set editor (AddTabs.aspx).
CREATE TABLE tblDashboards (ID INTEGER PRIMARY KEY AUTOINCREMENT, Tabs ntext, ForUserID int);
-- The tabbed widget dashboard of WidgetHandler.ashx and Usersettings.aspx: a user's tabs (UserId is the
-- user's PageID, the column number holds the tab's template 1-8), the widgets on them and the widget catalogue.
CREATE TABLE Ajaxdashboard_tab (ajaxdashboard_tab_id INTEGER PRIMARY KEY AUTOINCREMENT, tab_name nvarchar(255), UserId int, ajaxdashboard_widget_columnnr int NOT NULL DEFAULT 1);
CREATE TABLE Ajaxdashboard_column (ajaxdashboard_column_id INTEGER PRIMARY KEY AUTOINCREMENT, ajaxdashboard_tab_id int, ajaxdashboard_widget_id int, ajaxdashboard_widget_columnnr int NOT NULL DEFAULT 1, ajaxdashboard_widget_loadpos int);
CREATE TABLE Ajaxdashboard_widget (ajaxdashboard_widget_id INTEGER PRIMARY KEY, name nvarchar(255), header nvarchar(255), thumb nvarchar(255), page nvarchar(255));
INSERT INTO Ajaxdashboard_widget VALUES (1, 'Bookmarks', 'Bookmarks', 'images/widgets/bookmarks.png', 'ls.modules/Bookmarks.aspx');
INSERT INTO Ajaxdashboard_widget VALUES (2, 'Chart', 'Chart', 'images/widgets/chart.png', 'ls.modules/Chart.aspx');
INSERT INTO Ajaxdashboard_widget VALUES (3, 'Dashboard reports', 'Dashboard', 'images/widgets/dashboard.png', 'ls.modules/Dashboard.aspx');
INSERT INTO Ajaxdashboard_widget VALUES (4, 'Event filter', 'EventFilter', 'images/widgets/eventfilter.png', 'ls.modules/EventFilter.aspx');
INSERT INTO Ajaxdashboard_widget VALUES (5, 'Event summary', 'EventSummary', 'images/widgets/eventsummary.png', 'ls.modules/EventSummary.aspx');
INSERT INTO Ajaxdashboard_widget VALUES (6, 'One report', 'OneReport', 'images/widgets/onereport.png', 'ls.modules/OneReport.aspx');
INSERT INTO objects VALUES ('Tabs_Delete_tabdata', 'DELETE FROM Ajaxdashboard_column WHERE ajaxdashboard_tab_id IN (SELECT ajaxdashboard_tab_id FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = @tab_value AND UserId = @UserId); DELETE FROM Ajaxdashboard_tab WHERE ajaxdashboard_tab_id = @tab_value AND UserId = @UserId');
INSERT INTO objects VALUES ('Tabs_GetUsertabsList', 'SELECT COUNT(*) AS tabs, MIN(ajaxdashboard_tab_id) AS tab_value FROM Ajaxdashboard_tab WHERE UserId = @UserId');
INSERT INTO objects VALUES ('Tabs_Insert_tabdata', 'INSERT INTO Ajaxdashboard_tab (tab_name, UserId) VALUES (@dataAr_Tab, @UserId)');
INSERT INTO objects VALUES ('Tabs_Delete_widget_id', 'DELETE FROM Ajaxdashboard_column WHERE ajaxdashboard_column_id = @ajaxdashboard_widget_pageview_id AND ajaxdashboard_tab_id IN (SELECT ajaxdashboard_tab_id FROM Ajaxdashboard_tab WHERE UserId = @UserId)');
INSERT INTO objects VALUES ('Tabs_GetWidgets', 'SELECT page, name, thumb, header FROM Ajaxdashboard_widget WHERE ajaxdashboard_widget_id = @ajaxdashboard_pageview_id');
INSERT INTO objects VALUES ('Tabs_Insert_tabdata_u', 'INSERT INTO Ajaxdashboard_column (ajaxdashboard_tab_id, ajaxdashboard_widget_id, ajaxdashboard_widget_loadpos) VALUES (@tabid, @ajaxdashboard_widget_id, @ajaxdashboard_widget_loadpos)');
INSERT INTO objects VALUES ('GetTabdata_arr_Tabs', 'SELECT ajaxdashboard_column_id FROM Ajaxdashboard_column WHERE ajaxdashboard_tab_id = @ajaxdashboard_tab_id ORDER BY ajaxdashboard_widget_columnnr, ajaxdashboard_widget_loadpos, ajaxdashboard_column_id');
INSERT INTO objects VALUES ('Tabs_UpdateColumnsPos', 'UPDATE Ajaxdashboard_column SET ajaxdashboard_widget_loadpos = @ajaxdashboard_widget_loadpos, ajaxdashboard_widget_columnnr = @ajaxdashboard_widget_columnnr WHERE ajaxdashboard_column_id = @ajaxdashboard_column_id');
INSERT INTO objects VALUES ('Tabs_UpdateColumnNrs', 'UPDATE Ajaxdashboard_tab SET ajaxdashboard_widget_columnnr = @ajaxdashboard_widget_columnnr WHERE ajaxdashboard_tab_id = @ajaxdashboard_tab_id');
INSERT INTO objects VALUES ('WebUser_UpdateDateFormat', 'UPDATE uws_preferences SET DateFormat = @dateformat WHERE PageID = @userid');
-- Widget pages (ls.modules/): the event filter's pickers and the report list of the report-list widget
-- (tblReporting, TBLREPORTRESULT and newqueries belong to the reports).
CREATE TABLE tblReporting (ReportID nvarchar(255), ReportName nvarchar(255), ReportOwner nvarchar(255));
CREATE TABLE TBLREPORTRESULT (REPORTID nvarchar(255), ADDEDAT datetime, DATEADDED datetime, added datetime);
CREATE TABLE tblDomainRoles (DomainRoleID int, RoleName nvarchar(255));
CREATE TABLE tblEventLogTypes (ID int, EventlogName nvarchar(255));
CREATE TABLE tblEventLogSources (ID int, SourceName nvarchar(255));
-- Configuration: custom widgets (Widgets.aspx, WidgetActions.aspx) and their settings per software.
CREATE TABLE cfwidget (id int PRIMARY KEY, title nvarchar(255), content nvarchar(255), type nvarchar(255), modDate datetime, userId int);
CREATE TABLE cfwidget_settings (widgetId int, softwareID int);
CREATE TABLE dashboard_datamodel (id int, widgetid int);
CREATE TABLE dashboard_widgetsettings (widgetid int, softwareid int, datamodelID int);
-- Configuration dashboard (dashboard.aspx, Dashboardactions.aspx): its pages, their tabs, the report items and
-- advanced settings; the custom-scan tables belong to the custom scanning configuration.
CREATE TABLE DashPages (DPid INTEGER PRIMARY KEY AUTOINCREMENT, DPName nvarchar(255), pageUrl nvarchar(1000), DPPosition int);
-- Ids 1-7 belong to the built-in dashboard pages (not in this source); added pages start at 8.
INSERT INTO sqlite_sequence (name, seq) VALUES ('DashPages', 7);
CREATE TABLE TabPagesDash (TPDid INTEGER PRIMARY KEY AUTOINCREMENT, DPid int);
CREATE TABLE dddash (dashitemid INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(255), active bit NOT NULL DEFAULT 1);
CREATE TABLE AdvancedSettings (Name nvarchar(255), Value nvarchar(4000));
CREATE TABLE ConfigScanProject (CSFid INTEGER PRIMARY KEY AUTOINCREMENT, SkipBoot bit NOT NULL DEFAULT 0, repositoryPath nvarchar(1000));
CREATE TABLE ConfigScanRuleRe (CSRid INTEGER PRIMARY KEY AUTOINCREMENT, com int, keyword nvarchar(255), selectors nvarchar(255), csid int, activeu bit NOT NULL DEFAULT 1);
CREATE TABLE ConfigScanRuleWS (CSRWSid INTEGER PRIMARY KEY AUTOINCREMENT, com int, keyword nvarchar(255));
CREATE TABLE ConfigScanRuleRVal (CSRVid INTEGER PRIMARY KEY AUTOINCREMENT, csrid int, rval int, roperator int);
CREATE VIEW CSFHSummary AS SELECT CSFid, SkipBoot FROM ConfigScanProject;
INSERT INTO objects VALUES ('GetDashDP', 'SELECT DPid, DPName, pageUrl, DPPosition FROM DashPages ORDER BY DPPosition');
INSERT INTO objects VALUES ('GetDashDR', 'SELECT dashitemid, name FROM dddash WHERE active = 1 ORDER BY dashitemid');
INSERT INTO objects VALUES ('CSFGetHost2Data', 'SELECT CSRid, keyword FROM ConfigScanRuleRe WHERE csid = @id ORDER BY CSRid');
INSERT INTO objects VALUES ('SortCSRWS', 'SELECT CSRWSid, keyword FROM ConfigScanRuleWS WHERE CSRWSid = @exceptionId');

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
CREATE TABLE tblScanToProcess (ID INTEGER PRIMARY KEY AUTOINCREMENT, tempip nvarchar(255), processing int NOT NULL DEFAULT 0, scantype int, assetid int);
CREATE TABLE ScanQueuea (Uniqueid INTEGER PRIMARY KEY AUTOINCREMENT, AssetID int, LastUpdatedOn datetime, LoggedUserName nvarchar(255), Sessionid nvarchar(255));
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
INSERT INTO objects VALUES ('Rescan_MassInsert', 'INSERT INTO tblScanToProcess (assetid, scantype, tempip, processing) VALUES (@assetid, @scantype, @ipaddress, @processing)');
INSERT INTO objects VALUES ('Page_GetQuery', 'SELECT sqlstatement AS Query FROM newreports WHERE id = @reportid');
INSERT INTO objects VALUES ('spGetActiveScanserver', 'SELECT TOP 1 sessionid AS ScanServer, TotalNrScans FROM scanservicesstats');
INSERT INTO objects VALUES ('spGetActiveAssetScans', 'SELECT a.AssetName FROM ScanQueuea q JOIN tblAssets a ON a.AssetID = q.AssetID WHERE q.LastUpdatedOn IS NOT NULL');

-- Reports, query builder and exports
-- newqueries keeps the last counted row total of each report; newreports the reports kept as SQL; report
-- and query the reports the query builder saves (title, SQL); AdHoc the reports of the report editor.
CREATE TABLE newqueries (id nvarchar(255) COLLATE NOCASE PRIMARY KEY, total int, modified datetime);
CREATE TABLE newreports (id nvarchar(255) COLLATE NOCASE PRIMARY KEY, name nvarchar(255), sqlstatement ntext);
CREATE TABLE report (report nvarchar(255) COLLATE NOCASE PRIMARY KEY, reptitle nvarchar(255), lastrun datetime, username nvarchar(255));
CREATE TABLE query (queryname nvarchar(255) COLLATE NOCASE, queryvalue ntext, rptgroup nvarchar(255), type nvarchar(50));
CREATE TABLE AdHoc (ID nvarchar(255) COLLATE NOCASE PRIMARY KEY, SQLcode ntext, lastchanged datetime, lastchangedby nvarchar(255));
INSERT INTO objects VALUES ('Page_GetReport', 'SELECT name AS Name FROM newreports WHERE id = @reportid');
INSERT INTO objects VALUES ('Page_ResetTotal', 'UPDATE newqueries SET total = NULL WHERE id = @reportid');
INSERT INTO objects VALUES ('Report_UpdateTotal_hos', 'UPDATE newqueries SET modified = NULL WHERE id = @reportid');
-- The change log of the assets, by change type; trends count its changes a day.
CREATE TABLE tblChangeLog (ChangeID INTEGER PRIMARY KEY AUTOINCREMENT, AssetID int, ChangeType nvarchar(50), Description nvarchar(4000), Changed datetime);
INSERT INTO objects VALUES ('change_overview', 'SELECT ChangeType, COUNT(*) AS Total FROM tblChangeLog WHERE ''GetChangeLog_'' || ChangeType IN (SELECT name FROM objects) GROUP BY ChangeType ORDER BY ChangeType');
INSERT INTO objects VALUES ('GetChangeLog_AssetChange', 'SELECT c.AssetID, a.AssetName, a.IPAddress, c.Description, c.Changed FROM tblChangeLog c LEFT JOIN tblAssets a ON a.AssetID = c.AssetID WHERE c.ChangeType = ''AssetChange'' ORDER BY c.Changed DESC');
INSERT INTO objects VALUES ('getTrendsData', 'SELECT date(Changed) AS Day, ChangeType, COUNT(*) AS Changes FROM tblChangeLog GROUP BY date(Changed), ChangeType ORDER BY Day, ChangeType');

-- Scan credentials and the first-run wizard
-- The scanning service's credentials by scope (GLOBAL, DOMAIN, UNIQUEIP, WINDOWS) and per IP range.
CREATE TABLE tSysCredentials (type nvarchar(20), username nvarchar(255), password nvarchar(4000), domain nvarchar(255), ip nvarchar(50), wmi bit, cimom bit, scom bit, scommanagementserver nvarchar(255), ILOmmmport int, ILOsnmpvar nvarchar(255), ILOsnmppub nvarchar(255), ILOsnmppriv nvarchar(255), ILOsshport int, maxsshattempts int, sshtimeout int, dellusername nvarchar(255), dellpassword nvarchar(4000), cimpasswordtype int, sshkeyfile nvarchar(1000));
CREATE TABLE tsysIPRangeCredentials (IPStart nvarchar(50), IPEnd nvarchar(50), Username nvarchar(255));
-- Credentials by type, their links to targets (an AD domain, WMI, SNMP or SSH target) and the links' addresses.
CREATE TABLE tblCredentials (ID INTEGER PRIMARY KEY AUTOINCREMENT, Name nvarchar(255), Login nvarchar(255), Password nvarchar(4000), CredentialType int, CredentialStatus int NOT NULL DEFAULT 0, UNIQUE (CredentialType, Login, Name));
CREATE TABLE tblCredentialLinks (LinkID INTEGER PRIMARY KEY AUTOINCREMENT, Kind int, Target nvarchar(255), CredID int, SortOrder int, Status int NOT NULL DEFAULT 0, UNIQUE (Kind, Target, CredID));
CREATE TABLE tblCredentialAddresses (AddressID INTEGER PRIMARY KEY AUTOINCREMENT, LinkID int, IPAddress nvarchar(50));
CREATE TABLE tsysIPRangeCollections (RangeColID INTEGER PRIMARY KEY AUTOINCREMENT, RangeColName nvarchar(255));
CREATE TABLE tsysIPRangeColLinks (Kind int, Target nvarchar(255), RangeColID int, SortOrder int NOT NULL DEFAULT 0, UNIQUE (Kind, Target, RangeColID));
-- The scan credentials of each kind, one row.
CREATE TABLE tsysScanCredentials (ID INTEGER PRIMARY KEY, WindowsUser nvarchar(255), WindowsPassword nvarchar(4000), WindowsDomain nvarchar(4000), DefaultUser nvarchar(255), DefaultPassword nvarchar(4000), SnmpUser nvarchar(255), SnmpPassword nvarchar(4000), SshUser nvarchar(255), SshPassword nvarchar(4000), VMwareUser nvarchar(255), VMwarePassword nvarchar(4000), LastChange datetime);
INSERT INTO tsysScanCredentials (ID) VALUES (1);
-- First-run wizard: the server it runs on (filled by the scanning service; isdomain 0 until it finds a
-- domain), the setup state, and what the wizard adds: user-scan targets, domains, workgroups, IP ranges
-- and scan jobs.
CREATE TABLE tsysSetup (servername nvarchar(255), dnsdomainname nvarchar(255), netbiosname nvarchar(255), isdomain bit NOT NULL DEFAULT 0, IPRange_min nvarchar(50), IPRange_max nvarchar(50), DatabaseUpdate bit NOT NULL DEFAULT 0, SetupDone bit NOT NULL DEFAULT 0, Warranty bit NOT NULL DEFAULT 0, WizardDone bit NOT NULL DEFAULT 0);
INSERT INTO tsysSetup (servername, dnsdomainname, netbiosname, isdomain, IPRange_min, IPRange_max) VALUES ('localhost', '', '', 0, '', '');
CREATE TABLE tsysADUserScan (Domain nvarchar(255), LdapString nvarchar(1000), LdapServer nvarchar(255));
CREATE TABLE tsysIPScanRanges (ScanServer nvarchar(255), IPStart nvarchar(50), IPEnd nvarchar(50));
CREATE TABLE tsysScanJobs (ScanServer nvarchar(255), Job nvarchar(50), Target nvarchar(255));
CREATE TABLE props (datevaluel nvarchar(50), username nvarchar(255));
INSERT INTO objects VALUES ('LsInfo', 'SELECT servername, dnsdomainname, netbiosname, isdomain, IPRange_min, IPRange_max FROM tsysSetup');
INSERT INTO objects VALUES ('LsLogin', 'UPDATE tsysScanCredentials SET WindowsUser = @_username, WindowsPassword = @_password, WindowsDomain = @_domain, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsLoginSSH', 'UPDATE tsysScanCredentials SET SshUser = @_username, SshPassword = @_password, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsLoginVMware', 'UPDATE tsysScanCredentials SET VMwareUser = @_username, VMwarePassword = @_password, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsUserAdd', 'INSERT INTO tsysADUserScan (Domain, LdapString, LdapServer) VALUES (@_domain, @_ldapstring, @_ldapserver)');
INSERT INTO objects VALUES ('LsDomainLsActive', 'INSERT INTO tsysADDomains (servername, Domain, NetbiosName) VALUES (@_servername, @_username, @_password)');
INSERT INTO objects VALUES ('LsDomainJob', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''DOMAIN'')');
INSERT INTO objects VALUES ('LsDomainAddsBTWNT', 'INSERT INTO tsysWorkgroups (servername, Workgroup) VALUES (@_servername, @_username)');
INSERT INTO objects VALUES ('LsDomainJobBTWNT', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''WORKGROUP'')');
INSERT INTO objects VALUES ('LsIpRangeAdd', 'INSERT INTO tsysIPScanRanges (ScanServer, IPStart, IPEnd) VALUES (@_servername, @_username, @_password)');
INSERT INTO objects VALUES ('LsIpRangeAddJob', 'INSERT INTO tsysScanJobs (ScanServer, Job, Target) VALUES (@_servername, ''IPRANGE'', @_username || ''-'' || @_password)');
INSERT INTO objects VALUES ('LsIpRangeAddJobJob', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''IPSCAN'')');
INSERT INTO objects VALUES ('LSDatabaseUpdate', 'UPDATE tsysSetup SET DatabaseUpdate = 1');
INSERT INTO objects VALUES ('LsStateUpdateSetup', 'UPDATE tsysSetup SET SetupDone = 1');
INSERT INTO objects VALUES ('LsSetWarranty', 'UPDATE tsysSetup SET Warranty = @_enablewarranty WHERE servername = @_servername');
INSERT INTO objects VALUES ('LsWizardEnd', 'UPDATE tsysSetup SET WizardDone = 1');

-- Scanning servers, queue, log, database and about pages
-- Scan servers as their scanning service reports itself; it is a host that is not rebuilt.
CREATE TABLE tsysScanServers (servername nvarchar(255) COLLATE NOCASE PRIMARY KEY, serverstate nvarchar(50), TimeStampServerState datetime, ServerStart datetime, Version nvarchar(50));
-- Scanning methods of a server, and the computers never to scan.
CREATE TABLE tsysDonotscan (Computername nvarchar(255));
CREATE TABLE tsysADDomains (servername nvarchar(255) COLLATE NOCASE, Domain nvarchar(255), NetbiosName nvarchar(255));
CREATE TABLE tsysADDomainOU (servername nvarchar(255) COLLATE NOCASE, OU nvarchar(1000));
CREATE TABLE tsysADSites (servername nvarchar(255) COLLATE NOCASE, Site nvarchar(255));
CREATE TABLE tsysWorkgroups (servername nvarchar(255) COLLATE NOCASE, Workgroup nvarchar(255));
CREATE TABLE tsysIPRangeCrawler (servername nvarchar(255) COLLATE NOCASE, IPStart nvarchar(50), IPEnd nvarchar(50));
CREATE TABLE tsysExcludeIP (servername nvarchar(255) COLLATE NOCASE, IP nvarchar(50));
CREATE TABLE tsysEventlog (servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Enabled bit NOT NULL DEFAULT 1, PullDate datetime);
CREATE TABLE tsysSchedule (id INTEGER PRIMARY KEY AUTOINCREMENT, servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Description nvarchar(1000), Enabled bit NOT NULL DEFAULT 1);
CREATE TABLE tsysUserSchedule (id INTEGER PRIMARY KEY AUTOINCREMENT, servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Description nvarchar(1000), Enabled bit NOT NULL DEFAULT 1);
INSERT INTO objects VALUES ('LSUsersSelectTsysDonotscan', 'SELECT * FROM tsysDonotscan ORDER BY Computername');
INSERT INTO objects VALUES ('LSCoreSelectRsiComputerSystem', 'SELECT * FROM tsysScanServers ORDER BY servername');
INSERT INTO objects VALUES ('LSUsersSelectScanServerPerID', 'SELECT * FROM tsysScanServers WHERE servername = @scanner');
INSERT INTO objects VALUES ('LSCoreSelectTSIADDomains', 'SELECT Domain FROM tsysADDomains WHERE servername = @scanner ORDER BY Domain');
INSERT INTO objects VALUES ('LSOSCoreSelectTSADDomainOU', 'SELECT OU FROM tsysADDomainOU WHERE servername = @scanner ORDER BY OU');
INSERT INTO objects VALUES ('LSOSCoreSelectADSites', 'SELECT Site FROM tsysADSites WHERE servername = @scanner ORDER BY Site');
INSERT INTO objects VALUES ('LSCoreSelectTSysWorkgroups', 'SELECT Workgroup FROM tsysWorkgroups WHERE servername = @scanner ORDER BY Workgroup');
INSERT INTO objects VALUES ('LSCoreSelectTSysRangeCrawler', 'SELECT IPStart, IPEnd FROM tsysIPRangeCrawler WHERE servername = @scanner ORDER BY IPStart');
INSERT INTO objects VALUES ('LSCoreSelectTSysExcludeIP', 'SELECT IP FROM tsysExcludeIP WHERE servername = @scanner ORDER BY IP');
INSERT INTO objects VALUES ('LSCoreSelectTSysEventlog', 'SELECT Name, Enabled, PullDate FROM tsysEventlog WHERE servername = @scanner ORDER BY Name');
INSERT INTO objects VALUES ('LSUsersSelectTSysSchedule', 'SELECT id, Name, Description, Enabled FROM tsysSchedule WHERE servername = @scanner ORDER BY Name');
INSERT INTO objects VALUES ('LSOSUsersSelectTSysUserSchedule', 'SELECT id, Name, Description, Enabled FROM tsysUserSchedule WHERE servername = @scanner ORDER BY Name');
INSERT INTO objects VALUES ('LSCoreSelectTSysIprangeCredential', 'SELECT * FROM tsysIPRangeCredentials ORDER BY IPStart');
-- Scan queues of a server: addresses to scan (IP scan) and computers being connected to (state 1 = active).
CREATE TABLE tsysIPScanQueue (servername nvarchar(255) COLLATE NOCASE, Hostname nvarchar(255), IP nvarchar(50), Domainworkgroup nvarchar(255), IPStatus nvarchar(50), IPResult nvarchar(50));
CREATE TABLE tsysConnectingScan (servername nvarchar(255) COLLATE NOCASE, Hostname nvarchar(255), IP nvarchar(50), Domainworkgroup nvarchar(255), IPStatus nvarchar(50), IPResult nvarchar(50), state int NOT NULL DEFAULT 0);
INSERT INTO objects VALUES ('LSCoreSelectScanservers', 'SELECT * FROM tsysScanServers ORDER BY servername');
INSERT INTO objects VALUES ('LSCoreWINSelectFirstScanServers', 'SELECT TOP 1 * FROM tsysScanServers ORDER BY servername');
INSERT INTO objects VALUES ('LSCoreWINSelectScanserver', 'SELECT * FROM tsysScanServers WHERE servername = @servername');
INSERT INTO objects VALUES ('LSCoreWINSelectActiveIPscanToCommence', 'SELECT Hostname, IP, Domainworkgroup, IPStatus, IPResult FROM tsysIPScanQueue WHERE servername = @scanner ORDER BY rowid');
INSERT INTO objects VALUES ('LSCoreWINSelectActiveConnectingScan', 'SELECT Hostname, IP, Domainworkgroup, IPStatus, IPResult, state FROM tsysConnectingScan WHERE servername = @scanner ORDER BY rowid');
-- Server log
CREATE TABLE tsysServerLog (id INTEGER PRIMARY KEY AUTOINCREMENT, servername nvarchar(255) COLLATE NOCASE, LogTime datetime, Message nvarchar(4000));
INSERT INTO objects VALUES ('select8', 'SELECT servername AS scanserver FROM tsysScanServers ORDER BY servername');
INSERT INTO objects VALUES ('select19', 'SELECT LogTime, Message FROM tsysServerLog WHERE servername = @scanserver ORDER BY LogTime DESC, id DESC');
-- Service options of a server; upd9 tells the services that the options changed.
CREATE TABLE Configuration (servername nvarchar(255) COLLATE NOCASE NOT NULL PRIMARY KEY, usewmilookups bit, usesnmplookups bit, networkrange1 bit, networkrange2 bit, esmtpauth bit, esmtpssl bit, esmtpreplyto bit, enablesnmpv1 bit, portnumber nvarchar(10), ipfilter nvarchar(255), timelimit nvarchar(10), esmtpaddress nvarchar(255), esmtpport nvarchar(10), mailsubject nvarchar(255), systemtrays bit, runservice bit, networkrange1proto bit, networkrange2proto bit, "key" nvarchar(255), totalips nvarchar(20), usedips nvarchar(20), configchanged bit NOT NULL DEFAULT 0);
INSERT INTO objects VALUES ('select22', 'SELECT * FROM Configuration WHERE servername = @servername');
INSERT INTO objects VALUES ('upd9', 'UPDATE Configuration SET configchanged = 1');
-- E-mail alerts: sites, mail groups, custom reports and event alerts.
CREATE TABLE tblsites (sitename nvarchar(255), scanserver nvarchar(255));
CREATE TABLE tblmailgroups (id INTEGER PRIMARY KEY AUTOINCREMENT, reporttype int, groupname nvarchar(255), mailaddress nvarchar(255));
CREATE TABLE tlkpcustomreports (id INTEGER PRIMARY KEY AUTOINCREMENT, reporttype int, reportname nvarchar(255), deletechk bit NOT NULL DEFAULT 0);
CREATE TABLE tsysEventAlerts (id INTEGER PRIMARY KEY AUTOINCREMENT, Eventlog nvarchar(255), EventCode int, mailgroup nvarchar(255));
-- Update check in the browser (the flag the about page shows)
INSERT INTO objects VALUES ('upd17', 'UPDATE SETTINGS SET UpdateCheck = @servername');
-- Settings of each scan server (database server page); id is the server's name.
CREATE TABLE serverconfig (id nvarchar(255) COLLATE NOCASE NOT NULL PRIMARY KEY, reset bit NOT NULL DEFAULT 0, error bit NOT NULL DEFAULT 0, info bit NOT NULL DEFAULT 0, debug bit NOT NULL DEFAULT 0, nscan bit NOT NULL DEFAULT 0, dscan bit NOT NULL DEFAULT 0, uname nvarchar(255), domain nvarchar(255), ldapserver nvarchar(255), ldapdirectory nvarchar(255), ldapuser nvarchar(255), ldappassword nvarchar(255), ldapauth bit NOT NULL DEFAULT 0, ldapssl bit NOT NULL DEFAULT 0, wins bit NOT NULL DEFAULT 0, instance nvarchar(10) NOT NULL DEFAULT '', showwarn nvarchar(10) NOT NULL DEFAULT 'False', description nvarchar(1000), scansabs bit NOT NULL DEFAULT 0, deleteinactive bit NOT NULL DEFAULT 0, wmi bit NOT NULL DEFAULT 0, ssh bit NOT NULL DEFAULT 0, agentscan bit NOT NULL DEFAULT 0, agent bit NOT NULL DEFAULT 0, agent_days int NOT NULL DEFAULT 0, agentlog bit NOT NULL DEFAULT 0, agentupdate bit NOT NULL DEFAULT 0, agentremove bit NOT NULL DEFAULT 0, loaddbone nvarchar(50), loaddbtwo nvarchar(50), ftpsite nvarchar(255), ftpuser nvarchar(255), ftppass nvarchar(1000), ftppwc nvarchar(50), ftpnotify bit NOT NULL DEFAULT 0);

-- Software licences and product keys
-- Software licences (SoftwareLicenses) with their devices, configurations, contracts and exclusions
-- (LicenseDevices), users, software, attachments and excluded files; the installed software they are
-- counted against (SoftwareInventory); the product keys (TSysProductKeys).
CREATE TABLE SoftwareLicenses (Id INTEGER PRIMARY KEY AUTOINCREMENT, ColumnSoftwareName nvarchar(255), ColumnVendor nvarchar(255), ColumnLicense_Type nvarchar(255), ColumnPrice float, ColumnPO datetime, ColumnQuantity int, ColumnAppVersion nvarchar(255), DeviceLicense bit NOT NULL DEFAULT 0, Quantity int, QuantityPO int, Cost float, Notes ntext, Deleted bit NOT NULL DEFAULT 0);
CREATE TABLE LicenseDevices (Id INTEGER PRIMARY KEY AUTOINCREMENT, LicenseId int, Name nvarchar(255), Device nvarchar(255), Type nvarchar(255), Quantity int, Cost float, PONumber datetime, Exclude bit NOT NULL DEFAULT 0, Deleted bit NOT NULL DEFAULT 0);
CREATE TABLE LicenseUsers (Id INTEGER PRIMARY KEY AUTOINCREMENT, LicenseId int, Name nvarchar(255), Deleted bit NOT NULL DEFAULT 0);
CREATE TABLE LicenseSoftware (Id INTEGER PRIMARY KEY AUTOINCREMENT, LicenseId int, SoftwareName nvarchar(255), SoftwareVersion nvarchar(255), SoftwareId nvarchar(255));
CREATE TABLE SoftwareLicenceFiles (Id INTEGER PRIMARY KEY AUTOINCREMENT, LicenseId int, FileName nvarchar(255), RealFileName nvarchar(50), DateUploaded datetime, DateModified datetime, Pref nvarchar(255), Deleted bit NOT NULL DEFAULT 0);
CREATE TABLE ExcludedFiles (Id INTEGER PRIMARY KEY AUTOINCREMENT, LicenseId int, FileName nvarchar(255), RealFileName nvarchar(50), DateUploaded datetime, DateModified datetime, Pref nvarchar(255), Deleted bit NOT NULL DEFAULT 0);
CREATE TABLE SoftwareInventory (SoftwareName nvarchar(255), SoftwarePublisher nvarchar(255), SoftwareVersion nvarchar(255));
CREATE TABLE TSysProductKeys (RecordID INTEGER PRIMARY KEY AUTOINCREMENT, Username nvarchar(255), ProductKey nvarchar(255) NOT NULL UNIQUE, LicenseV nvarchar(255), Description nvarchar(255), Counts int NOT NULL DEFAULT 0, Stock bit NOT NULL DEFAULT 0, Used bit NOT NULL DEFAULT 0, LicenseType int NOT NULL DEFAULT 0);
INSERT INTO objects VALUES ('LSUsersSelectLicenseKey', 'SELECT LICENSEKEY AS licensekey FROM SETTINGS');
INSERT INTO objects VALUES ('LSUsersUpdateLicenseKey', 'UPDATE SETTINGS SET LICENSEKEY = @licensekey');
-- Nothing here keeps a copy of the product keys or licences that would need refreshing.
INSERT INTO objects VALUES ('LSCoreUpdateITRackerComponent', 'SELECT 0');
INSERT INTO objects VALUES ('LSUsersSelectLicenseTracker', 'SELECT sl.ColumnSoftwareName AS Software, sl.ColumnVendor AS Vendor, sl.ColumnLicense_Type AS LicenseType, sl.ColumnQuantity AS Licenses, (SELECT COUNT(*) FROM SoftwareInventory si WHERE si.SoftwareName = sl.ColumnSoftwareName) AS Installations, sl.ColumnPrice AS Price FROM SoftwareLicenses sl WHERE sl.Deleted = 0 ORDER BY sl.ColumnSoftwareName');
INSERT INTO objects VALUES ('LSOSUsersSelectLicenseTracker', 'SELECT LicenseV AS Product, COUNT(*) AS Keys, SUM(Used) AS Used, SUM(Stock) AS InStock, SUM(Counts) AS Counts FROM TSysProductKeys GROUP BY LicenseV ORDER BY LicenseV');
INSERT INTO objects VALUES ('LSCoreInsertTSysProductKeys', 'INSERT INTO TSysProductKeys (Username, ProductKey, LicenseV, Description) VALUES (@username, @productkey, @licensev, @description)');
INSERT INTO objects VALUES ('LSCoreInsertTSysProductKeysSpecific', 'INSERT INTO TSysProductKeys (Used, Stock, LicenseType, Username, ProductKey, Description) VALUES (@usechk, @stockchk, @licensetype, @username, @serialnumber, @description)');
INSERT INTO objects VALUES ('LSCoreDeleteTSysProductKeys', 'DELETE FROM TSysProductKeys WHERE RecordID = @recordid');
INSERT INTO objects VALUES ('LSCoreUpdateTSysProductKeys', 'UPDATE TSysProductKeys SET Counts = @counts WHERE RecordID = @recordid');
INSERT INTO objects VALUES ('LSCoreUpdateTSysProductKeysStock', 'UPDATE TSysProductKeys SET Stock = @state WHERE RecordID = @recordid');
INSERT INTO objects VALUES ('LSCoreUpdateTSysProductKeysUsed', 'UPDATE TSysProductKeys SET Used = @state WHERE RecordID = @recordid');

-- Asset mapping and asset groups
-- AssetGroups (above) in the order of the IP-range group's INSERT without a column list; the names of
-- the columns it fills by position only (Column3, 6, 8, 9) are not in the code.
-- A range is stored once: adding it again answers "Duplicate IP-Range!".
CREATE UNIQUE INDEX AssetGroups_IPRange ON AssetGroups (ipFrom, ipTo);
-- The asset-mapping tree: the software's own nodes lie below id 900, nodes added by hand from 900 up.
-- ParentID refuses text that is no number, as SQL Server Compact's int column does.
CREATE TABLE tsysassetmappingnodes (computername INTEGER PRIMARY KEY, ParentID int CHECK (ParentID IS NULL OR typeof(ParentID) = 'integer'), groupname nvarchar(255), warningRule ntext, warningRuleVars ntext, SQLrule ntext, rcrd nvarchar(255));
CREATE TABLE tsysviews (computername int, tblmappingtable nvarchar(255));
CREATE TABLE LOOKUP_IP_Scan_Ranges (IPScanRangeID INTEGER PRIMARY KEY AUTOINCREMENT, ScanRangeListName nvarchar(255));
CREATE TABLE LOOKUP_IP_Countries (CountryCode nvarchar(10), CountryFullName nvarchar(255));
CREATE VIEW Asset_Enumeration AS SELECT AssetID, AssetName, Domain AS Userdomain, IPAddress, MacAddress, Username, AssetType AS Type, Custom, Lastseen, Description, Last_IPRange, Last_IPCountry FROM tblAssets;
CREATE TABLE IPRanges (AssetGroupID int, IPFrom bigint, IPTo bigint);
CREATE TABLE AssetGroups_Assets (AssetID int, AssetGroupID int);
CREATE TABLE LOOKUP_AssetGroups_Assets_Add_History (AssetID int, AssetGroupID int);
-- Permission groups of the console's users
CREATE TABLE tblusergroups (groupnameid INTEGER PRIMARY KEY, groupname nvarchar(255), FilterAuthentication int, grouptype nvarchar(50), permissiongroupid nvarchar(50));
CREATE TABLE tblusergrouppermissions (userid int, groupnameid int);
CREATE TABLE tblpermissiongrouptranslations (permissiongroupid nvarchar(50), translation nvarchar(255));

-- Configuration pages
-- Asset pages configuration: custom asset actions, views, asset links and the downloads folder
CREATE TABLE tsysassetactions (id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(255));
CREATE TABLE tsysassets (name nvarchar(255));
CREATE TABLE tsysoptions (downloadsfolder nvarchar(1000));
INSERT INTO tsysoptions (downloadsfolder) VALUES ('');
-- Asset detail pages, custom descriptor fields, translations and the asset tables' settings
CREATE TABLE assetpages (id INTEGER PRIMARY KEY AUTOINCREMENT, uniqueid nvarchar(255) UNIQUE, assetTypeID nvarchar(255), Label nvarchar(255), TableID int, spanmaster nvarchar(255), visible int NOT NULL DEFAULT 1, tab int NOT NULL DEFAULT 0, summary int NOT NULL DEFAULT 0, derived nvarchar(255));
CREATE TABLE assettypecustomfields (id INTEGER PRIMARY KEY AUTOINCREMENT, Icon nvarchar(255), FieldName nvarchar(255) UNIQUE, ShowAs nvarchar(255), SortOrder int, Tab bit, Details bit, Summary bit);
CREATE TABLE customconnectors (id INTEGER PRIMARY KEY AUTOINCREMENT, name nvarchar(255), visible int NOT NULL DEFAULT 1);
CREATE TABLE languages (token nvarchar(255), value nvarchar(4000));
CREATE TABLE tables (tableid INTEGER PRIMARY KEY AUTOINCREMENT, db nvarchar(255), filter nvarchar(255), sortdesc bit NOT NULL DEFAULT 0, tableRelationShipSQL ntext);
-- Reports (queries) as the authoring grid lists them: folder 0/1/2, types 1-4
CREATE TABLE reports (reportid INTEGER PRIMARY KEY AUTOINCREMENT, display nvarchar(255), descript nvarchar(4000), folder int NOT NULL DEFAULT 1, types int NOT NULL DEFAULT 0);
-- Custom scanning: user settings, exclusion rules, remote actions, projects, notes and the change log
CREATE TABLE lsuserscf (assetusername int PRIMARY KEY, Language nvarchar(50), userscfinfo int, activeu bit NOT NULL DEFAULT 1);
CREATE TABLE tsystemlog (id INTEGER PRIMARY KEY AUTOINCREMENT, timea datetime, changelog nvarchar(255), logtype nvarchar(50));
CREATE TABLE ConfigScanRemoteActionTO (CSTOid INTEGER PRIMARY KEY AUTOINCREMENT, TOEnable int NOT NULL DEFAULT 0);
CREATE TABLE Messages (MId INTEGER PRIMARY KEY AUTOINCREMENT, Task int, subject nvarchar(255), message ntext);
-- User pages: FTP accounts (three options each), saved queries and menus (reports) and web users (sys_webRoles)
CREATE TABLE ftpusers (name nvarchar(255) UNIQUE, password nvarchar(255), icon nvarchar(255), ftpdirlength int, allow_ftp bit NOT NULL DEFAULT 0, allow_dirs_custom bit NOT NULL DEFAULT 0, usesnmplookups bit NOT NULL DEFAULT 0);
INSERT INTO objects VALUES ('upd_mergeftpuser', 'UPDATE ftpusers SET name = @servername, password = @password, ftpdirlength = @allow_ftp WHERE name = @name; INSERT INTO ftpusers (name, password, ftpdirlength) SELECT @servername, @password, @allow_ftp WHERE changes() = 0');
INSERT INTO objects VALUES ('upd_addftpuser', 'UPDATE ftpusers SET password = @servername, icon = @password, ftpdirlength = @ftpdirlength, allow_ftp = @allow_ftp, allow_dirs_custom = @allow_dirs_custom, usesnmplookups = @usesnmplookups WHERE name = @name');
INSERT INTO objects VALUES ('upd19', 'UPDATE ftpusers SET allow_ftp = @servername WHERE name = @name');
INSERT INTO objects VALUES ('upd20', 'UPDATE ftpusers SET allow_dirs_custom = @servername WHERE name = @name');
INSERT INTO objects VALUES ('upd21', 'UPDATE ftpusers SET usesnmplookups = @servername WHERE name = @name');
INSERT INTO objects VALUES ('del9', 'DELETE FROM ftpusers WHERE name = @name');
INSERT INTO objects VALUES ('del11', 'DELETE FROM reports WHERE reportid = @servername');
INSERT INTO objects VALUES ('del13', 'DELETE FROM reports WHERE display = @servername');
INSERT INTO objects VALUES ('upd_webuser', 'INSERT INTO sys_webRoles (Name, WebRole) VALUES (@servername, @name)');
INSERT INTO objects VALUES ('upd18', 'UPDATE sys_webRoles SET Name = @name, WebRole = @password WHERE id = @servername');
INSERT INTO objects VALUES ('del16', 'DELETE FROM sys_webRoles WHERE id = @servername');
-- Wait times: one row of settings (ItemWaittime adds waittimeUUID and three more columns on its first run)
CREATE TABLE tlkpWaittime (waittime int DEFAULT 1, filecheckup int DEFAULT 1, file_url int DEFAULT 1, waitwarranty int DEFAULT 1, powerfullbiosTime int DEFAULT 1, savebiosTime int DEFAULT 1, fileTime int DEFAULT 1, pcbackupAssetTag_usingNagent int DEFAULT 1, pcbackupAssetTag_usingNagent2 int DEFAULT 1, pcbackupAssetTag_usingNagent4 int DEFAULT 1, nAgentOAksleyupdateServer int DEFAULT 1, nAgentOAksleyTag_ONLY2 int DEFAULT 1, nAgentOAksleyTag_ONLY3 int DEFAULT 1, WMItime1 int DEFAULT 1, WMItime2 int DEFAULT 1, WMIWarrantyServerFiletime int DEFAULT 1, remoteWMIScriptTime1 int DEFAULT 1, remoteWMIScriptTime3 int DEFAULT 1, remoteWMIscriptShellTime4 int DEFAULT 1, unwarrantyTime int DEFAULT 1, unwarrantyPCversionTime int DEFAULT 1, unwarrantyversionRemoveTime int DEFAULT 1, lastLogonUsersusingNagenttime1 int DEFAULT 1, lastLogonUsersusingNagenttime2 int DEFAULT 1, lastLogonUsersusingNagenttime3 int DEFAULT 1, AssettagexstendeDescription_Time1 int DEFAULT 1, AssettagexstendeDescription_Time2 int DEFAULT 1, AssettagexstendeDescription_PCMSTime int DEFAULT 1, NagenTagexstendeDescriptionpcmsoly int DEFAULT 1, NagenTagexstendeDescriptionpcmsoly2 int DEFAULT 1, NagenTagexstendeDescriptionpcmsoly3 int DEFAULT 1, nagentsererialNumbertime1 int DEFAULT 1, nagentsererialNumbertime2 int DEFAULT 1, nagentsererialNumbertime3 int DEFAULT 1, robocopyLogTime int DEFAULT 1, robocopyTime int DEFAULT 1, networkTime int DEFAULT 1, pingTime int DEFAULT 1, NetTime int DEFAULT 1, webPingTime int DEFAULT 1, LanplanTime int DEFAULT 1, ipsettingApplytime int DEFAULT 1, lanplanConvertToDbTime int DEFAULT 1, lanplanapplyTime int DEFAULT 1, NetworkConvertToDbTime int DEFAULT 1, wmiPingtime int DEFAULT 1, ipsc2_filewarranty int DEFAULT 1, ipsc2_wmiwarranty int DEFAULT 1, wmiWarrantyGetSerialTime int DEFAULT 1, ipsc2_filewarranty_main int DEFAULT 1, ipsc2_wmiwarranty_main int DEFAULT 1, wmiwarrantyGetSerialTime_main int DEFAULT 1, wmiPingtime_ipsc2Agent int DEFAULT 1, ipsc2Agent_filewarranty int DEFAULT 1, ipsc2Agent_wmi int DEFAULT 1, wipsc1process_wmiwarrantyGetSerialTime int DEFAULT 1, Ipscanfileprocess int DEFAULT 1, ipscanpsexectime int DEFAULT 1, logonusingIpscantime1 int DEFAULT 1, logonusingIpscantime2 int DEFAULT 1, logonusingIpscantime3 int DEFAULT 1, lastlogondCollectTime int DEFAULT 1, lastLogonUsersUsingNagentCollectTime int DEFAULT 1, lastLogongeterateUpdateTime int DEFAULT 1, lastlogondCollectTimenagent int DEFAULT 1, lastLogonDateUsernagent_Nagent2 int DEFAULT 1, lastLogonDateUsernagentupdateTime int DEFAULT 1, collectinfofromnagent2 int DEFAULT 1, nagentRprocesTime int DEFAULT 1, nagentcleantime int DEFAULT 1, clearTime int DEFAULT 1, insertTime int DEFAULT 1, lastSeenTime int DEFAULT 1, userdomainfileTime int DEFAULT 1, userDomainQuertyTime int DEFAULT 1, userDomainInserttime int DEFAULT 1, pollTime int DEFAULT 1, ipsc1_wmiwarranty int DEFAULT 1, SCCMpollTime int DEFAULT 1, SCCMpolltimeMakefile int DEFAULT 1, SCCMpolltimeupdate1 int DEFAULT 1, SCCMfileInserttime int DEFAULT 1, SCCMfilebackuptime int DEFAULT 1, SCCMfileupdateQuerytime1 int DEFAULT 1, customreportMYSQLTime int DEFAULT 1, customreportQSLTime int DEFAULT 1, customreportsqlsvverfiletime int DEFAULT 1, SCCMremoteScriptpolltime1 int DEFAULT 1, SCCMremoteScriptpolltimeFileCheck int DEFAULT 1, SCCMremoteScriptpolltimescideExecute int DEFAULT 1, SCCMScripttime1 int DEFAULT 1, SCCMScripttime2 int DEFAULT 1, SCCMScripttime3 int DEFAULT 1, SCCMownerSynctime1 int DEFAULT 1, SCCMownerSynctime2 int DEFAULT 1, SCCMownerSynctime3 int DEFAULT 1, SCCMownerInserttime4 int DEFAULT 1, SCCMownerSynctime5 int DEFAULT 1, SCCMownerSynctime6 int DEFAULT 1, sslTime1 int DEFAULT 1, sslTime2 int DEFAULT 1, sslTime3 int DEFAULT 1, sslnoTime1 int DEFAULT 1, sslnoTime2 int DEFAULT 1, sslnoTime3 int DEFAULT 1, NotagenRAMSerialtime1 int DEFAULT 1, NagenRAMSerialtime2 int DEFAULT 1, NagenRAMSerialtime3 int DEFAULT 1, NotagenRAMSerial int DEFAULT 1, NagenRAMSerial2 int DEFAULT 1, NagenRAMSerial3 int DEFAULT 1, SCCMfieldInserttime int DEFAULT 1, SCCMfieldupdateqery1 int DEFAULT 1, SCCMfieldupdateqery2 int DEFAULT 1, SCCMCollectionsQuerytime1 int DEFAULT 1, SCCMCollectionsQuerytime2 int DEFAULT 1, SCCMCollectionsQuerytime3 int DEFAULT 1, SCCMCollectionstime2 int DEFAULT 1, SCCMCollectionstime3 int DEFAULT 1, SCCMCollectionsUpdateTime4 int DEFAULT 1, updatewindowsdomain int DEFAULT 1, updatewindowsdomainOU int DEFAULT 1, updatewindowsdomainXML int DEFAULT 1, updateAssettagADtime int DEFAULT 1, updateAssettagADVerificationtime1 int DEFAULT 1, updateAssettagADVerificationtime2 int DEFAULT 1, AgentDownloadWindowsDomain4 int DEFAULT 1, AgentDownloadWindowsDomain3 int DEFAULT 1, AgentDownloadWindowsDomain2 int DEFAULT 1, ADOUselectionTime1 int DEFAULT 1, ADOUselectionTime2 int DEFAULT 1, ADOUselectionTime3 int DEFAULT 1, ADDomainsconnectIntroductionTime int DEFAULT 1, ADDomainsconnecttime1 int DEFAULT 1, ADDomainsconnecttime2 int DEFAULT 1, winADconnectTime1 int DEFAULT 1, winADconnectTime2 int DEFAULT 1, winADconnectTime3 int DEFAULT 1, getdataTime int DEFAULT 1, getdataTime2 int DEFAULT 1, getreportTime3 int DEFAULT 1, negativesettingYesupdateTme int DEFAULT 1, negativesettingYesupdateTme2 int DEFAULT 1, negativesettingYesupdateTme3 int DEFAULT 1, negativesettingNoupdateTme int DEFAULT 1, negativesettingNoupdateTme2 int DEFAULT 1, negativesettingNoupdateTme3 int DEFAULT 1, pcstatusmarkresultTime int DEFAULT 1, pcstatusmarkresultTime2 int DEFAULT 1, pcstatusmarkResultTime3 int DEFAULT 1, sendmailfilequertime int DEFAULT 1, sendmailmysqlreptime int DEFAULT 1, sendmailsqlsevertime int DEFAULT 1, deletePreviousRalvorix int DEFAULT 1, detectSiteNodeTime1 int DEFAULT 1, detectNow_LSnetwork1time int DEFAULT 1, cleanupHistoryTime int DEFAULT 1, cleanupEventlogTime int DEFAULT 1, cleanupScanErrorsTime int DEFAULT 1, cleanupLogonHistoryTime int DEFAULT 1, cleanupSoftwareHistoryTime int DEFAULT 1, cleanupDeviceHistoryTime int DEFAULT 1, cleanupPrinterHistoryTime int DEFAULT 1, cleanupUserHistoryTime int DEFAULT 1, cleanupSiteHistoryTime int DEFAULT 1, cleanupAlertHistoryTime int DEFAULT 1, cleanupReportHistoryTime int DEFAULT 1);
INSERT INTO tlkpWaittime DEFAULT VALUES;
-- An item's wait-time comment (-1 none, 5 the default) and the cache marker rows it clears
CREATE TABLE _itemwaittime (_itemwaittimeident INTEGER PRIMARY KEY, _itemwaittimecommentident int);
CREATE TABLE _info (_name nvarchar(255));
