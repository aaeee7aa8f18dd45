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
CREATE TABLE tsysADDomains (ScanServer nvarchar(255), Domain nvarchar(255), NetbiosName nvarchar(255));
CREATE TABLE tsysWorkgroups (ScanServer nvarchar(255), Workgroup nvarchar(255));
CREATE TABLE tsysIPScanRanges (ScanServer nvarchar(255), IPStart nvarchar(50), IPEnd nvarchar(50));
CREATE TABLE tsysScanJobs (ScanServer nvarchar(255), Job nvarchar(50), Target nvarchar(255));
CREATE TABLE props (datevaluel nvarchar(50), username nvarchar(255));
INSERT INTO objects VALUES ('LsInfo', 'SELECT servername, dnsdomainname, netbiosname, isdomain, IPRange_min, IPRange_max FROM tsysSetup');
INSERT INTO objects VALUES ('LsLogin', 'UPDATE tsysScanCredentials SET WindowsUser = @_username, WindowsPassword = @_password, WindowsDomain = @_domain, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsLoginSSH', 'UPDATE tsysScanCredentials SET SshUser = @_username, SshPassword = @_password, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsLoginVMware', 'UPDATE tsysScanCredentials SET VMwareUser = @_username, VMwarePassword = @_password, LastChange = GETDATE()');
INSERT INTO objects VALUES ('LsUserAdd', 'INSERT INTO tsysADUserScan (Domain, LdapString, LdapServer) VALUES (@_domain, @_ldapstring, @_ldapserver)');
INSERT INTO objects VALUES ('LsDomainLsActive', 'INSERT INTO tsysADDomains (ScanServer, Domain, NetbiosName) VALUES (@_servername, @_username, @_password)');
INSERT INTO objects VALUES ('LsDomainJob', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''DOMAIN'')');
INSERT INTO objects VALUES ('LsDomainAddsBTWNT', 'INSERT INTO tsysWorkgroups (ScanServer, Workgroup) VALUES (@_servername, @_username)');
INSERT INTO objects VALUES ('LsDomainJobBTWNT', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''WORKGROUP'')');
INSERT INTO objects VALUES ('LsIpRangeAdd', 'INSERT INTO tsysIPScanRanges (ScanServer, IPStart, IPEnd) VALUES (@_servername, @_username, @_password)');
INSERT INTO objects VALUES ('LsIpRangeAddJob', 'INSERT INTO tsysScanJobs (ScanServer, Job, Target) VALUES (@_servername, ''IPRANGE'', @_username || ''-'' || @_password)');
INSERT INTO objects VALUES ('LsIpRangeAddJobJob', 'INSERT INTO tsysScanJobs (ScanServer, Job) VALUES (@_servername, ''IPSCAN'')');
INSERT INTO objects VALUES ('LSDatabaseUpdate', 'UPDATE tsysSetup SET DatabaseUpdate = 1');
INSERT INTO objects VALUES ('LsStateUpdateSetup', 'UPDATE tsysSetup SET SetupDone = 1');
INSERT INTO objects VALUES ('LsSetWarranty', 'UPDATE tsysSetup SET Warranty = @_enablewarranty WHERE servername = @_servername');
INSERT INTO objects VALUES ('LsWizardEnd', 'UPDATE tsysSetup SET WizardDone = 1');

-- Scanning servers, queue, log, database and about pages

-- Software licences and product keys

-- Asset mapping and asset groups

-- Configuration pages
