/*
 * Base page for tab widgets. On init it reads a tab control ID from the request and builds BaseUrl
 * and FormAction from a server variable and that ID. LoadState and SaveState move an XML element
 * between the State field and the database row for that ID, so OnInit must have set TabControlID
 * before either runs. RefreshWidget writes fixed text straight to the response and ends it, while
 * AutoRefresh returns its text for the caller to emit; both embed the ID.
 */
using System;
using System.Web;
using System.Data.OleDb;
using System.Data;
using System.Text;
using System.Security;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Security.Cryptography;
using Microsoft.Win32;

namespace LS
{
    /// <summary>
    /// Inherits Page, so subclasses get the request, the response and the OnInit lifecycle used
    /// below.
    /// </summary>
    public class BaseControl : System.Web.UI.Page
    {
        /// <summary>
        /// Null until LoadState finds a non-blank value; while it is null, SaveState writes
        /// nothing.
        /// </summary>
        public System.Xml.Linq.XElement State;

        /// <summary>
        /// Stays 0 when the request lacks the ID parameter, and LoadState and SaveState then use ID
        /// 0.
        /// </summary>
        public int TabControlID;

        public string FormAction;

        public string BaseUrl;

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);

            if (Request[dg.aid(-900245398)] != null)
            {
                // Convert.ToInt32 throws FormatException on a non-numeric value, which fails page
                // init.
                TabControlID = Convert.ToInt32(Request[dg.aid(-900245398)]);
                // FormAction is BaseUrl plus a trailing suffix; both start with the same server
                // variable and ID. If the parameter is absent, both stay null.
                FormAction = Request.ServerVariables[dg.aid(-900245497)] + dg.aid(-900245491) + TabControlID.ToString() + dg.aid(-900245448);

                BaseUrl = Request.ServerVariables[dg.aid(-900245497)] + dg.aid(-900245491) + TabControlID.ToString();
            }

        }

        public void LoadState()
        {

            DataTable dt = new DataTable();
            string sql = dg.aid(-900245291);
            // The tab ID is the only bound parameter, and the result is read as a DataTable.
            dt =  DB.ExecuteDataset( sql,DB.NewDBParameter(dg.aid(-900245357),TabControlID));

            // Needs at least one row with a non-blank value, and only the first row is used.
            // XElement.Parse throws on malformed XML.
            if (dt.Rows.Count > 0 && dt.Rows[0][dg.aid(-900245351)].ToString().Trim() != string.Empty)
            {
               State = System.Xml.Linq.XElement.Parse(dt.Rows[0][dg.aid(-900245351)].ToString().Trim());
                
            }
            dt.Dispose();
        }

        public void SaveState()
        {
             // Skips the write when State is null, for example when LoadState found no row or a
             // blank value.
             if (State != null) { 
            string sql = dg.aid(-900245363);
            // The serialized XML and the tab ID are bound as two parameters, in that order.
            DB.ExecuteNonQuery(sql,DB.NewDBParameter(dg.aid(-900245357),State.ToString())
                , DB.NewDBParameter(dg.aid(-900245176),TabControlID));  
               }
        }

        public void RefreshWidget()
        {
            StringBuilder sb = new StringBuilder(dg.aid(-900245122));
            sb.AppendLine();
            sb.AppendLine(dg.aid(-900245151));
            sb.AppendLine(dg.aid(-900245228) + General.PathPrefix() + dg.aid(-900245248));
            sb.AppendLine(dg.aid(-900245055));
            sb.AppendLine(dg.aid(-900245013));
            sb.AppendLine(dg.aid(-900245065));
            sb.AppendLine(dg.aid(-900243884));
            sb.AppendLine(dg.aid(-900243899) + General.PathPrefix() + dg.aid(-900243938));
            sb.AppendLine(dg.aid(-900243757) + TabControlID.ToString() + dg.aid(-900243715));
            sb.AppendLine(dg.aid(-900243735) + Request.ServerVariables[dg.aid(-900245497)] + dg.aid(-900243813) + TabControlID.ToString() + dg.aid(-900243792) + TabControlID.ToString() + dg.aid(-900243640));
            sb.AppendLine(dg.aid(-900243616));
            sb.AppendLine(dg.aid(-900243690));
            sb.AppendLine(dg.aid(-900243706));
            sb.AppendLine(dg.aid(-900243704));
            sb.AppendLine(dg.aid(-900243679));
            sb.AppendLine(dg.aid(-900243501));
            // Clear drops any buffered output so only this text is sent. Response.End then stops
            // the request by throwing ThreadAbortException, so no caller code after this method
            // runs.
            Response.Clear();
            Response.Write(sb.ToString());
            Response.End();
            sb = null;
        }


        /// <summary>
        /// Unlike RefreshWidget, this returns the text instead of writing it. Seconds is inserted
        /// as a decimal string, so 30 becomes "30". BaseUrl is null when OnInit saw no ID, and it
        /// then concatenates as an empty string.
        /// </summary>
        public string AutoRefresh(int Seconds)
        {

            StringBuilder sb = new StringBuilder(dg.aid(-900245055));
            sb.AppendLine();
            sb.AppendLine(dg.aid(-900243515));
            sb.AppendLine(dg.aid(-900243485));
            sb.AppendLine(dg.aid(-900243571) + TabControlID.ToString() + dg.aid(-900243527));
            sb.AppendLine(dg.aid(-900244410) + TabControlID.ToString() + dg.aid(-900244368));
            sb.AppendLine(dg.aid(-900244479) + TabControlID.ToString() + dg.aid(-900244431) + TabControlID.ToString() + dg.aid(-900244263));
            sb.AppendLine(dg.aid(-900244288) + TabControlID.ToString() + dg.aid(-900244240) + TabControlID.ToString() + dg.aid(-900244321));
            sb.AppendLine(dg.aid(-900244288) + TabControlID.ToString() + dg.aid(-900244341) + BaseUrl + dg.aid(-900244293));
            sb.AppendLine(dg.aid(-900244319));
            sb.AppendLine(dg.aid(-900244311) + Seconds.ToString() + dg.aid(-900244129));
            sb.AppendLine(dg.aid(-900243616));
            sb.AppendLine(dg.aid(-900243690));
            return sb.ToString();
        }
        public bool IsSaveState()
        {
            // True only on an exact, case-sensitive ordinal match. A missing parameter is null and
            // gives false.
            if (Request[dg.aid(-900244157)] == dg.aid(-900244109))
                return true;
            else
                return false;

        }
    }
}
