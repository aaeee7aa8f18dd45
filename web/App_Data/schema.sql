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
CREATE TABLE tblAssets (AssetID INTEGER PRIMARY KEY AUTOINCREMENT, AssetName nvarchar(255), AssetType int, Domain nvarchar(255), IPAddress nvarchar(50));
CREATE TABLE AssetGroups (AssetGroupsID INTEGER PRIMARY KEY AUTOINCREMENT, AssetGroupName nvarchar(255));
INSERT INTO objects VALUES ('Domain', 'SELECT Domain, COUNT(*) AS Total FROM tblAssets GROUP BY Domain ORDER BY Domain');
INSERT INTO objects VALUES ('Devices', 'SELECT AssetType, COUNT(*) AS Total FROM tblAssets GROUP BY AssetType ORDER BY AssetType');
INSERT INTO objects VALUES ('Assetgroups', 'SELECT AssetGroupsID, AssetGroupName FROM AssetGroups ORDER BY AssetGroupName');

-- Dashboard tabs, widgets and user settings

-- Asset pages

-- Reports, query builder and exports

-- Scan credentials and the first-run wizard

-- Scanning servers, queue, log, database and about pages
-- Scan servers as their scanning service reports itself; it is a host that is not rebuilt.
CREATE TABLE tsysScanServers (servername nvarchar(255) COLLATE NOCASE PRIMARY KEY, serverstate nvarchar(50), TimeStampServerState datetime, ServerStart datetime, Version nvarchar(50));
-- Scanning methods of a server, and the computers never to scan.
CREATE TABLE tsysDonotscan (Computername nvarchar(255));
CREATE TABLE tsysADDomains (servername nvarchar(255) COLLATE NOCASE, Domain nvarchar(255));
CREATE TABLE tsysADDomainOU (servername nvarchar(255) COLLATE NOCASE, OU nvarchar(1000));
CREATE TABLE tsysADSites (servername nvarchar(255) COLLATE NOCASE, Site nvarchar(255));
CREATE TABLE tsysWorkgroups (servername nvarchar(255) COLLATE NOCASE, Workgroup nvarchar(255));
CREATE TABLE tsysIPRangeCrawler (servername nvarchar(255) COLLATE NOCASE, IPStart nvarchar(50), IPEnd nvarchar(50));
CREATE TABLE tsysExcludeIP (servername nvarchar(255) COLLATE NOCASE, IP nvarchar(50));
CREATE TABLE tsysEventlog (servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Enabled bit NOT NULL DEFAULT 1, PullDate datetime);
CREATE TABLE tsysSchedule (id INTEGER PRIMARY KEY AUTOINCREMENT, servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Description nvarchar(1000), Enabled bit NOT NULL DEFAULT 1);
CREATE TABLE tsysUserSchedule (id INTEGER PRIMARY KEY AUTOINCREMENT, servername nvarchar(255) COLLATE NOCASE, Name nvarchar(255), Description nvarchar(1000), Enabled bit NOT NULL DEFAULT 1);
CREATE TABLE IF NOT EXISTS tsysIPRangeCredentials (IPStart nvarchar(50), IPEnd nvarchar(50));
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
CREATE TABLE serverconfig (id nvarchar(255) COLLATE NOCASE NOT NULL PRIMARY KEY, reset bit NOT NULL DEFAULT 0, error bit NOT NULL DEFAULT 0, info bit NOT NULL DEFAULT 0, debug bit NOT NULL DEFAULT 0, nscan bit NOT NULL DEFAULT 0, dscan bit NOT NULL DEFAULT 0, uname nvarchar(255), domain nvarchar(255), ldapserver nvarchar(255), ldapdirectory nvarchar(255), ldapuser nvarchar(255), ldappassword nvarchar(255), ldapauth bit NOT NULL DEFAULT 0, ldapssl bit NOT NULL DEFAULT 0, wins bit NOT NULL DEFAULT 0, instance nvarchar(10) NOT NULL DEFAULT 'False', showwarn nvarchar(10) NOT NULL DEFAULT 'False', description nvarchar(1000), scansabs bit NOT NULL DEFAULT 0, deleteinactive bit NOT NULL DEFAULT 0, wmi bit NOT NULL DEFAULT 0, ssh bit NOT NULL DEFAULT 0, agentscan bit NOT NULL DEFAULT 0, agent bit NOT NULL DEFAULT 0, agent_days int NOT NULL DEFAULT 0, agentlog bit NOT NULL DEFAULT 0, agentupdate bit NOT NULL DEFAULT 0, agentremove bit NOT NULL DEFAULT 0, loaddbone nvarchar(50), loaddbtwo nvarchar(50), ftpsite nvarchar(255), ftpuser nvarchar(255), ftppass nvarchar(1000), ftppwc nvarchar(50), ftpnotify bit NOT NULL DEFAULT 0);

-- Software licences and product keys

-- Asset mapping and asset groups

-- Configuration pages
