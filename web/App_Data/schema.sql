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

-- Configuration pages
