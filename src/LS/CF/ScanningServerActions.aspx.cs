/*
 * Dispatches requests from a Web Forms page to small static handlers that read named request
 * fields, bind them in a fixed order as DB parameters, and pass them with a statement string to DB
 * methods. Load reads one action value and looks it up in one of two static tables. The table
 * depends on Page.IsPostBack, and each table is built on first use and kept for the life of the
 * process. Add and update handlers always answer with a JsReturnObject written through GetJson.
 * Delete and toggle handlers write only on failure, with status 500 and a fixed message.
 * LoadSchedule and saveScheduleSettings work as a pair: the first fills schedule controls from a
 * stored row and hides the record type, key and server in hidden fields, and the second reads
 * those fields back on postback to choose what to save.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.Globalization;
using LS;
using System.Data.SqlServerCe;
using LS.WS.Exclude;


namespace LS.CF
{
    /// <summary>
    /// Has only static members, so the two dispatch tables are shared by every request the process
    /// serves, not rebuilt per page instance.
    /// </summary>
    public static class ScanningServerActions
    {
        /// <summary>
        /// Non-postback table from action string to handler. It stays null until the first
        /// non-postback request that carries an action, and is then filled once and reused.
        /// </summary>
        private static Dictionary<string, Action> getActions;
        /// <summary>
        /// Postback table, built the same lazy way. Three of its action strings also appear in
        /// getActions, mapped there to empty handlers.
        /// </summary>
        private static Dictionary<string, Action> postBackActions;

        /// <summary>
        /// Has the EventHandler signature, so it can be attached to a page event. It reads one
        /// action value, picks a table by IsPostBack, and runs at most one handler per request. An
        /// action string found in neither table is ignored.
        /// </summary>
        public static void Load(object sender, EventArgs e)
        {
            // The cast throws InvalidCastException if the current handler is not a Page, before
            // any action is looked at.
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;

            // HttpRequest's indexer searches the query string, form, cookies and server variables
            // for this key, returning null if it is found in none, so the action may arrive by
            // either GET or POST.
            string act = context.Request[dg.aid(-900244101)];
            Action action;

            // The same action string can lead to different handlers depending on this test. For
            // example, the value from dg.aid(-900222248) runs the empty IgnoreScheduledItemRequest
            // on a first load but AddScheduledItem on a postback. The strings from -900222129 and
            // -900222887 work the same way.
            if (!page.IsPostBack)
            {
                // Returning here before the lookup matters, because Dictionary.TryGetValue throws
                // ArgumentNullException for a null key.
                if (act == null)
                    return;

                if (getActions == null)
                {
                    // Capacity 37 equals the number of entries, so the table is never resized. The
                    // collection initializer calls Add for every pair, and Add throws
                    // ArgumentException on a repeated key, so every action string in this table
                    // must be distinct.
                    getActions = new Dictionary<string, Action>(37)
                    {
                        { dg.aid(-900231687), UpdateTarget },
                        { dg.aid(-900231787), UpdateServerValue },
                        { dg.aid(-900231803), UpdateRange },
                        { dg.aid(-900231757), DeleteTarget },
                        { dg.aid(-900231776), DeleteExclusion },
                        { dg.aid(-900222383), DeleteRange },
                        { dg.aid(-900222400), RenameEntry },
                        { dg.aid(-900222343), DeleteMember },
                        { dg.aid(-900222445), ToggleServerOption },
                        { dg.aid(-900222462), ToggleScheduledItemFlag },
                        { dg.aid(-900222404), UpdateScheduledItem },
                        { dg.aid(-900222423), DeleteScheduledItem },
                        { dg.aid(-900222248), IgnoreScheduledItemRequest },
                        { dg.aid(-900222217), DeleteServerSettings },
                        { dg.aid(-900222239), UpdateServerText },
                        { dg.aid(-900222310), DeleteFilter },
                        { dg.aid(-900222284), UpdateScanItemText },
                        { dg.aid(-900222295), DeleteScanItem },
                        { dg.aid(-900222129), IgnoreScanItemRequest },
                        { dg.aid(-900222105), UpdateScanItemState },
                        { dg.aid(-900222183), UpdateScanItemCredential },
                        { dg.aid(-900222152), UpdateScanItemDetails },
                        { dg.aid(-900221986), RemoveScanItemLink },
                        { dg.aid(-900221963), UpdateScanItemOption },
                        { dg.aid(-900222059), UpdateScanItemFlag },
                        { dg.aid(-900222072), UpdateSetting },
                        { dg.aid(-900222048), DeleteNamedItem },
                        { dg.aid(-900222887), IgnoreTaskRequest },
                        { dg.aid(-900222857), ToggleTask },
                        { dg.aid(-900222879), DeleteTask },
                        { dg.aid(-900222945), DeleteTaskEntry },
                        { dg.aid(-900222967), DeleteTaskRecord },
                        { dg.aid(-900222937), UpdateTaskValues },
                        { dg.aid(-900222764), RunServerQuery },
                        { dg.aid(-900222772), DeleteKeyedItem },
                        { dg.aid(-900222724), ProcessSecondRowSet },
                        { dg.aid(-900222817), ProcessFirstRowSet }
                    };
                }

                // An unknown action runs nothing and writes nothing here. The return below keeps a
                // first-load request from ever reaching the postback table.
                if (getActions.TryGetValue(act, out action))
                    action();
                return;
            }

            // A postback without an action value is left alone, and nothing in this class touches
            // it.
            if (act == null)
                return;

            if (postBackActions == null)
            {
                // Ten entries, presized to ten. Keys must be distinct within this table but may
                // repeat keys of getActions, because a single request consults only one of the
                // two.
                postBackActions = new Dictionary<string, Action>(10)
                {
                    { dg.aid(-900222795), AddTarget },
                    { dg.aid(-900222814), AddExclusion },
                    { dg.aid(-900222637), AddRange },
                    { dg.aid(-900222654), AddMember },
                    { dg.aid(-900222248), AddScheduledItem },
                    { dg.aid(-900222593), AddFilter },
                    { dg.aid(-900222129), AddScanItem },
                    { dg.aid(-900222612), AddSettingItem },
                    { dg.aid(-900222714), AddSimpleItem },
                    { dg.aid(-900222887), AddTask }
                };
            }

            if (postBackActions.TryGetValue(act, out action))
                action();
        }

        /// <summary>
        /// Fetches a row list with no parameters. For each row, it runs one single-parameter
        /// statement bound to the value in that row's column dg.aid(-900250176). Nothing is written
        /// to the response.
        /// </summary>
        private static void ProcessFirstRowSet()
        {
            DataTable dataTable = DB.ExecuteDataset(dg.aid(-900222672), new object[0]);
            foreach (DataRow row in dataTable.Rows)
            {
                // Each row has its own try with an empty catch, so a row whose statement throws is
                // skipped and the loop goes on. Only a failure of the initial ExecuteDataset call
                // leaves the method.
                try
                {
                    string sql = dg.aid(-900221354);
                    object[] value = new object[1]
                    {
                        DB.NewDBParameter(dg.aid(-900221418), row[dg.aid(-900250176)])
                    };
                    DB.ExecuteNonQuery(sql, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Uses the same per-row statement, parameter name and column as ProcessFirstRowSet; only
        /// the query that supplies the rows differs. A change to the per-row statement therefore
        /// affects both handlers.
        /// </summary>
        private static void ProcessSecondRowSet()
        {
            DataTable dataTable = DB.ExecuteDataset(dg.aid(-900221433), new object[0]);
            foreach (DataRow row in dataTable.Rows)
            {
                try
                {
                    string sql = dg.aid(-900221354);
                    object[] value = new object[1]
                    {
                        DB.NewDBParameter(dg.aid(-900221418), row[dg.aid(-900250176)])
                    };
                    DB.ExecuteNonQuery(sql, value);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Passes one request value as the only parameter. There is no try block, so any exception
        /// from DB.ExecuteNonQuery propagates out of Load and nothing is written by this method.
        /// </summary>
        private static void DeleteKeyedItem()
        {
            HttpContext context = HttpContext.Current;
            string key = context.Request[dg.aid(-900252993)];
            string sql = dg.aid(-900221100);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900245357), key)
            };
            DB.ExecuteNonQuery(sql, value);
        }

        /// <summary>
        /// Picks one of two statements and binds the server under the same parameter name for both.
        /// The first statement is chosen only when the field named by dg.aid(-900221073) carries
        /// that very same string as its value.
        /// </summary>
        private static void RunServerQuery()
        {
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            // For example, if the key string were K, a request with K=K takes this branch, while
            // K=1 or no K at all falls through to the per-server statement. The comparison is
            // ordinal and case-sensitive.
            if (context.Request[dg.aid(-900221073)] == dg.aid(-900221073))
            {
                string allQuery = dg.aid(-900221167);
                object[] allValue = new object[1]
                {
                    DB.NewDBParameter(dg.aid(-900231469), server)
                };
                DB.ExecuteDataset(allQuery, allValue);
                return;
            }
            string sql = dg.aid(-900220964);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900231469), server)
            };
            DB.ExecuteDataset(sql, value);
        }

        /// <summary>
        /// Updates two values of the record with the posted id. Each value is taken from its own
        /// field when present and otherwise from the shared new-value field dg.aid(-900246608). For
        /// example, with only the shared field posted as "abc", firstValue and secondValue both
        /// become "abc".
        /// </summary>
        private static void UpdateTaskValues()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string firstValue = context.Request[dg.aid(-900221049)] ?? context.Request[dg.aid(-900246608)];
                string secondValue = context.Request[dg.aid(-900221002)] ?? context.Request[dg.aid(-900246608)];
                // int.Parse throws on a missing id (ArgumentNullException), a non-numeric id
                // (FormatException) or one beyond Int32 (OverflowException). Inside this try, each
                // of these becomes an error reply instead of an unhandled exception.
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900221871);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900250150), id),
                    DB.NewDBParameter(dg.aid(-900221904), firstValue),
                    DB.NewDBParameter(dg.aid(-900221918), secondValue)
                };
                DB.ExecuteNonQuery(sql, value);
                // On success, the reply's single one-cell row echoes the shared new-value field
                // itself, not firstValue or secondValue.
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                // On any failure the reply is still built: Error is true, Emsg holds the exception
                // message, and the single row carries the old-value field dg.aid(-900243991) in
                // place of the new value. Most update and add handlers in this class reply this
                // way.
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            // Written after both outcomes, with the HTTP status left at its default, so failure is
            // visible only through Error in the written payload.
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds the id parsed from field dg.aid(-900248986). Without a try, a bad id or a failing
        /// statement throws out of Load, and nothing is written either way.
        /// </summary>
        private static void DeleteTaskRecord()
        {
            HttpContext context = HttpContext.Current;
            int id = int.Parse(context.Request[dg.aid(-900248986)]);
            string sql = dg.aid(-900221740);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900250150), id)
            };
            DB.ExecuteNonQuery(sql, value);
        }

        /// <summary>
        /// Reads the same id field as DeleteTaskRecord and binds it under the same parameter name;
        /// the two differ only in the statement text.
        /// </summary>
        private static void DeleteTaskEntry()
        {
            HttpContext context = HttpContext.Current;
            int id = int.Parse(context.Request[dg.aid(-900248986)]);
            string sql = dg.aid(-900221807);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900250150), id)
            };
            DB.ExecuteNonQuery(sql, value);
        }

        /// <summary>
        /// Reads its id from dg.aid(-900221022), the field UpdateTaskValues and ToggleTask use, not
        /// the field read by DeleteTaskRecord and DeleteTaskEntry. A parse failure is not caught.
        /// </summary>
        private static void DeleteTask()
        {
            HttpContext context = HttpContext.Current;
            int id = int.Parse(context.Request[dg.aid(-900221022)]);
            string sql = dg.aid(-900221602);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900250150), id)
            };
            DB.ExecuteNonQuery(sql, value);
        }

        /// <summary>
        /// enabled is true only on an exact, case-sensitive match with dg.aid(-900244109). Any
        /// other value, including a missing field, binds false. The bool is passed as is, while the
        /// add handlers convert their flags to 1 or 0.
        /// </summary>
        private static void ToggleTask()
        {
            HttpContext context = HttpContext.Current;
            int id = int.Parse(context.Request[dg.aid(-900221022)]);
            bool enabled = context.Request[dg.aid(-900242735)] == dg.aid(-900244109);
            string sql = dg.aid(-900221589);
            object[] value = new object[2]
            {
                DB.NewDBParameter(dg.aid(-900250150), id),
                DB.NewDBParameter(dg.aid(-900235834), enabled)
            };
            DB.ExecuteNonQuery(sql, value);
        }

        /// <summary>
        /// Builds eighteen parameters from the form, passes them to DB.ExecuteInsert, and replies
        /// with a six-cell row built from the posted values and the new id. Duplicates get no
        /// special message: every failure goes to the general catch.
        /// </summary>
        private static void AddTask()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                // Among handlers that read a server field, AddTask, AddScanItem, AddMember,
                // AddRange, AddExclusion, AddTarget, DeleteMember and RenameEntry use
                // dg.aid(-900255348). All the others use dg.aid(-900212077).
                string server = context.Request[dg.aid(-900255348)];
                string name = context.Request[dg.aid(-900221481)];
                string description = context.Request[dg.aid(-900221499)];
                // Each flag becomes 1 only when its field equals dg.aid(-900242749) exactly. A
                // missing field yields null, so it becomes 0, as does any other text.
                int enabled = context.Request[dg.aid(-900221456)] == dg.aid(-900242749) ? 1 : 0;
                int monday = context.Request[dg.aid(-900221471)] == dg.aid(-900242749) ? 1 : 0;
                int tuesday = context.Request[dg.aid(-900221549)] == dg.aid(-900242749) ? 1 : 0;
                int wednesday = context.Request[dg.aid(-900221563)] == dg.aid(-900242749) ? 1 : 0;
                int thursday = context.Request[dg.aid(-900221513)] == dg.aid(-900242749) ? 1 : 0;
                int friday = context.Request[dg.aid(-900221511)] == dg.aid(-900242749) ? 1 : 0;
                int saturday = context.Request[dg.aid(-900221525)] == dg.aid(-900242749) ? 1 : 0;
                int sunday = context.Request[dg.aid(-900220323)] == dg.aid(-900242749) ? 1 : 0;
                // The seven times are passed as the raw posted strings, with no parsing or format
                // check here. A missing time is passed as null.
                string mondayTime = context.Request[dg.aid(-900220337)];
                string tuesdayTime = context.Request[dg.aid(-900220304)];
                string wednesdayTime = context.Request[dg.aid(-900220319)];
                string thursdayTime = context.Request[dg.aid(-900220398)];
                string fridayTime = context.Request[dg.aid(-900220413)];
                string saturdayTime = context.Request[dg.aid(-900220364)];
                string sundayTime = context.Request[dg.aid(-900220379)];
                string sql = dg.aid(-900220202);
                int newId;
                // The positional order is server, name, description, enabled, the seven day flags
                // from Monday to Sunday, then the seven times in the same day order. The same
                // parameter-name strings carry different values elsewhere: dg.aid(-900235705)
                // binds saturday here but thursday in AddScheduledItem.
                object[] value = new object[18]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), name),
                    DB.NewDBParameter(dg.aid(-900248173), description),
                    DB.NewDBParameter(dg.aid(-900248167), enabled),
                    DB.NewDBParameter(dg.aid(-900238503), monday),
                    DB.NewDBParameter(dg.aid(-900238513), tuesday),
                    DB.NewDBParameter(dg.aid(-900251752), wednesday),
                    DB.NewDBParameter(dg.aid(-900251762), thursday),
                    DB.NewDBParameter(dg.aid(-900251724), friday),
                    DB.NewDBParameter(dg.aid(-900235705), saturday),
                    DB.NewDBParameter(dg.aid(-900235700), sunday),
                    DB.NewDBParameter(dg.aid(-900235663), mondayTime),
                    DB.NewDBParameter(dg.aid(-900211179), tuesdayTime),
                    DB.NewDBParameter(dg.aid(-900211174), wednesdayTime),
                    DB.NewDBParameter(dg.aid(-900211185), thursdayTime),
                    DB.NewDBParameter(dg.aid(-900211148), fridayTime),
                    DB.NewDBParameter(dg.aid(-900211143), saturdayTime),
                    DB.NewDBParameter(dg.aid(-900211154), sundayTime)
                };
                // ExecuteInsert returns the new id through the out parameter. Three of the six
                // reply cells depend on it.
                DB.ExecuteInsert(sql, out newId, value);

                // Cell order is the enabled fragment, new id, name, description, then two
                // concatenated strings. Both embed newId and General.PathPrefix(), and the first
                // also embeds server. For example, with newId 42 the fifth cell is a lead string,
                // then server, a joint string, 42, another joint string, the prefix and a closing
                // string, in that order.
                jsReturnObject.AddedRows.Add(new string[6]
                {
                    dg.aid(-900243404) + IsCheckedToString(enabled) + dg.aid(-900243242),
                    newId.ToString(),
                    name,
                    description,
                    dg.aid(-900219942) + server + dg.aid(-900220025) + newId + dg.aid(-900219983) + General.PathPrefix() + dg.aid(-900220826),
                    dg.aid(-900264579) + General.PathPrefix() + dg.aid(-900220917) + newId + dg.aid(-900220703) + General.PathPrefix() + dg.aid(-900220765)
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds one posted value and echoes it in a one-cell row. Duplicate-key failures are
        /// recognised separately for SQL Server and SQL Server Compact and get one fixed message.
        /// Other failures report the error code and text.
        /// </summary>
        private static void AddSimpleItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string item = context.Request[dg.aid(-900220597)];
                string sql = dg.aid(-900220547);
                object[] value = new object[1]
                {
                    DB.NewDBParameter(dg.aid(-900245357), item)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    item
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                // 2627 and 2601 are SQL Server's unique-constraint and unique-index violation
                // numbers, so a repeated value gets the fixed message dg.aid(-900220618) instead
                // of the provider's text.
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900220618);
                }
                else
                {
                    // Other SQL Server errors are shown as ExternalException.ErrorCode, a
                    // separator string, then the message. Neither provider-specific catch adds a
                    // row, so such replies have Error set but an empty AddedRows.
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                // SqlCeException native error 25016 is handled exactly like the two SQL Server
                // numbers and gets the same fixed message.
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900220618);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                // Any other exception lands here and gets the old-value row. These catches must
                // stay ordered from specific to general, because C# rejects a catch that a
                // preceding broader catch would already handle.
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// The name is read outside the try, and only the statement is guarded. Success writes
        /// nothing. Failure sets status 500 and writes a fixed message, and the exception is
        /// discarded.
        /// </summary>
        private static void DeleteNamedItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string name = context.Request[dg.aid(-900250176)];
            try
            {
                string sql = dg.aid(-900220424);
                object[] value = new object[1]
                {
                    DB.NewDBParameter(dg.aid(-900245357), name)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900220492));
            }
        }

        /// <summary>
        /// Binds the old value first and the new value second, then echoes the new value. Both come
        /// only from the shared old-value and new-value fields, with no specific-field fallback.
        /// </summary>
        private static void UpdateSetting()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string newValue = context.Request[dg.aid(-900246608)];
                string oldValue = context.Request[dg.aid(-900243991)];
                string sql = dg.aid(-900219323);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), oldValue),
                    DB.NewDBParameter(dg.aid(-900245176), newValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    newValue
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Has no try, so a failing statement throws out of Load. On success, Response.Clear
        /// discards anything already buffered for this response before the fixed text is written.
        /// No other handler here clears first.
        /// </summary>
        private static void DeleteServerSettings()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            string sql = dg.aid(-900219388);
            object[] value = new object[1]
            {
                DB.NewDBParameter(dg.aid(-900245357), server)
            };
            DB.ExecuteNonQuery(sql, value);
            page.Response.Clear();
            page.Response.Write(dg.aid(-900219196));
        }

        /// <summary>
        /// Collects seven values and inserts them, then replies with a seven-cell row that includes
        /// the new id. kind must parse as an int, or the request ends in the general catch before
        /// any insert.
        /// </summary>
        private static void AddSettingItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                int enabled = context.Request[dg.aid(-900219168)] == dg.aid(-900242749) ? 1 : 0;
                string mode = context.Request[dg.aid(-900219248)];
                int kind = int.Parse(context.Request[dg.aid(-900219258)]);
                string firstText = context.Request[dg.aid(-900219210)];
                string secondText = context.Request[dg.aid(-900219226)];
                string name = context.Request[dg.aid(-900219050)];
                string sql = dg.aid(-900219069);
                int newId;
                // The bound order is server, kind, secondText, firstText, name, mode, enabled,
                // which differs from the order the fields are read. A change to the statement has
                // to follow this list.
                object[] value = new object[7]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), kind),
                    DB.NewDBParameter(dg.aid(-900251069), secondText),
                    DB.NewDBParameter(dg.aid(-900248173), firstText),
                    DB.NewDBParameter(dg.aid(-900248167), name),
                    DB.NewDBParameter(dg.aid(-900238503), mode),
                    DB.NewDBParameter(dg.aid(-900238513), enabled)
                };
                DB.ExecuteInsert(sql, out newId, value);

                // Compares kind's invariant-culture digits with dg.aid(-900244109), the string
                // ToggleTask also compares against. A match picks one label, and every other kind
                // gets the other.
                string kindText = kind.ToString(CultureInfo.InvariantCulture) == dg.aid(-900244109) ? dg.aid(-900218907) : dg.aid(-900218891);
                // mode is already a string, and string.ToString(IFormatProvider) returns it
                // unchanged. If the mode field is missing, mode is null and this throws
                // NullReferenceException after ExecuteInsert has already been called, so the reply
                // reports an error.
                string firstSelected = mode.ToString(CultureInfo.InvariantCulture) == dg.aid(-900218986) ? dg.aid(-900266067) : string.Empty;
                string secondSelected = mode.ToString(CultureInfo.InvariantCulture) == dg.aid(-900218978) ? dg.aid(-900266067) : string.Empty;
                // Marks at most one of two positions with dg.aid(-900266067). The first is marked
                // when mode equals dg.aid(-900218986), the second when it equals
                // dg.aid(-900218978), and neither otherwise. The pieces are then joined around
                // three fixed strings.
                string modeHtml = dg.aid(-900219002) + firstSelected + dg.aid(-900219816) + secondSelected + dg.aid(-900219805);

                // newId is the seventh and last cell here, whereas AddTask puts it second and
                // AddScanItem sixth. Each handler's cell order has its own layout.
                jsReturnObject.AddedRows.Add(new string[7]
                {
                    dg.aid(-900243404) + IsCheckedToString(enabled) + dg.aid(-900243242),
                    name,
                    modeHtml,
                    kindText,
                    secondText,
                    firstText,
                    newId.ToString()
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds the parsed id and flag. Both parses are inside the try, so a missing or
        /// non-numeric field produces status 500 and the fixed message dg.aid(-900219707) rather
        /// than an unhandled exception.
        /// </summary>
        private static void UpdateScanItemFlag()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                int flag = int.Parse(context.Request[dg.aid(-900265245)]);
                _ = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900219897);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), id),
                    DB.NewDBParameter(dg.aid(-900245176), flag)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900219707));
            }
        }

        /// <summary>
        /// Runs one of two updates, chosen by which field is present. The numeric field
        /// dg.aid(-900219757) wins and is parsed as int. Only when it is absent is
        /// dg.aid(-900219584) used, as the raw string. With neither field present, no statement
        /// runs and nothing is written.
        /// </summary>
        private static void UpdateScanItemOption()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                _ = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                if (context.Request[dg.aid(-900219757)] != null)
                {
                    string sql = dg.aid(-900219772);
                    object[] value = new object[2]
                    {
                        DB.NewDBParameter(dg.aid(-900245357), id),
                        DB.NewDBParameter(dg.aid(-900245176), int.Parse(context.Request[dg.aid(-900219757)]))
                    };
                    DB.ExecuteNonQuery(sql, value);
                }
                else if (context.Request[dg.aid(-900219584)] != null)
                {
                    string sql = dg.aid(-900219533);
                    object[] value = new object[2]
                    {
                        DB.NewDBParameter(dg.aid(-900245357), id),
                        DB.NewDBParameter(dg.aid(-900245176), context.Request[dg.aid(-900219584)])
                    };
                    DB.ExecuteNonQuery(sql, value);
                }
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900219707));
            }
        }

        /// <summary>
        /// Binds server, then the parsed id. A bad id or a failing statement yields status 500 with
        /// its own fixed message, and success writes nothing.
        /// </summary>
        private static void RemoveScanItemLink()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900219599);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), id)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900219417));
            }
        }

        /// <summary>
        /// Updates three values for the given server and id. Each value uses its own field if
        /// posted, otherwise the shared new-value field. For example, posting thirdValue's field as
        /// "x" and the shared field as "y" gives thirdValue "x" and the other two "y". The bound
        /// order is server, id, firstValue, secondValue, thirdValue.
        /// </summary>
        private static void UpdateScanItemDetails()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string thirdValue = context.Request[dg.aid(-900219472)] ?? context.Request[dg.aid(-900246608)];
                string secondValue = context.Request[dg.aid(-900221002)] ?? context.Request[dg.aid(-900246608)];
                string firstValue = context.Request[dg.aid(-900221049)] ?? context.Request[dg.aid(-900246608)];
                string sql = dg.aid(-900219474);
                object[] value = new object[5]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), id),
                    DB.NewDBParameter(dg.aid(-900251069), firstValue),
                    DB.NewDBParameter(dg.aid(-900248167), secondValue),
                    DB.NewDBParameter(dg.aid(-900238503), thirdValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Its value comes from dg.aid(-900219757), the same field that UpdateScanItemOption parses
        /// as its numeric option and AddScanItem parses as kind.
        /// </summary>
        private static void UpdateScanItemCredential()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                int credential = int.Parse(context.Request[dg.aid(-900219757)]);
                _ = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900226524);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), id),
                    DB.NewDBParameter(dg.aid(-900245176), credential)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900226336));
            }
        }

        /// <summary>
        /// Has the same shape as UpdateScanItemFlag and reads the same field dg.aid(-900265245) as
        /// an int. It differs in its statement and in its failure message, which it shares with
        /// UpdateScanItemCredential.
        /// </summary>
        private static void UpdateScanItemState()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                int state = int.Parse(context.Request[dg.aid(-900265245)]);
                _ = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900226371);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), id),
                    DB.NewDBParameter(dg.aid(-900245176), state)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900226336));
            }
        }

        /// <summary>
        /// Builds nineteen parameters: server, two posted values, the parsed kind, an enabled flag,
        /// seven day flags and seven times. It passes them to DB.ExecuteInsert and replies with
        /// seven cells. The day and time layout matches AddTask, but here kind is parsed as an int
        /// and bound third.
        /// </summary>
        private static void AddScanItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900255348)];
                string firstValue = context.Request[dg.aid(-900221049)];
                int kind = int.Parse(context.Request[dg.aid(-900219757)]);
                string secondValue = context.Request[dg.aid(-900221002)];
                // enabled reads dg.aid(-900265245), the field that UpdateScanItemFlag and
                // UpdateScanItemState parse as an int. Here it is compared as a string, so only an
                // exact match with dg.aid(-900242749) gives 1.
                int enabled = context.Request[dg.aid(-900265245)] == dg.aid(-900242749) ? 1 : 0;
                int monday = context.Request[dg.aid(-900226182)] == dg.aid(-900242749) ? 1 : 0;
                int tuesday = context.Request[dg.aid(-900226195)] == dg.aid(-900242749) ? 1 : 0;
                int wednesday = context.Request[dg.aid(-900226288)] == dg.aid(-900242749) ? 1 : 0;
                int thursday = context.Request[dg.aid(-900226301)] == dg.aid(-900242749) ? 1 : 0;
                int friday = context.Request[dg.aid(-900226250)] == dg.aid(-900242749) ? 1 : 0;
                int saturday = context.Request[dg.aid(-900226247)] == dg.aid(-900242749) ? 1 : 0;
                int sunday = context.Request[dg.aid(-900226260)] == dg.aid(-900242749) ? 1 : 0;
                string mondayTime = context.Request[dg.aid(-900226081)];
                string tuesdayTime = context.Request[dg.aid(-900226111)];
                string wednesdayTime = context.Request[dg.aid(-900226061)];
                string thursdayTime = context.Request[dg.aid(-900226075)];
                string fridayTime = context.Request[dg.aid(-900226153)];
                string saturdayTime = context.Request[dg.aid(-900226151)];
                string sundayTime = context.Request[dg.aid(-900226165)];
                string sql = dg.aid(-900226115);
                int newId;
                object[] value = new object[19]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), firstValue),
                    DB.NewDBParameter(dg.aid(-900251069), kind),
                    DB.NewDBParameter(dg.aid(-900248173), secondValue),
                    DB.NewDBParameter(dg.aid(-900248167), enabled),
                    DB.NewDBParameter(dg.aid(-900238503), monday),
                    DB.NewDBParameter(dg.aid(-900238513), tuesday),
                    DB.NewDBParameter(dg.aid(-900251752), wednesday),
                    DB.NewDBParameter(dg.aid(-900251762), thursday),
                    DB.NewDBParameter(dg.aid(-900251724), friday),
                    DB.NewDBParameter(dg.aid(-900235705), saturday),
                    DB.NewDBParameter(dg.aid(-900235700), sunday),
                    DB.NewDBParameter(dg.aid(-900235663), mondayTime),
                    DB.NewDBParameter(dg.aid(-900211179), tuesdayTime),
                    DB.NewDBParameter(dg.aid(-900211174), wednesdayTime),
                    DB.NewDBParameter(dg.aid(-900211185), thursdayTime),
                    DB.NewDBParameter(dg.aid(-900211148), fridayTime),
                    DB.NewDBParameter(dg.aid(-900211143), saturdayTime),
                    DB.NewDBParameter(dg.aid(-900211154), sundayTime)
                };
                DB.ExecuteInsert(sql, out newId, value);

                string kindText = kind.ToString(CultureInfo.InvariantCulture) == dg.aid(-900244109) ? dg.aid(-900218907) : dg.aid(-900218891);

                // The cells are the enabled fragment, kindText, the two posted values, a string
                // built from server and newId, newId itself, and a second string built from newId.
                // The two built strings start with their own lead strings but use the same joints
                // and path prefix as AddTask's.
                jsReturnObject.AddedRows.Add(new string[7]
                {
                    dg.aid(-900243404) + IsCheckedToString(enabled) + dg.aid(-900243242),
                    kindText,
                    firstValue,
                    secondValue,
                    dg.aid(-900226732) + server + dg.aid(-900220025) + newId + dg.aid(-900219983) + General.PathPrefix() + dg.aid(-900220826),
                    newId.ToString(),
                    dg.aid(-900264579) + General.PathPrefix() + dg.aid(-900226799) + newId + dg.aid(-900220703) + General.PathPrefix() + dg.aid(-900220765)
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds the same pair as RemoveScanItemLink, server then id, with a different statement
        /// and a different failure message.
        /// </summary>
        private static void DeleteScanItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900226573);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), id)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900226632));
            }
        }

        /// <summary>
        /// Works like UpdateScanItemDetails with two values instead of three. Each value falls back
        /// to the shared new-value field, and server and id lead the parameter list.
        /// </summary>
        private static void UpdateScanItemText()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                int id = int.Parse(context.Request[dg.aid(-900221022)]);
                string firstValue = context.Request[dg.aid(-900221049)] ?? context.Request[dg.aid(-900246608)];
                string secondValue = context.Request[dg.aid(-900221002)] ?? context.Request[dg.aid(-900246608)];
                string sql = dg.aid(-900225424);
                object[] value = new object[4]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), id),
                    DB.NewDBParameter(dg.aid(-900251069), firstValue),
                    DB.NewDBParameter(dg.aid(-900248167), secondValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// The filter comes from field dg.aid(-900225339), while AddFilter reads
        /// dg.aid(-900225207). The fields are read outside the try, and only the statement is
        /// guarded.
        /// </summary>
        private static void DeleteFilter()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            string filter = context.Request[dg.aid(-900225339)];
            try
            {
                string sql = dg.aid(-900225291);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), filter)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900225346));
            }
        }

        /// <summary>
        /// Binds server first, then the filter, and echoes the filter. Duplicates are handled as in
        /// AddSimpleItem but with this handler's own message, dg.aid(-900225246).
        /// </summary>
        private static void AddFilter()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string filter = context.Request[dg.aid(-900225207)];
                string sql = dg.aid(-900225159);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), filter)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    filter
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900225246);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900225246);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds server, old value and new value in that order, using only the shared fields. On
        /// success it echoes the new value.
        /// </summary>
        private static void UpdateServerText()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string oldValue = context.Request[dg.aid(-900243991)];
                string newValue = context.Request[dg.aid(-900246608)];
                string sql = dg.aid(-900225048);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), oldValue),
                    DB.NewDBParameter(dg.aid(-900251069), newValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Collects twenty-two values: server, name, description, enabled, a parsed number, three
        /// option flags, seven day flags and seven times. A non-numeric number throws inside the
        /// try before anything is bound, and the general error reply follows.
        /// </summary>
        private static void AddScheduledItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string name = context.Request[dg.aid(-900225980)];
                string description = context.Request[dg.aid(-900225933)];
                int enabled = context.Request[dg.aid(-900225948)] == dg.aid(-900242749) ? 1 : 0;
                int number = int.Parse(context.Request[dg.aid(-900226025)]);
                int firstOption = context.Request[dg.aid(-900226046)] == dg.aid(-900242749) ? 1 : 0;
                int secondOption = context.Request[dg.aid(-900225998)] == dg.aid(-900242749) ? 1 : 0;
                int thirdOption = context.Request[dg.aid(-900226012)] == dg.aid(-900242749) ? 1 : 0;
                int monday = context.Request[dg.aid(-900211832)] == dg.aid(-900242749) ? 1 : 0;
                int tuesday = context.Request[dg.aid(-900212648)] == dg.aid(-900242749) ? 1 : 0;
                int wednesday = context.Request[dg.aid(-900212660)] == dg.aid(-900242749) ? 1 : 0;
                int thursday = context.Request[dg.aid(-900212652)] == dg.aid(-900242749) ? 1 : 0;
                int friday = context.Request[dg.aid(-900211836)] == dg.aid(-900242749) ? 1 : 0;
                int saturday = context.Request[dg.aid(-900211780)] == dg.aid(-900242749) ? 1 : 0;
                int sunday = context.Request[dg.aid(-900211808)] == dg.aid(-900242749) ? 1 : 0;
                string mondayTime = context.Request[dg.aid(-900212637)];
                string tuesdayTime = context.Request[dg.aid(-900212673)];
                string wednesdayTime = context.Request[dg.aid(-900212702)];
                string thursdayTime = context.Request[dg.aid(-900212724)];
                string fridayTime = context.Request[dg.aid(-900212624)];
                string saturdayTime = context.Request[dg.aid(-900212714)];
                string sundayTime = context.Request[dg.aid(-900212711)];
                string sql = dg.aid(-900225833);
                int newId;
                // The positional order differs from the read order. firstOption and thirdOption
                // follow number, then come the day flags and times, and secondOption is bound
                // last, after sundayTime. The parameter-name strings are shifted against
                // AddTask's, so the same name carries a different day here.
                object[] value = new object[22]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), name),
                    DB.NewDBParameter(dg.aid(-900251069), description),
                    DB.NewDBParameter(dg.aid(-900248173), enabled),
                    DB.NewDBParameter(dg.aid(-900248167), number),
                    DB.NewDBParameter(dg.aid(-900238503), firstOption),
                    DB.NewDBParameter(dg.aid(-900238513), thirdOption),
                    DB.NewDBParameter(dg.aid(-900251752), monday),
                    DB.NewDBParameter(dg.aid(-900251762), tuesday),
                    DB.NewDBParameter(dg.aid(-900251724), wednesday),
                    DB.NewDBParameter(dg.aid(-900235705), thursday),
                    DB.NewDBParameter(dg.aid(-900235700), friday),
                    DB.NewDBParameter(dg.aid(-900235663), saturday),
                    DB.NewDBParameter(dg.aid(-900211179), sunday),
                    DB.NewDBParameter(dg.aid(-900211174), mondayTime),
                    DB.NewDBParameter(dg.aid(-900211185), tuesdayTime),
                    DB.NewDBParameter(dg.aid(-900211148), wednesdayTime),
                    DB.NewDBParameter(dg.aid(-900211143), thursdayTime),
                    DB.NewDBParameter(dg.aid(-900211154), fridayTime),
                    DB.NewDBParameter(dg.aid(-900240457), saturdayTime),
                    DB.NewDBParameter(dg.aid(-900210989), sundayTime),
                    DB.NewDBParameter(dg.aid(-900210984), secondOption)
                };
                DB.ExecuteInsert(sql, out newId, value);

                // The eight cells are the enabled fragment, name, description, number, then the
                // three option fragments in the order third, first, second. Each option fragment
                // has its own closing string, and newId comes last.
                jsReturnObject.AddedRows.Add(new string[8]
                {
                    dg.aid(-900243404) + IsCheckedToString(enabled) + dg.aid(-900243242),
                    name,
                    description,
                    number.ToString(),
                    dg.aid(-900243404) + IsCheckedToString(thirdOption) + dg.aid(-900225560),
                    dg.aid(-900243404) + IsCheckedToString(firstOption) + dg.aid(-900225650),
                    dg.aid(-900243404) + IsCheckedToString(secondOption) + dg.aid(-900225619),
                    newId.ToString()
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    // This handler's own duplicate message, used by both the SQL Server and the
                    // Compact branch.
                    jsReturnObject.Emsg = dg.aid(-900224442);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900224442);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Returns dg.aid(-900242125) only for exactly 1. Zero, negative numbers and any other
        /// value give an empty string. Callers place the result between two fixed strings to form a
        /// reply cell.
        /// </summary>
        private static string IsCheckedToString(int isChecked)
        {
            if (isChecked == 1)
            {
                return dg.aid(-900242125);
            }
            return string.Empty;
        }

        /// <summary>
        /// Does nothing. Its entry in getActions turns this action string into a no-op on first
        /// loads, while the same string runs AddTask on postback.
        /// </summary>
        private static void IgnoreTaskRequest()
        {
        }

        /// <summary>
        /// A no-op for the action string that runs AddScheduledItem on postback.
        /// </summary>
        private static void IgnoreScheduledItemRequest()
        {
        }

        /// <summary>
        /// A no-op for the action string that runs AddScanItem on postback.
        /// </summary>
        private static void IgnoreScanItemRequest()
        {
        }

        /// <summary>
        /// Identifies the record by server, name and description together, not by an id. These
        /// three are read before the try and bound in that order.
        /// </summary>
        private static void DeleteScheduledItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            string description = context.Request[dg.aid(-900224512)];
            string name = context.Request[dg.aid(-900224460)];
            try
            {
                string sql = dg.aid(-900224474);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), name),
                    DB.NewDBParameter(dg.aid(-900251069), description)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900224368));
            }
        }

        /// <summary>
        /// Each old and new value takes its specific field when posted, falling back to the shared
        /// old-value or new-value field. For example, with only old "a" and new "b" posted, oldName
        /// and oldDescription are "a" and newName and newDescription are "b". Because number also
        /// falls back to the new value and is parsed, "b" then fails at int.Parse and produces the
        /// error reply.
        /// </summary>
        private static void UpdateScheduledItem()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string oldDescription = context.Request[dg.aid(-900224512)] ?? context.Request[dg.aid(-900243991)];
                string oldName = context.Request[dg.aid(-900224460)] ?? context.Request[dg.aid(-900243991)];
                string newDescription = context.Request[dg.aid(-900224512)] ?? context.Request[dg.aid(-900246608)];
                string newName = context.Request[dg.aid(-900224460)] ?? context.Request[dg.aid(-900246608)];
                string number = context.Request[dg.aid(-900224344)] ?? context.Request[dg.aid(-900246608)];
                string sql = dg.aid(-900224186);
                object[] value = new object[6]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), oldName),
                    DB.NewDBParameter(dg.aid(-900251069), oldDescription),
                    DB.NewDBParameter(dg.aid(-900248173), newName),
                    DB.NewDBParameter(dg.aid(-900248167), newDescription),
                    DB.NewDBParameter(dg.aid(-900238503), int.Parse(number))
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Picks one of four statements by the first of four fields that is present, and sets the
        /// flag to 1 only when that field equals dg.aid(-900244109). The record is matched by name,
        /// description and server, which are bound after the flag.
        /// </summary>
        private static void ToggleScheduledItemFlag()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string description = context.Request[dg.aid(-900224512)];
            string name = context.Request[dg.aid(-900224460)];
            string server = context.Request[dg.aid(-900212077)];
            string query = string.Empty;
            int flag = 0;
            // The fields are checked in a fixed order, and the first one present decides. For
            // example, if both dg.aid(-900224037) and dg.aid(-900265245) are posted, only the
            // first chooses the statement and supplies the flag.
            if (context.Request[dg.aid(-900224037)] != null)
            {
                query = dg.aid(-900224011);
                flag = context.Request[dg.aid(-900224037)] == dg.aid(-900244109) ? 1 : 0;
            }
            else if (context.Request[dg.aid(-900265245)] != null)
            {
                query = dg.aid(-900224932);
                flag = context.Request[dg.aid(-900265245)] == dg.aid(-900244109) ? 1 : 0;
            }
            else if (context.Request[dg.aid(-900224965)] != null)
            {
                query = dg.aid(-900224980);
                flag = context.Request[dg.aid(-900224965)] == dg.aid(-900244109) ? 1 : 0;
            }
            else if (context.Request[dg.aid(-900224886)] != null)
            {
                query = dg.aid(-900224834);
                flag = context.Request[dg.aid(-900224886)] == dg.aid(-900244109) ? 1 : 0;
            }
            try
            {
                object[] value = new object[4]
                {
                    DB.NewDBParameter(dg.aid(-900245357), flag),
                    DB.NewDBParameter(dg.aid(-900245176), name),
                    DB.NewDBParameter(dg.aid(-900251069), description),
                    DB.NewDBParameter(dg.aid(-900248173), server)
                };
                DB.ExecuteNonQuery(query, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900224737));
            }
        }

        /// <summary>
        /// enabled compares against dg.aid(-900265359), not the dg.aid(-900244109) used by
        /// ToggleTask and ToggleScheduledItemFlag. The option field chooses between two statements,
        /// and server and enabled are bound the same way for both.
        /// </summary>
        private static void ToggleServerOption()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            int enabled = context.Request[dg.aid(-900224724)] == dg.aid(-900265359) ? 1 : 0;
            string server = context.Request[dg.aid(-900212077)];
            string option = context.Request[dg.aid(-900224559)];
            string query = string.Empty;
            if (option == dg.aid(-900224574))
            {
                query = dg.aid(-900224515);
            }
            else if (option == dg.aid(-900224602))
            {
                query = dg.aid(-900223394);
            }
            try
            {
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), enabled)
                };
                DB.ExecuteNonQuery(query, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900223484));
            }
        }

        /// <summary>
        /// Reads server and member before the try and binds them in that order. A duplicate gets
        /// the fixed message dg.aid(-900223350), and success echoes the member.
        /// </summary>
        private static void AddMember()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            string server = context.Request[dg.aid(-900255348)];
            string member = context.Request[dg.aid(-900223276)];
            try
            {
                string sql = dg.aid(-900223292);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), member)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    member
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900223350);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900223350);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds server, start and end as the posted strings, with no parsing or ordering check. On
        /// success it echoes both bounds as a two-cell row.
        /// </summary>
        private static void AddRange()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900255348)];
                string start = context.Request[dg.aid(-900223118)];
                string end = context.Request[dg.aid(-900223133)];
                string sql = dg.aid(-900223216);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), start),
                    DB.NewDBParameter(dg.aid(-900251069), end)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[2]
                {
                    start,
                    end
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900223029);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900223029);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds the exclusion first and the server second, which is the reverse of AddMember and
        /// AddRange. DeleteExclusion uses this same order.
        /// </summary>
        private static void AddExclusion()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900255348)];
                string exclusion = context.Request[dg.aid(-900250181)];
                string sql = dg.aid(-900223909);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), exclusion),
                    DB.NewDBParameter(dg.aid(-900245176), server)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    exclusion
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900223984);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900223984);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds server, target and detail, and echoes target and detail as a two-cell row.
        /// Duplicates get the fixed message dg.aid(-900223664).
        /// </summary>
        private static void AddTarget()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900255348)];
                string target = context.Request[dg.aid(-900223780)];
                string detail = context.Request[dg.aid(-900223797)];
                string sql = dg.aid(-900223751);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), target),
                    DB.NewDBParameter(dg.aid(-900251069), detail)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[2]
                {
                    target,
                    detail
                });
            }
            catch (SqlException ex)
            {
                jsReturnObject.Error = true;
                if (ex.Number == 2627 || ex.Number == 2601)
                {
                    jsReturnObject.Emsg = dg.aid(-900223664);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (SqlCeException ex)
            {
                jsReturnObject.Error = true;
                if (ex.NativeError == 25016)
                {
                    jsReturnObject.Emsg = dg.aid(-900223664);
                }
                else
                {
                    jsReturnObject.Emsg = ex.ErrorCode + dg.aid(-900251083) + ex.Message;
                }
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Reads the same member and server fields as AddMember and binds them in the same order,
        /// server then member.
        /// </summary>
        private static void DeleteMember()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string member = context.Request[dg.aid(-900223276)];
            string server = context.Request[dg.aid(-900255348)];
            try
            {
                string sql = dg.aid(-900223718);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), member)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900223552));
            }
        }

        /// <summary>
        /// Binds server, then the new value, then the old value. This puts new before old, unlike
        /// UpdateSetting and UpdateServerText, which bind old first.
        /// </summary>
        private static void RenameEntry()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string newValue = context.Request[dg.aid(-900246608)];
                string server = context.Request[dg.aid(-900255348)];
                string oldValue = context.Request[dg.aid(-900243991)];
                string sql = dg.aid(-900223609);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), newValue),
                    DB.NewDBParameter(dg.aid(-900251069), oldValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// New bounds fall back to the shared new-value field, and old bounds to the shared
        /// old-value field. For example, with only old "a" and new "b" posted, newStart and newEnd
        /// are "b" and oldStart and oldEnd are "a". The bound order is new start, new end, server,
        /// old start, old end.
        /// </summary>
        private static void UpdateRange()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string newStart = context.Request[dg.aid(-900223118)] ?? context.Request[dg.aid(-900246608)];
                string newEnd = context.Request[dg.aid(-900223797)] ?? context.Request[dg.aid(-900246608)];
                string oldStart = context.Request[dg.aid(-900223118)] ?? context.Request[dg.aid(-900243991)];
                string oldEnd = context.Request[dg.aid(-900223797)] ?? context.Request[dg.aid(-900243991)];
                string sql = dg.aid(-900312480);
                object[] value = new object[5]
                {
                    DB.NewDBParameter(dg.aid(-900245357), newStart),
                    DB.NewDBParameter(dg.aid(-900245176), newEnd),
                    DB.NewDBParameter(dg.aid(-900251069), server),
                    DB.NewDBParameter(dg.aid(-900248173), oldStart),
                    DB.NewDBParameter(dg.aid(-900248167), oldEnd)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Has the same parameter layout as UpdateServerText: server, old value, new value, all
        /// taken from the shared fields only. Only the statement differs.
        /// </summary>
        private static void UpdateServerValue()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string server = context.Request[dg.aid(-900212077)];
                string oldValue = context.Request[dg.aid(-900243991)];
                string newValue = context.Request[dg.aid(-900246608)];
                string sql = dg.aid(-900312324);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), oldValue),
                    DB.NewDBParameter(dg.aid(-900251069), newValue)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// newTarget and oldTarget both try the target field first. When that field is posted they
        /// are equal and only detail can change. When it is absent they take the shared new-value
        /// and old-value fields instead. detail falls back to the shared new-value field.
        /// </summary>
        private static void UpdateTarget()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            LS.WS.Exclude.JsReturnObject jsReturnObject = new LS.WS.Exclude.JsReturnObject();
            try
            {
                string newTarget = context.Request[dg.aid(-900223780)] ?? context.Request[dg.aid(-900246608)];
                string oldTarget = context.Request[dg.aid(-900223780)] ?? context.Request[dg.aid(-900243991)];
                string detail = context.Request[dg.aid(-900223797)] ?? context.Request[dg.aid(-900246608)];
                string server = context.Request[dg.aid(-900212077)];
                string sql = dg.aid(-900312389);
                object[] value = new object[4]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), oldTarget),
                    DB.NewDBParameter(dg.aid(-900251069), newTarget),
                    DB.NewDBParameter(dg.aid(-900248173), detail)
                };
                DB.ExecuteNonQuery(sql, value);
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900246608)]
                });
            }
            catch (Exception ex)
            {
                jsReturnObject.Error = true;
                jsReturnObject.Emsg = ex.Message;
                jsReturnObject.AddedRows.Add(new string[1]
                {
                    context.Request[dg.aid(-900243991)]
                });
            }
            page.Response.Write(jsReturnObject.GetJson());
        }

        /// <summary>
        /// Binds the target first and the server second, the reverse of AddTarget's server-first
        /// order. A failure yields status 500 with this handler's message.
        /// </summary>
        private static void DeleteTarget()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string target = context.Request[dg.aid(-900223780)];
            string server = context.Request[dg.aid(-900212077)];
            try
            {
                string sql = dg.aid(-900312315);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), target),
                    DB.NewDBParameter(dg.aid(-900245176), server)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900312115));
            }
        }

        /// <summary>
        /// Identifies the range by server, start and end, bound in that order as in AddRange. All
        /// three are read before the try.
        /// </summary>
        private static void DeleteRange()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            string end = context.Request[dg.aid(-900223797)];
            string start = context.Request[dg.aid(-900223118)];
            try
            {
                string sql = dg.aid(-900312185);
                object[] value = new object[3]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), start),
                    DB.NewDBParameter(dg.aid(-900251069), end)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900312961));
            }
        }

        /// <summary>
        /// Reads the exclusion from the same field as AddExclusion and binds it ahead of the
        /// server.
        /// </summary>
        private static void DeleteExclusion()
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            string exclusion = context.Request[dg.aid(-900250181)];
            try
            {
                string sql = dg.aid(-900313077);
                object[] value = new object[2]
                {
                    DB.NewDBParameter(dg.aid(-900245357), exclusion),
                    DB.NewDBParameter(dg.aid(-900245176), server)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            catch (Exception)
            {
                page.Response.StatusCode = 500;
                page.Response.Write(dg.aid(-900312896));
            }
        }

        /// <summary>
        /// A second entry point with the EventHandler signature. On a first load, it fetches one
        /// stored row chosen by the posted type and id, copies its seven times and seven day flags
        /// into controls, and stores type, key and server in hidden fields. On postback it hands
        /// off to saveScheduleSettings.
        /// </summary>
        public static void LoadSchedule(object sender, EventArgs e)
        {
            Page page = (Page)HttpContext.Current.Handler;
            HttpContext context = HttpContext.Current;
            DataTable dataTable = new DataTable();
            if (!page.IsPostBack)
            {
                // The type is also copied into the hidden field with ID dg.aid(-900312929).
                // saveScheduleSettings compares the posted value under that same string against
                // the same three type strings to choose its branch.
                string scheduleType = context.Request[dg.aid(-900263530)];
                ((HiddenField)page.FindControl(dg.aid(-900312929))).Value = context.Request[dg.aid(-900263530)];
                int num;
                HiddenField hiddenField;
                HiddenField hiddenField2;
                int num2;
                HiddenField hiddenField3;
                int num3;
                HiddenField hiddenField4;
                HtmlInputText htmlInputText;
                HtmlInputText htmlInputText2;
                HtmlInputText htmlInputText3;
                HtmlInputText htmlInputText4;
                HtmlInputText htmlInputText5;
                HtmlInputText htmlInputText6;
                HtmlInputText htmlInputText7;

                // The first type loads by id but stores the row's name and description in hidden
                // fields, because its save statement identifies the record by server, name and
                // description. The other two types store the id itself.
                if (scheduleType == dg.aid(-900312957))
                {
                    num = int.Parse(context.Request[dg.aid(-900312907)]);
                    string sql = dg.aid(-900312923);
                    object[] value = new object[1]
                    {
                        DB.NewDBParameter(dg.aid(-900245357), num)
                    };
                    dataTable = DB.ExecuteDataset(sql, value);
                    hiddenField = (HiddenField)page.FindControl(dg.aid(-900312708));
                    hiddenField2 = (HiddenField)page.FindControl(dg.aid(-900312722));
                    // Rows[0] requires the query to return at least one row. An empty result
                    // throws IndexOutOfRangeException here.
                    hiddenField.Value = dataTable.Rows[0][dg.aid(-900224460)].ToString();
                    hiddenField2.Value = dataTable.Rows[0][dg.aid(-900224512)].ToString();
                }
                else if (scheduleType == dg.aid(-900312814))
                {
                    num2 = int.Parse(context.Request[dg.aid(-900312907)]);
                    string sql = dg.aid(-900312817);
                    object[] value = new object[1]
                    {
                        DB.NewDBParameter(dg.aid(-900245357), num2)
                    };
                    dataTable = DB.ExecuteDataset(sql, value);
                    // The id is kept in the hidden field with ID dg.aid(-900221022), the same
                    // string saveScheduleSettings reads back as its id.
                    hiddenField3 = (HiddenField)page.FindControl(dg.aid(-900221022));
                    hiddenField3.Value = num2.ToString();
                }
                else if (scheduleType == dg.aid(-900312635))
                {
                    num3 = int.Parse(context.Request[dg.aid(-900312907)]);
                    string sql = dg.aid(-900312590);
                    object[] value = new object[1]
                    {
                        DB.NewDBParameter(dg.aid(-900245357), num3)
                    };
                    dataTable = DB.ExecuteDataset(sql, value);
                    hiddenField4 = (HiddenField)page.FindControl(dg.aid(-900221022));
                    hiddenField4.Value = num3.ToString();
                }

                // Appends the raw posted id to this control's ID. For example, an ID ending in
                // "Row" with id "7" becomes "Row7". This runs for every type.
                page.FindControl(dg.aid(-900312696)).ID += context.Request[dg.aid(-900312907)];
                htmlInputText = (HtmlInputText)page.FindControl(dg.aid(-900212637));
                // From here on the code needs one of the three branches to have matched; otherwise
                // dataTable is still the empty table created at the top and Rows[0] throws. Each
                // time is parsed and reformatted in the current culture, so "14:30:00" shows as
                // "14:30" or "2:30 PM". A DBNull column gives an empty string and FormatException.
                htmlInputText.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900312661)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900211832))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311460)].ToString());
                // Each day's checkbox is set by bool.Parse, which accepts only "True" or "False"
                // in any case. A bit column's text matches this, but a numeric 1 or 0 would throw
                // FormatException.
                htmlInputText2 = (HtmlInputText)page.FindControl(dg.aid(-900212673));
                htmlInputText2.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311487)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900212648))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311438)].ToString());
                // The seven time inputs and seven checkboxes use the same IDs as the time and
                // day-flag fields that AddScheduledItem reads, paired Monday through Sunday in
                // this order.
                htmlInputText3 = (HtmlInputText)page.FindControl(dg.aid(-900212702));
                htmlInputText3.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311449)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900212660))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311448)].ToString());
                htmlInputText4 = (HtmlInputText)page.FindControl(dg.aid(-900212724));
                htmlInputText4.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311523)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900212652))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311538)].ToString());
                htmlInputText5 = (HtmlInputText)page.FindControl(dg.aid(-900212624));
                htmlInputText5.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311501)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900211836))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311516)].ToString());
                htmlInputText6 = (HtmlInputText)page.FindControl(dg.aid(-900212714));
                htmlInputText6.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311511)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900211780))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311334)].ToString());
                htmlInputText7 = (HtmlInputText)page.FindControl(dg.aid(-900212711));
                // After the Sunday pair, the posted server is copied into the hidden field with ID
                // dg.aid(-900212077), which saveScheduleSettings reads back as server.
                htmlInputText7.Value = DateTime.Parse(dataTable.Rows[0][dg.aid(-900311345)].ToString()).ToShortTimeString();
                ((CheckBox)page.FindControl(dg.aid(-900211808))).Checked = bool.Parse(dataTable.Rows[0][dg.aid(-900311312)].ToString());

                ((HiddenField)page.FindControl(dg.aid(-900212077))).Value = context.Request[dg.aid(-900212077)];
            }
            else
            {
                // On postback nothing is reloaded from storage; the posted control values are read
                // directly.
                saveScheduleSettings();
            }
        }

        /// <summary>
        /// Reads the seven flags and seven time inputs that LoadSchedule filled, then passes them
        /// with the record key to one of three statements chosen by the posted type. There is no
        /// try, so a bad id or a failing statement throws out of LoadSchedule. A type matching none
        /// of the three saves nothing and raises no error.
        /// </summary>
        private static void saveScheduleSettings()
        {
            HttpContext context = HttpContext.Current;
            string server = context.Request[dg.aid(-900212077)];
            // montop through sunstop hold the seven checkboxes in order from Monday to Sunday.
            // Each is 1 only on an exact match with dg.aid(-900242749), so a missing field gives
            // 0.
            int montop = context.Request[dg.aid(-900211832)] == dg.aid(-900242749) ? 1 : 0;
            int tuetop = context.Request[dg.aid(-900212648)] == dg.aid(-900242749) ? 1 : 0;
            int wedtop = context.Request[dg.aid(-900212660)] == dg.aid(-900242749) ? 1 : 0;
            int thutop = context.Request[dg.aid(-900212652)] == dg.aid(-900242749) ? 1 : 0;
            int fritop = context.Request[dg.aid(-900211836)] == dg.aid(-900242749) ? 1 : 0;
            int sattop = context.Request[dg.aid(-900211780)] == dg.aid(-900242749) ? 1 : 0;
            int sunstop = context.Request[dg.aid(-900211808)] == dg.aid(-900242749) ? 1 : 0;
            // hrs, min, montod, tuetod, wedtod, thutod and fritod take the seven time inputs in
            // the Monday-to-Sunday order in which LoadSchedule fills them. hrs is the first input
            // (dg.aid(-900212637)) and fritod the seventh (dg.aid(-900212711)).
            string hrs = context.Request[dg.aid(-900212637)];
            string min = context.Request[dg.aid(-900212673)];
            string montod = context.Request[dg.aid(-900212702)];
            string tuetod = context.Request[dg.aid(-900212724)];
            string wedtod = context.Request[dg.aid(-900212624)];
            string thutod = context.Request[dg.aid(-900212714)];
            string fritod = context.Request[dg.aid(-900212711)];
            string name;
            string description;
            int num;
            int num2;
            // For the first type, the record is keyed by server plus the name and description from
            // the hidden fields. That gives seventeen parameters: the key triple, seven flags and
            // seven times.
            if (context.Request[dg.aid(-900312929)] == dg.aid(-900312957))
            {
                name = context.Request[dg.aid(-900312708)];
                description = context.Request[dg.aid(-900312722)];
                string sql = dg.aid(-900311323);
                object[] value = new object[17]
                {
                    DB.NewDBParameter(dg.aid(-900245357), server),
                    DB.NewDBParameter(dg.aid(-900245176), name),
                    DB.NewDBParameter(dg.aid(-900251069), description),
                    DB.NewDBParameter(dg.aid(-900248173), montop),
                    DB.NewDBParameter(dg.aid(-900248167), tuetop),
                    DB.NewDBParameter(dg.aid(-900238503), wedtop),
                    DB.NewDBParameter(dg.aid(-900238513), thutop),
                    DB.NewDBParameter(dg.aid(-900251752), fritop),
                    DB.NewDBParameter(dg.aid(-900251762), sattop),
                    DB.NewDBParameter(dg.aid(-900251724), sunstop),
                    DB.NewDBParameter(dg.aid(-900235705), hrs),
                    DB.NewDBParameter(dg.aid(-900235700), min),
                    DB.NewDBParameter(dg.aid(-900235663), montod),
                    DB.NewDBParameter(dg.aid(-900211179), tuetod),
                    DB.NewDBParameter(dg.aid(-900211174), wedtod),
                    DB.NewDBParameter(dg.aid(-900211185), thutod),
                    DB.NewDBParameter(dg.aid(-900211148), fritod)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            else if (context.Request[dg.aid(-900312929)] == dg.aid(-900312814))
            {
                // The id comes from the hidden field and is parsed as int. The fifteen-parameter
                // list leaves out the two name parameters of the first type and keeps its other
                // parameter names in the same positions.
                num = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900311255);
                object[] value = new object[15]
                {
                    DB.NewDBParameter(dg.aid(-900245357), num),
                    DB.NewDBParameter(dg.aid(-900248173), montop),
                    DB.NewDBParameter(dg.aid(-900248167), tuetop),
                    DB.NewDBParameter(dg.aid(-900238503), wedtop),
                    DB.NewDBParameter(dg.aid(-900238513), thutop),
                    DB.NewDBParameter(dg.aid(-900251752), fritop),
                    DB.NewDBParameter(dg.aid(-900251762), sattop),
                    DB.NewDBParameter(dg.aid(-900251724), sunstop),
                    DB.NewDBParameter(dg.aid(-900235705), hrs),
                    DB.NewDBParameter(dg.aid(-900235700), min),
                    DB.NewDBParameter(dg.aid(-900235663), montod),
                    DB.NewDBParameter(dg.aid(-900211179), tuetod),
                    DB.NewDBParameter(dg.aid(-900211174), wedtod),
                    DB.NewDBParameter(dg.aid(-900211185), thutod),
                    DB.NewDBParameter(dg.aid(-900211148), fritod)
                };
                DB.ExecuteNonQuery(sql, value);
            }
            else if (context.Request[dg.aid(-900312929)] == dg.aid(-900312635))
            {
                // The third type has the same parameter layout as the second; only the statement
                // differs.
                num2 = int.Parse(context.Request[dg.aid(-900221022)]);
                string sql = dg.aid(-900312064);
                object[] value = new object[15]
                {
                    DB.NewDBParameter(dg.aid(-900245357), num2),
                    DB.NewDBParameter(dg.aid(-900248173), montop),
                    DB.NewDBParameter(dg.aid(-900248167), tuetop),
                    DB.NewDBParameter(dg.aid(-900238503), wedtop),
                    DB.NewDBParameter(dg.aid(-900238513), thutop),
                    DB.NewDBParameter(dg.aid(-900251752), fritop),
                    DB.NewDBParameter(dg.aid(-900251762), sattop),
                    DB.NewDBParameter(dg.aid(-900251724), sunstop),
                    DB.NewDBParameter(dg.aid(-900235705), hrs),
                    DB.NewDBParameter(dg.aid(-900235700), min),
                    DB.NewDBParameter(dg.aid(-900235663), montod),
                    DB.NewDBParameter(dg.aid(-900211179), tuetod),
                    DB.NewDBParameter(dg.aid(-900211174), wedtod),
                    DB.NewDBParameter(dg.aid(-900211185), thutod),
                    DB.NewDBParameter(dg.aid(-900211148), fritod)
                };
                DB.ExecuteNonQuery(sql, value);
            }
        }
    }
}
