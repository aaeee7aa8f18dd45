/*
 * Loads credential rows from tSysCredentials and tsysIPRangeCredentials into caller-supplied
 * DataTables, then fills the caller's Domains and UniqueIps lists from the DOMAIN and UNIQUEIP
 * rows. Each table reference is replaced by a new query result. The two lists are appended to
 * rather than cleared, so they must already exist. Reads use WITH (NOLOCK), so they may see
 * uncommitted rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Data;
using System.Security.Cryptography;
namespace LS.CF
{
    public static class Credentials
    {

        public static void Load(ref DataTable credentials, ref DataTable globalcredentials, ref DataTable domaincredentials, ref DataTable uniqueipcredentials, ref DataTable uniquewindowscredentials, ref List<String> Domains, ref List<String> UniqueIps, ref DataTable tsysIPRangeCredentials)
        {
            //load all credentials
            credentials = DB.ExecuteDataset("SELECT type, username, password, domain, wmi, cimom, scom, scommanagementserver, ILOmmmport, ILOsnmpvar, ILOsnmppub, ILOsnmppriv, ILOsshport, maxsshattempts, sshtimeout, dellusername, dellpassword, cimpasswordtype, sshkeyfile FROM tSysCredentials WITH (NOLOCK) ORDER BY Type");
            // The type column is left out here because the filter already fixes it to GLOBAL.
            globalcredentials = DB.ExecuteDataset("SELECT username, password, domain, wmi, cimom, scom, scommanagementserver, ILOmmmport, ILOsnmpvar, ILOsnmppub, ILOsnmppriv, ILOsshport, maxsshattempts, sshtimeout, dellusername, dellpassword, cimpasswordtype, sshkeyfile FROM tSysCredentials WITH (NOLOCK) WHERE Type = 'GLOBAL'");

            domaincredentials = DB.ExecuteDataset("SELECT * FROM tSysCredentials WITH (NOLOCK) WHERE Type = 'DOMAIN' ORDER BY domain,username");
            // SELECT * keeps the ip column that the UniqueIps loop below reads.
            uniqueipcredentials = DB.ExecuteDataset("SELECT * FROM tSysCredentials WITH (NOLOCK) WHERE Type = 'UNIQUEIP' ORDER BY ip,username");
            uniquewindowscredentials = DB.ExecuteDataset("SELECT * FROM tSysCredentials WITH (NOLOCK) WHERE Type = 'WINDOWS' ORDER BY ip,username");
            tsysIPRangeCredentials = DB.ExecuteDataset("SELECT * FROM tsysIPRangeCredentials WITH (NOLOCK) ORDER BY IPEnd");

            // Contains is an ordinal, case-sensitive scan, so "CORP" and "corp" both get added.
            foreach (DataRow dr in domaincredentials.Rows)
            {
                String domain = dr["domain"].ToString();
                //AD domains
                if (!Domains.Contains(domain))
                {
                    Domains.Add(domain);
                }
            }
            // UniqueIps gets one entry per distinct IP, in the ip order of the query.
            foreach (DataRow dr in uniqueipcredentials.Rows)
            {
                String ip = dr["ip"].ToString();
                // Entries already in the list from an earlier call also count, so repeated loads
                // add no duplicates.
                if (!UniqueIps.Contains(ip))
                {
                    UniqueIps.Add(ip);
                }
            }
        }
    }
}
