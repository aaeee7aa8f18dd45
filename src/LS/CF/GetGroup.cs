/*
 * Loads three group lists for the user whose ID the request carries: groups that user holds,
 * groups with FilterAuthentication 2 that the user lacks, and every group granted to anyone, with
 * the first two skipping group 1. Translations are read once and shared by all three
 * AddTranslations calls.
 */
using System;
using System.Data;
using System.Web;

namespace LS.CF
{
    public static class GetGroup
    {
        public static void Load(ref DataTable result, ref DataTable excluded, ref DataTable grantedGroups)
        {
            string query = "SELECT permissiongroupid, translation FROM tblpermissiongrouptranslations";
            
            DataTable translations = DB.ExecuteDataset(query);
            query = "SELECT groupnameid, groupname, grouptype, permissiongroupid FROM tblusergroups WHERE (groupnameid <> 1) AND ( groupnameid IN ( SELECT  groupnameid FROM tblusergrouppermissions WHERE (userid = @ID)) ) ORDER BY groupname";

            result = DB.ExecuteDataset(query, DB.NewDBParameter("ID", HttpContext.Current.Request["ID"]));

            result = AddTranslations(result, translations);
            // AddTranslations reads these bracketed mixed-case columns by lowercase name, which
            // works because DataTable column lookup falls back to a case-insensitive match.
            query = "SELECT [GroupNameID], [GroupName], [GroupType], [PermissionGroupID] FROM tblUserGroups WHERE (GroupNameID <> 1) AND (FilterAuthentication = 2) AND ([GroupNameID] NOT IN (SELECT [GroupNameID] FROM tblUserGrouppermissions WHERE (UserID = @ID))) ORDER BY GroupName";
            excluded = DB.ExecuteDataset(query, DB.NewDBParameter("ID", HttpContext.Current.Request["ID"]));
            excluded = AddTranslations(excluded, translations);
            query = "SELECT groupnameid, groupname, grouptype, permissiongroupid FROM tblusergroups WHERE groupnameid IN (SELECT groupnameid FROM tblusergrouppermissions) ORDER BY groupnameid";

            grantedGroups = AddTranslations(DB.ExecuteDataset(query), translations);
        }

        /// <summary>
        /// Adds the column and fills it in place, returning the same table; ids are matched as
        /// lowercased strings and the first matching translation row wins.
        /// </summary>
        private static DataTable AddTranslations(DataTable table, DataTable translations)
        {
            table.Columns.Add("translation", typeof(string));
            for (int index = 0; index < table.Rows.Count; ++index)
            {
                // Only built-in rows, compared case-insensitively, are looked up; every other row,
                // and any built-in row without a match, gets an empty string rather than DBNull.
                if (table.Rows[index]["grouptype"].ToString().ToLower() != "built-in")
                {
                    table.Rows[index]["translation"] = string.Empty;
                }
                else
                {
                    bool found = false;
                    foreach (DataRow translation in translations.Rows)
                    {
                        if (translation["permissiongroupid"].ToString().ToLower() == table.Rows[index]["permissiongroupid"].ToString().ToLower())
                        {
                            table.Rows[index]["translation"] = translation["translation"];
                            found = true;
                            break;
                        }
                    }
                    if (!found)
                        table.Rows[index]["translation"] = string.Empty;
                }
            }
            return table;
        }
    }
}
